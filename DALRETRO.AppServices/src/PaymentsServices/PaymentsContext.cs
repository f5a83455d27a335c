/*
 * Builds the payment table of a document. GetPayments loads per-product rates and NDS rates for
 * the date, then creates and calculates a ProductPayments per product. If the regime charges the
 * customs fee, it computes the fee and spreads it over the products by customs cost. It then
 * appends a TotalProductPayments summing all rows; the total is created after the fee allocation,
 * so it includes the fee shares. SborCurrencyFactory fills in the currency codes of the fee rates
 * so that CalcSbor can convert the specific part of the fee.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Services;
using DALRETRO.AppServices.PaymentsServices.Payment;
using DALRETRO.AppServices.PaymentsServices.Rates;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices.PaymentsServices
{
    /// <summary>
    /// Расчет таможенных платежей по товарам документа: ставки из образа справочников,
    /// строка на товар (с долей таможенного сбора документа) и строка итогов
    /// </summary>
    public class PaymentsContext
    {
        private readonly SessionManager session;

        public PaymentsContext(SessionManager session)
        {
            this.session = session;
        }

        public IEnumerable<BaseProductPayments> GetPayments(List<IPaymentProduct> products, IRegime regime, DateTime date, Guid documentId,
            IRateSelector rateSelector, ICurrencyRateConverter converter, decimal transportRateUSD,
            List<ParameterType> parametersForRecalculationWithValueOfZero, bool isFAC, bool isZeroCustoms)
        {
            // Rows follow the sequence returned here, one ProductPayments per entry.
            var rates = new RatesContextProducts(session).GetRatesProducts(products, regime?.GtdRegime, date, documentId);
            var ndsRates = session.RatesService.GetNDSRates(date);

            var result = new List<BaseProductPayments>(products.Count + 1);
            foreach (var productRates in rates)
            {
                // Rates with an empty group code match any product; otherwise the TNVED code must
                // start with the trimmed group code, the longest code wins and no match gives 0.
                // Example: with "" at 20 and "0401" at 10, a code starting with 0401 gets 10.
                var ndsRate = ndsRates
                    .Where(r => string.IsNullOrEmpty(r.GroupeCode) || (productRates.Product.TnvedCode ?? string.Empty).StartsWith(r.GroupeCode.Trim()))
                    .OrderByDescending(r => (r.GroupeCode ?? string.Empty).Trim().Length)
                    .Select(r => r.TaxAdvalor)
                    .FirstOrDefault();
                var payments = new ProductPayments(ndsRate, productRates.Product, rateSelector, productRates.Rates, converter, regime,
                    parametersForRecalculationWithValueOfZero);
                // The result is not checked; errors stay in the row's ErrorList and are copied
                // into the total.
                payments.CalcAll();
                result.Add(payments);
            }

            // Таможенный сбор документа (если режим его взимает) по товарам - по таможенной стоимости
            string sborError = null;
            // The cast holds because only ProductPayments rows are in the list at this point.
            if (regime?.GtdRegime == null || regime.GtdRegime.Sbor)
                AllocateSbor(result.Cast<ProductPayments>().ToList(), CalcSbor(result, converter, out sborError), AllocationMode.Cost);
            // The fee error is added only to the total row, after the rows' errors are copied.
            var total = new TotalProductPayments(result.ToList());
            if (sborError != null)
                total.ErrorList.Add(sborError);
            result.Add(total);
            return result;
        }

        /// <summary>
        /// Таможенный сбор документа по ставке сбора из образа справочников (первой, с последней датой
        /// начала): процент от таможенной стоимости товаров или сумма в валюте ставки по курсу, из двух
        /// частей ставки - большая
        /// </summary>
        private decimal CalcSbor(List<BaseProductPayments> rows, ICurrencyRateConverter converter, out string error)
        {
            error = null;
            // Without a fee rate the fee is 0 and no error is reported.
            var rate = session.RatesService.GetSborRates(new SborCurrencyFactory(session)).FirstOrDefault();
            if (rate == null)
                return 0;
            decimal advalor = rows.Sum(r => r.CustomsCost) * rate.TaxAdvalor / 100m;
            decimal specific = 0;
            // A missing currency code or a failed conversion sets the error and leaves the
            // specific part at 0, so the fee falls back to the ad valorem part.
            if (rate.TaxSpecific != 0)
            {
                if (string.IsNullOrEmpty(rate.CurLat))
                    error = "Не найдена валюта ставки таможенного сбора.";
                else if (converter.TryGetRateCoff(session.Catalogs.Currency.GetByAlpha3Code(rate.CurLat), out decimal coff, out error))
                    specific = rate.TaxSpecific * coff;
            }
            // Example: customs 200000 at 0.1 percent gives 200, and 10 at coefficient 90 gives
            // 900, so the fee is 900.00.
            return Math.Round(Math.Max(advalor, specific), 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Распределить таможенный сбор документа по товарам пропорционально основе выбранного способа,
        /// до копеек (Context.Allocate: поровну при нулевой основе, остаток округления - к наибольшей доле)
        /// </summary>
        public static void AllocateSbor(List<ProductPayments> rows, decimal sbor, AllocationMode mode)
        {
            // The shares are indexed like the rows, and each row's previous SborCost is
            // overwritten.
            var shares = Context.Allocate(sbor, rows.Select(r => GetAllocationBase(r, mode)).ToArray(), 2);
            for (int i = 0; i < rows.Count; i++)
                rows[i].SborCost = shares[i];
        }

        /// <summary>
        /// Evenly gives every row weight 1; missing gross, net or quantity values weigh 0; None and
        /// Cost use the customs cost.
        /// </summary>
        private static decimal GetAllocationBase(ProductPayments row, AllocationMode mode)
        {
            switch (mode)
            {
                case AllocationMode.Evenly:
                    return 1;
                case AllocationMode.Brutto:
                    return row.Product.Brutto ?? 0;
                case AllocationMode.Netto:
                    return row.Product.Netto ?? 0;
                case AllocationMode.Quantity:
                    return row.Product.QtyTransp ?? 0;
                default:
                    return row.CustomsCost;
            }
        }

        /// <summary>
        /// Валюта ставки сбора (буквенный код и краткое наименование) из справочника валют сессии
        /// </summary>
        private class SborCurrencyFactory : IRateSborDtoFactory
        {
            private readonly SessionManager session;

            public SborCurrencyFactory(SessionManager session)
            {
                this.session = session;
            }

            public RateSborDto EnrichWithCurrency(RateSborDto sbor)
            {
                // The currency is filled in only when the rate has a currency id that the session
                // catalog knows; otherwise CurLat keeps its value, and an empty CurLat makes
                // CalcSbor report a missing currency.
                if (sbor.TaxCurrencyId.HasValue && session.Catalogs?.Currency != null && session.Catalogs.Currency.TryGetValue(sbor.TaxCurrencyId.Value, out var currency))
                {
                    sbor.CurLat = currency.Alpha3;
                    sbor.ShotName = currency.ShortName;
                }
                return sbor;
            }

            public List<RateSborDto> EnrichWithCurrency(IEnumerable<RateSborDto> sborRates)
            {
                return sborRates.Select(EnrichWithCurrency).ToList();
            }
        }
    }
}
