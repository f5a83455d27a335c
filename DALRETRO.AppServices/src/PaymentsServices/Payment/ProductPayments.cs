/*
 * Holds one product's payments and calculates them. The constructor chooses import or export duty
 * and excise kinds from the regime direction, builds a PaymentItem per payment kind with candidate
 * rates from RateSummary, and subscribes to each item's rate requests. CalcAll recomputes the
 * customs cost, then each rate-based payment through Calc and CalcPayment, then NDS on the customs
 * cost plus those payments. Rates chosen once stay on the items across recalculations, and a rate
 * request swaps the rate and reruns CalcAll. SborCost is not set here; it is assigned from outside
 * by the allocation of the document fee.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.AppServices.PaymentsServices.Rates;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices.PaymentsServices.Payment
{
    /// <summary>
    /// Платежи одного товара: пошлина, акциз, специальная, антидемпинговая и защитная пошлины
    /// по ставкам товара и НДС с таможенной стоимости вместе с ними
    /// </summary>
    public class ProductPayments : BaseProductPayments
    {
        private readonly IRateSelector rateSelector;
        private readonly ICurrencyRateConverter converter;
        /// <summary>
        /// Null when the document is not an IRegime; then the product is treated as import and NDS
        /// is charged.
        /// </summary>
        private readonly IRegime regime;

        public ProductPayments(decimal ndsRate, IPaymentProduct product, IRateSelector rateSelector, RateSummaryInfo rates,
            ICurrencyRateConverter converter, object document, List<ParameterType> parametersForRecalculationWithValueOfZero)
        {
            NDSRate = ndsRate;
            Product = product;
            this.rateSelector = rateSelector;
            this.converter = converter;
            Document = document;
            regime = document as IRegime;
            RateSummary = rates ?? new RateSummaryInfo();
            ParametersForRecalculationWithValueOfZero = parametersForRecalculationWithValueOfZero ?? new List<ParameterType>();

            // Export kinds are used only when both the regime and its GtdRegime exist and the
            // direction is Export.
            bool isExport = regime?.GtdRegime != null && regime.GtdRegime.DirectionType == GtdDirectionEnum.Export;
            Duty = CreateItem(isExport ? RateType.ExpTax : RateType.ImpTax);
            Excise = CreateItem(isExport ? RateType.ExpExcise : RateType.ImpExise);
            // Safeguard, antidumping and special duties use the same kinds for both directions.
            SafeDuty = CreateItem(RateType.ImpTaxSafe);
            Antideping = CreateItem(RateType.Antideping);
            Special = CreateItem(RateType.Special);
            // NDS gets no candidate rates (null becomes an empty list) and no request handler, so
            // its rate cannot be changed; its cost comes from NDSRate.
            NDS = new PaymentItem(RateType.NDS, null);
        }

        public IPaymentProduct Product { get; }

        public object Document { get; }

        public RateSummaryInfo RateSummary { get; }

        /// <summary>
        /// Ставка НДС, процент
        /// </summary>
        public decimal NDSRate { get; }

        public List<ParameterType> ParametersForRecalculationWithValueOfZero { get; }

        public PaymentItem Duty { get; }
        public PaymentItem Excise { get; }
        public PaymentItem SafeDuty { get; }
        public PaymentItem Antideping { get; }
        public PaymentItem Special { get; }
        public PaymentItem NDS { get; }

        /// <summary>
        /// A new array in fixed order on each call.
        /// </summary>
        public IEnumerable<PaymentItem> Items => new[] { Duty, Excise, SafeDuty, Antideping, Special, NDS };

        public override bool IsTotal => false;

        /// <summary>
        /// Расчет прошел без ошибок
        /// </summary>
        public bool CalcSucsess { get; private set; }

        /// <summary>
        /// Выбрать ставки и рассчитать все платежи; false - есть ошибки (ErrorList)
        /// </summary>
        public bool CalcAll()
        {
            // Errors and costs are reset so repeated calls do not accumulate; SborCost is left as
            // is, so an allocated fee share survives recalculation.
            ErrorList.Clear();
            CustomsCost = DutyCost = ExciseCost = SafeDutyCost = AntidempingCost = SpecialCost = NDSCost = 0;

            // A customs cost failure is recorded but the calculation goes on with 0, and ad
            // valorem parts below then use that 0 base instead of failing again.
            if (CalcPayment.TryGetCustomsCost(Product, converter, out decimal customsCost, out string error))
                CustomsCost = customsCost;
            else
                ErrorList.Add(error);

            DutyCost = Calc(Duty);
            ExciseCost = Calc(Excise);
            SafeDutyCost = Calc(SafeDuty);
            AntidempingCost = Calc(Antideping);
            SpecialCost = Calc(Special);

            // NDS is charged when there is no regime or GtdRegime, or when the regime's Nds flag
            // is set; otherwise it stays 0.
            if (regime?.GtdRegime == null || regime.GtdRegime.Nds)
            {
                var ndsBase = CustomsCost + DutyCost + ExciseCost + SafeDutyCost + AntidempingCost + SpecialCost;
                // Example: customs 10000 plus duty 500 gives a base of 10500, and at 20 percent
                // NDS is 2100.00.
                NDSCost = Math.Round(ndsBase * NDSRate / 100m, 2, MidpointRounding.AwayFromZero);
            }
            NDS.Cost = NDSCost;

            CalcSucsess = ErrorList.Count == 0;
            return CalcSucsess;
        }

        private PaymentItem CreateItem(RateType rateType)
        {
            var item = new PaymentItem(rateType, RateSummary.GetRates(rateType));
            item.RateRequested += Item_RateRequested;
            return item;
        }

        /// <summary>
        /// Ставка выбирается один раз: одна ставка берется сразу, из нескольких выбирает IRateSelector
        /// </summary>
        private decimal Calc(PaymentItem item)
        {
            // The item shows 0 whenever this calculation fails.
            item.Cost = 0;
            // The selector is consulted only while no rate is chosen: no candidates gives 0
            // without error, one candidate is taken as is, several go to the selector, and a
            // cancel or null choice is an error.
            if (item.Rate == null)
            {
                if (item.Rates.Count == 0)
                    return 0;
                if (item.Rates.Count == 1)
                {
                    item.Rate = item.Rates[0];
                }
                else
                {
                    if (!rateSelector.SelectOneRate(Product, item.Rates, null, out RateInfo selected) || selected == null)
                    {
                        ErrorList.Add($"Товар {Product.Position} ({Product.TnvedCode}): не выбрана ставка.");
                        return 0;
                    }
                    item.Rate = selected;
                }
            }

            // Passing the customs cost keeps CalcPayment from converting the invoice again for
            // each payment.
            var calc = new CalcPayment(Product, item.Rate, converter) { CustomsCost = CustomsCost };
            if (!calc.Calc())
            {
                ErrorList.Add(calc.Error);
                return 0;
            }
            item.Cost = calc.Sum;
            return calc.Sum;
        }

        /// <summary>
        /// Ignored with fewer than two candidates; the current rate goes to the selector, and only
        /// a confirmed choice reruns CalcAll, because NDS depends on every payment; a cancel keeps
        /// the old rate and sums.
        /// </summary>
        private void Item_RateRequested(object sender, EventArgs e)
        {
            var item = (PaymentItem)sender;
            if (item.Rates.Count < 2)
                return;
            if (rateSelector.SelectOneRate(Product, item.Rates, item.Rate, out RateInfo selected) && selected != null)
            {
                item.Rate = selected;
                CalcAll();
            }
        }
    }
}
