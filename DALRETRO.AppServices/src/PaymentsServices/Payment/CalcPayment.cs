/*
 * Computes the amount of one payment for one product under one rate, in national currency. Calc
 * resets Sum and Error, computes the first part of the rate with TryCalcPart, and may add a second
 * part combined by the rate's TaxesCalc kind, rounding only at the end. Within a part, the ad
 * valorem amount is a percentage of the customs cost, taken from the CustomsCost property if set
 * and otherwise from the static TryGetCustomsCost. The specific amount is the product quantity in
 * the rate's unit, times the converter's coefficient for the rate currency. Any failure gives
 * false with the reason in Error.
 */
using System;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.AppServices.PaymentsServices.Payment
{
    /// <summary>
    /// Сумма одного платежа товара по одной ставке, в национальной валюте:
    /// адвалорная часть - процент от таможенной стоимости, специфическая - за TaxBase единиц
    /// количества товара в единице ставки, в валюте ставки по курсу.
    /// </summary>
    public class CalcPayment
    {
        /// <summary>
        /// Product, rate and converter are fixed at construction; every Calc call recomputes from
        /// them.
        /// </summary>
        private readonly IPaymentProduct product;
        private readonly RateInfo rate;
        private readonly ICurrencyRateConverter converter;

        public CalcPayment(IPaymentProduct product, RateInfo rate, ICurrencyRateConverter converter)
        {
            this.product = product;
            this.rate = rate;
            this.converter = converter;
        }

        /// <summary>
        /// База для адвалорной части; не задана - таможенная стоимость товара (фактурная по курсу)
        /// </summary>
        public decimal? CustomsCost { get; set; }

        /// <summary>
        /// Сумма платежа (после Calc)
        /// </summary>
        public decimal Sum { get; private set; }

        /// <summary>
        /// Причина неудачи расчета
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Returns true with Sum set, or false with Error set; Sum stays 0 on failure because it is
        /// reset first and assigned only after success.
        /// </summary>
        public bool Calc()
        {
            Sum = 0;
            Error = null;
            try
            {
                // The first part is always evaluated; a rate whose ad valorem and specific values
                // are both zero succeeds with a sum of 0.
                if (!TryCalcPart(rate.TaxAdvalor, rate.TaxSpecific, rate.TaxSign, rate.TaxBase, rate.TaxUnitID, rate.TaxUnit,
                        rate.TaxCurrencyID, rate.TaxCurrency, out decimal sum))
                    return false;

                // Вторая часть ставки сочетается с первой по виду расчета TaxesCalc
                var taxesCalc = (TaxesCalcType)(rate.Rate.TaxesCalc ?? 0);
                // The second part counts only when TaxesCalc is not None and a second value is
                // non-zero; null second fields are read as 0, so a null TaxSign2 falls to the
                // larger-part branch of TryCalcPart.
                if (taxesCalc != TaxesCalcType.None && ((rate.TaxAdvalor2 ?? 0) != 0 || (rate.TaxSpecific2 ?? 0) != 0))
                {
                    if (!TryCalcPart(rate.TaxAdvalor2 ?? 0, rate.TaxSpecific2 ?? 0, rate.TaxSign2 ?? 0, rate.TaxBase2, rate.TaxUnitID2, rate.TaxUnit2,
                            rate.TaxCurrencyID2, rate.TaxCurrency2, out decimal sum2))
                        return false;
                    // Example: first part 120, second 80 gives 80 for Min, 120 for Max and 200 for
                    // Sum; any other kind keeps the first part unchanged.
                    switch (taxesCalc)
                    {
                        case TaxesCalcType.Min:
                            sum = Math.Min(sum, sum2);
                            break;
                        case TaxesCalcType.Max:
                            sum = Math.Max(sum, sum2);
                            break;
                        case TaxesCalcType.Sum:
                            sum += sum2;
                            break;
                    }
                }

                // Parts are combined unrounded and rounded once here, midpoint away from zero, so
                // 10.005 becomes 10.01.
                Sum = Math.Round(sum, 2, MidpointRounding.AwayFromZero);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, for example from the converter, is turned into Error and a false
                // result instead of propagating to the caller.
                Error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Часть ставки: адвалорная, специфическая или обе, сочетаемые по taxSign
        /// </summary>
        private bool TryCalcPart(decimal taxAdvalor, decimal taxSpecific, byte taxSign, decimal taxBase, Guid? unitId, Unit unit,
            Guid? currencyId, Currency currency, out decimal sum)
        {
            // The out value is zeroed first so that every early return leaves it assigned.
            sum = 0;
            decimal advalor = 0;
            decimal specific = 0;
            // The customs cost is needed only when the rate has an ad valorem part, so a missing
            // invoice currency does not fail a purely specific rate; example: cost 10000 at 5
            // percent gives 500.
            if (taxAdvalor != 0)
            {
                if (!TryGetCustomsCost(out decimal cost))
                    return false;
                advalor = cost * taxAdvalor / 100m;
            }
            if (taxSpecific != 0 && !TryCalcSpecific(taxSpecific, taxBase, unitId, unit, currencyId, currency, out specific))
                return false;

            // The sign matters only when both parts are present: with 500 and 300, Total gives
            // 800, Least gives 300, and any other sign, including MinMax and 0, gives 500.
            if (taxAdvalor != 0 && taxSpecific != 0)
            {
                switch (taxSign)
                {
                    case (byte)TaxesKind.Total:
                        sum = advalor + specific;
                        break;
                    case (byte)TaxesKind.Least:
                        sum = Math.Min(advalor, specific);
                        break;
                    default:
                        sum = Math.Max(advalor, specific);
                        break;
                }
            }
            else
            {
                // At most one part is non-zero here, so the sum is that part or 0.
                sum = advalor + specific;
            }
            return true;
        }

        private bool TryGetCustomsCost(out decimal cost)
        {
            // A preset CustomsCost replaces the invoice conversion; ProductPayments passes its
            // already computed value this way.
            if (CustomsCost.HasValue)
            {
                cost = CustomsCost.Value;
                return true;
            }
            // On failure Fail records the error and returns false, so the expression is false with
            // Error set.
            return TryGetCustomsCost(product, converter, out cost, out string error) || Fail(error);
        }

        /// <summary>
        /// Таможенная стоимость товара в национальной валюте: фактурная стоимость по курсу валюты
        /// </summary>
        public static bool TryGetCustomsCost(IPaymentProduct product, ICurrencyRateConverter converter, out decimal cost, out string error)
        {
            cost = 0;
            error = null;
            // A missing invoice currency is an error even when the invoice cost itself is empty.
            if (product.InvCurrency == null)
            {
                error = $"Товар {product.Position}: не указана валюта фактурной стоимости.";
                return false;
            }
            if (!converter.TryGetRateCoff(product.InvCurrency, out decimal coff, out error))
                return false;
            // A null invoice cost counts as 0; example: 1000 at coefficient 92.3456 gives
            // 92345.60.
            cost = Math.Round((product.InvoiceCost ?? 0) * coff, 2, MidpointRounding.AwayFromZero);
            return true;
        }

        private bool TryCalcSpecific(decimal taxSpecific, decimal taxBase, Guid? unitId, Unit unit, Guid? currencyId, Currency currency, out decimal sum)
        {
            sum = 0;
            // The rate unit's name is added to the message only when the unit object is known.
            if (!TryGetQuantity(unitId, unit, out decimal qty))
                return Fail($"Товар {product.Position}: не указано количество в единице измерения ставки{(unit != null ? " (" + unit.Name + ")" : string.Empty)}.");
            if (currency == null)
                return Fail($"Товар {product.Position}: не найдена валюта специфической ставки.");
            if (!converter.TryGetRateCoff(currency, out decimal coff, out string error))
                return Fail(error);
            // Example: 500 units, base 100, specific 2, coefficient 90 gives 500 / 100 * 2 * 90 =
            // 900; the result is not rounded here.
            sum = qty / taxBase * taxSpecific * coff;
            return true;
        }

        /// <summary>
        /// Количество товара в единице ставки: количество в единице товара, по доп. единицам или вес нетто для килограмма
        /// </summary>
        private bool TryGetQuantity(Guid? unitId, Unit unit, out decimal qty)
        {
            qty = 0;
            // A rate without a unit id never yields a quantity, so the specific part fails.
            if (!unitId.HasValue)
                return false;
            // The unit is matched in a fixed order: the product's own unit, then additional unit
            // 1, then additional unit 2, then net weight; a matching unit whose quantity is null
            // falls through to the next check.
            if (product.Unit != null && product.Unit.ID == unitId.Value && product.QtyTransp.HasValue)
            {
                qty = product.QtyTransp.Value;
                return true;
            }
            if (product.PhysicalQtyUnit1 != null && product.PhysicalQtyUnit1.ID == unitId.Value && product.PhysicalQty1.HasValue)
            {
                qty = product.PhysicalQty1.Value;
                return true;
            }
            if (product.PhysicalQtyUnit2 != null && product.PhysicalQtyUnit2.ID == unitId.Value && product.PhysicalQty2.HasValue)
            {
                qty = product.PhysicalQty2.Value;
                return true;
            }
            // 166 - килограмм
            if (unit != null && unit.Code == "166" && product.Netto.HasValue)
            {
                qty = product.Netto.Value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the reason and returns false, so callers can fail in a single return statement.
        /// </summary>
        private bool Fail(string error)
        {
            Error = error;
            return false;
        }
    }
}
