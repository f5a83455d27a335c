/*
 * Groups a product's candidate rates into one list per payment kind. AddRate first asks
 * IsPaidInRegime whether the regime charges the rate's kind, then appends the rate to that kind's
 * list via GetRates. ProductPayments reads the same lists through GetRates and hands each one to a
 * PaymentItem. The lists are created once in the constructor and never replaced, so every caller
 * works on the same list instances.
 */
using System.Collections.Generic;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.AppServices.PaymentsServices.Rates
{
    /// <summary>
    /// Ставки товара, разложенные по видам платежей
    /// </summary>
    public class RateSummaryInfo
    {
        /// <summary>
        /// Every list exists from the start, so GetRates never returns null for these seven kinds.
        /// </summary>
        public RateSummaryInfo()
        {
            ImpTax = new List<RateInfo>();
            ImpExise = new List<RateInfo>();
            ExpTax = new List<RateInfo>();
            ExpExcise = new List<RateInfo>();
            ImpTaxSafe = new List<RateInfo>();
            Antideping = new List<RateInfo>();
            Special = new List<RateInfo>();
        }

        public List<RateInfo> ImpTax { get; }
        public List<RateInfo> ImpExise { get; }
        public List<RateInfo> ExpTax { get; }
        public List<RateInfo> ExpExcise { get; }
        public List<RateInfo> ImpTaxSafe { get; }
        public List<RateInfo> Antideping { get; }
        public List<RateInfo> Special { get; }

        /// <summary>
        /// Список ставок вида платежа (null для вида без списка)
        /// </summary>
        public List<RateInfo> GetRates(RateType rateType)
        {
            // NDS and any other kind get null; PaymentItem turns that null into an empty list.
            switch (rateType)
            {
                case RateType.ImpTax: return ImpTax;
                case RateType.ImpExise: return ImpExise;
                case RateType.ExpTax: return ExpTax;
                case RateType.ExpExcise: return ExpExcise;
                case RateType.ImpTaxSafe: return ImpTaxSafe;
                case RateType.Antideping: return Antideping;
                case RateType.Special: return Special;
                default: return null;
            }
        }

        /// <summary>
        /// Добавить ставку в список своего вида платежа, если режим такой платеж взимает;
        /// без режима ставка добавляется всегда
        /// </summary>
        public void AddRate(RateInfo rate, GtdRegime regime)
        {
            // With a regime, a rate of a kind the regime does not charge is dropped.
            if (regime != null && !IsPaidInRegime(rate.RateType, regime))
                return;
            // A rate whose kind has no list is silently ignored.
            GetRates(rate.RateType)?.Add(rate);
        }

        /// <summary>
        /// Import and export duty share the Duty flag and both excise kinds share Excise; other
        /// kinds count as paid but still have no list to go to.
        /// </summary>
        private static bool IsPaidInRegime(RateType rateType, GtdRegime regime)
        {
            switch (rateType)
            {
                case RateType.ImpTax:
                case RateType.ExpTax:
                    return regime.Duty;
                case RateType.ImpExise:
                case RateType.ExpExcise:
                    return regime.Excise;
                case RateType.ImpTaxSafe:
                    return regime.SafeDuty;
                case RateType.Antideping:
                    return regime.AntiDump;
                case RateType.Special:
                    return regime.Spec;
                default:
                    return true;
            }
        }
    }
}
