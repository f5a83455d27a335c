/*
 * Reads payment rates for one TNVED code from the session's rates service and turns them into
 * RateInfo objects. GetRates asks for the rates of one payment kind on a date and narrows them by
 * country list. It then builds each RateInfo against one in-memory set of resolutions from
 * GetResolutions. The static converters map the service's rate and resolution entities onto the
 * program's own Rates and GovermentResolutions models and are also used by RatesContextProducts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IGovermentResolutions = Cat.Desktop.SDK.Entities.IGovermentResolutions;
using IRate = Cat.Desktop.SDK.Entities.IRate;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Rates;

namespace DALRETRO.AppServices.RatesServices
{
    /// <summary>
    /// Ставки платежей по коду ТН ВЭД из образа справочников (сервис ставок сессии)
    /// </summary>
    public class RatesContext
    {
        private readonly SessionManager session;

        public RatesContext(SessionManager session)
        {
            this.session = session;
        }

        /// <summary>
        /// Ставки вида платежа, действующие на дату для кода; для указанной страны происхождения
        /// остаются ставки без перечня стран и ставки, в перечне которых эта страна есть
        /// </summary>
        public List<RateInfo> GetRates(RateType rateType, string tnved, Guid? country, DateTime date)
        {
            // The payment kind is passed to the service by its numeric value, so the two RateType
            // enums must keep the same numbers.
            var rates = session.RatesService.GetRatesByTnvedAndType((Cat.Desktop.SDK.Enums.RateType)(int)rateType, tnved, date, country);
            // With no country every rate is kept, including those with a country list; the country
            // lookup is loaded only when there is something to filter.
            if (country.HasValue && rates.Count > 0)
            {
                var countriesIn = session.RatesService.GetRatesCountryIn().ToLookup(r => r.RateID, r => r.CountryID);
                // A rate with no entry in the lookup applies to all countries; a rate with a list
                // stays only if the country is on it.
                rates = rates.Where(r => !countriesIn.Contains(r.Id) || countriesIn[r.Id].Contains(country.Value)).ToList();
            }
            var resolutions = GetResolutions();
            return rates.Select(r => new RateInfo(ToRates(r), session, resolutions)).ToList();
        }

        /// <summary>
        /// Постановления из образа справочников: общие и страны программы
        /// </summary>
        internal IQueryable<GovermentResolutions> GetResolutions()
        {
            // The resolutions are copied into a list before AsQueryable, so each RateInfo's
            // FirstOrDefault search runs in memory over the same loaded set instead of calling the
            // service again.
            return session.RatesService.GetGovernmentResolutions(PaymentsServices.Rates.RatesContextProducts.WorkCountryId)
                .Select(ToResolution)
                .ToList()
                .AsQueryable();
        }

        internal static GovermentResolutions ToResolution(IGovermentResolutions r)
        {
            return new GovermentResolutions
            {
                ID = r.ID,
                Number = r.Number,
                Name = r.Name,
                Date = r.Date,
                CountryID = r.CountryID,
                GR_ID = r.GR_ID,
                RateID = r.RateID,
                Rate1 = r.Rate1,
                Rate2 = r.Rate2,
                Rate3 = r.Rate3,
                Rate4 = r.Rate4,
                Rate5 = r.Rate5,
                Rate6 = r.Rate6,
                Rate7 = r.Rate7,
                InsteadOfID = r.InsteadOfID
            };
        }

        /// <summary>
        /// Строка ставки образа справочников как строка тарифа программы
        /// </summary>
        internal static Rates ToRates(IRate r)
        {
            // Numeric flags become booleans by comparison with zero, a null TaxEmpty stays null,
            // and the sign and calculation codes are narrowed to bytes.
            return new Rates
            {
                ID = r.Id,
                GroupeCode = r.GroupeCode,
                Comment = r.Comment,
                TaxAdvalor = r.TaxAdvalor,
                TaxSpecific = r.TaxSpecific,
                TaxBase = r.TaxBase,
                TaxUnitID = r.TaxUnitId,
                TaxCurrencyID = r.TaxCurrencyId,
                TaxSign = (byte)r.TaxSign,
                HasException = r.HasException != 0,
                EndDate = r.EndDate,
                BeginDate = r.BeginDate,
                TaxEmpty = r.TaxEmpty.HasValue ? r.TaxEmpty.Value != 0 : (bool?)null,
                RateDetail = r.RateDetail,
                RateID = r.RateId,
                PPID = r.PPId,
                IDPPBegins = r.IdPPBegins,
                IDPPEnds = r.IdPPEnds,
                ArhSign = r.Arh_sign,
                IgnoreSign = r.Ignore_Sign,
                TaxAdvalor2 = r.TaxAdvalor2,
                TaxSpecific2 = r.TaxSpecific2,
                TaxBase2 = r.TaxBase2,
                TaxUnitID2 = r.TaxUnitId2,
                TaxCurrencyID2 = r.TaxCurrencyId2,
                TaxSign2 = r.TaxSign2.HasValue ? (byte)r.TaxSign2.Value : (byte?)null,
                TaxesCalc = (byte)r.TaxesCalc
            };
        }
    }
}
