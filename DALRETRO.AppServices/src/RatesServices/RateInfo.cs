/*
 * Wraps one tariff row for payment calculation. At construction it resolves the payment kind, the
 * units and currencies of both specific parts from the session catalogs, and the resolution that
 * introduced the rate. Most other properties read straight through to the row, with null amounts
 * read as 0 and a missing or zero base read as 1. RateCalcType classifies the rate from the first
 * part's amounts, and RateString builds the display text from that classification.
 */
using System;
using System.Globalization;
using System.Linq;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Rates;

namespace DALRETRO.AppServices.RatesServices
{
    /// <summary>
    /// Ставка платежа для расчета: строка тарифа (Rates) с единицей и валютой специфической части
    /// из справочников и постановлением, которым она введена
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("RateString = {RateString}")]
    public class RateInfo
    {
        public RateInfo(Rates rates, SessionManager session, IQueryable<GovermentResolutions> resolutions)
        {
            Rate = rates;
            ID = rates.ID;
            // RateID is cast to RateType by number; a row with no RateID gets RateType.None.
            RateType = rates.RateID.HasValue ? (RateType)rates.RateID.Value : RateType.None;
            // Units and currencies are looked up once here; any that can't be found stay null, and
            // RateString then prints an empty name in their place.
            TaxUnit = GetUnit(session, rates.TaxUnitID);
            TaxCurrency = GetCurrency(session, rates.TaxCurrencyID);
            TaxUnit2 = GetUnit(session, rates.TaxUnitID2);
            TaxCurrency2 = GetCurrency(session, rates.TaxCurrencyID2);
            // The resolution is looked up by PPID in the given set; with no PPID or no set it
            // stays null.
            if (rates.PPID.HasValue && resolutions != null)
                Resolution = resolutions.FirstOrDefault(r => r.ID == rates.PPID.Value);
        }

        /// <summary>
        /// Строка тарифа
        /// </summary>
        public Rates Rate { get; }

        public Guid ID { get; }

        /// <summary>
        /// Вид платежа (Rates.RateID)
        /// </summary>
        public RateType RateType { get; }

        /// <summary>
        /// Постановление, которым введена ставка (null, если не найдено)
        /// </summary>
        public GovermentResolutions Resolution { get; }

        public string Tnved => Rate.GroupeCode;

        /// <summary>
        /// Код группы тарифа, к которой относится ставка
        /// </summary>
        public string Group => Rate.GroupeCode;
        public string Comment => Rate.Comment;
        public string RateDetail => Rate.RateDetail;
        public DateTime? BeginDate => Rate.BeginDate;
        public DateTime? EndDate => Rate.EndDate;
        public bool HasException => Rate.HasException;

        public decimal TaxAdvalor => Rate.TaxAdvalor ?? 0;
        public decimal TaxSpecific => Rate.TaxSpecific ?? 0;

        /// <summary>
        /// Количество единиц, на которое указана специфическая часть; не задано - 1
        /// </summary>
        public decimal TaxBase => Rate.TaxBase.HasValue && Rate.TaxBase.Value != 0 ? Rate.TaxBase.Value : 1;

        public Unit TaxUnit { get; }
        public Currency TaxCurrency { get; }
        public Guid? TaxUnitID => Rate.TaxUnitID;
        public Guid? TaxCurrencyID => Rate.TaxCurrencyID;

        /// <summary>
        /// Сочетание частей комбинированной ставки
        /// </summary>
        public byte TaxSign => Rate.TaxSign;

        public decimal? TaxAdvalor2 => Rate.TaxAdvalor2;
        public decimal? TaxSpecific2 => Rate.TaxSpecific2;
        public decimal TaxBase2 => Rate.TaxBase2.HasValue && Rate.TaxBase2.Value != 0 ? Rate.TaxBase2.Value : 1;
        public Unit TaxUnit2 { get; }
        public Currency TaxCurrency2 { get; }
        public Guid? TaxUnitID2 => Rate.TaxUnitID2;
        public Guid? TaxCurrencyID2 => Rate.TaxCurrencyID2;
        public byte? TaxSign2 => Rate.TaxSign2;

        /// <summary>
        /// Вид расчета: по заполненным частям ставки
        /// </summary>
        public RateCalcType RateCalcType
        {
            get
            {
                // Only the first part decides the kind: for example TaxAdvalor 10 and TaxSpecific
                // 0 give Advalor, both non-zero give Combine, and a row with both null gives None,
                // whatever the second part holds.
                bool advalor = TaxAdvalor != 0;
                bool specific = TaxSpecific != 0;
                if (advalor && specific)
                    return RateCalcType.Combine;
                if (advalor)
                    return RateCalcType.Advalor;
                if (specific)
                    return RateCalcType.Specific;
                return RateCalcType.None;
            }
        }

        /// <summary>
        /// Ставка в виде строки, например "10%" или "2 EUR за 10 кг"
        /// </summary>
        public string RateString
        {
            get
            {
                var culture = CultureInfo.InvariantCulture;
                string advalor = TaxAdvalor.ToString("0.####", culture) + "%";
                // Numbers use the invariant culture and at most four decimals, so 5.50 prints as
                // 5.5 and 0.3000 as 0.3.
                string specific = TaxSpecific.ToString("0.####", culture) + " " + (TaxCurrency?.Alpha3 ?? string.Empty)
                    + " за " + TaxBase.ToString("0.####", culture) + " " + (TaxUnit?.Name ?? string.Empty);
                switch (RateCalcType)
                {
                    case RateCalcType.Advalor:
                        return advalor;
                    case RateCalcType.Specific:
                        return specific;
                    case RateCalcType.Combine:
                        // For a combined rate TaxSign picks the joining words: Total gives a plus,
                        // Least gives the "no more than" wording and any other value the "no less
                        // than" wording; e.g. 5.5% and 0.3 per 1 unit joined by Total read "5.5% +
                        // 0.3 ... за 1 ...".
                        string sign = TaxSign == (byte)PaymentsServices.Payment.TaxesKind.Total ? " + "
                            : TaxSign == (byte)PaymentsServices.Payment.TaxesKind.Least ? ", но не более " : ", но не менее ";
                        return advalor + sign + specific;
                    default:
                        // A rate with no amount in its first part prints as 0%.
                        return "0%";
                }
            }
        }

        public override string ToString()
        {
            return RateString;
        }

        private static Unit GetUnit(SessionManager session, Guid? id)
        {
            // Returns null for a missing ID, a missing session or catalog, or an ID the catalog
            // doesn't hold, so construction does not fail on incomplete reference data.
            if (!id.HasValue || session?.Catalogs?.Unit == null)
                return null;
            return session.Catalogs.Unit.TryGetValue(id.Value, out var unit) ? unit : null;
        }

        private static Currency GetCurrency(SessionManager session, Guid? id)
        {
            if (!id.HasValue || session?.Catalogs?.Currency == null)
                return null;
            return session.Catalogs.Currency.TryGetValue(id.Value, out var currency) ? currency : null;
        }
    }
}
