/*
 * Chooses one rate for a product, asking the user through RateSelectWindow unless a rate for the
 * same code and rate type was saved earlier in this instance. savedRatesDict holds at most one
 * saved rate per code and type. SelectOneRate adds to it when the user ticks the save option, and
 * ClearSaved empties it.
 */
using DALRETRO.AppServices.PaymentsServices.Payment;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DALRETRO.Payments.Rate
{
    /// <summary>
    /// Класс выбирает ставку для кода ТНВЭД
    /// </summary>
    public class RateSelector : IRateSelector
    {
        private readonly Window parent;
        /// <summary>
        /// Keyed by product code; each list holds at most one rate per RateType.
        /// </summary>
        private readonly Dictionary<string, List<RateInfo>> savedRatesDict = new Dictionary<string, List<RateInfo>>();

        public RateSelector(Window parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// True when no rate is saved for the code and the first rate's type; rates must not be
        /// empty, because rates[0] is read.
        /// </summary>
        public bool NeedInteractive(IPaymentProduct product, List<RateInfo> rates, RateInfo currentRate)
        {
            return FindByCode(product.TnvedCode, rates[0].RateType) == null;
        }

        /// <summary>
        /// Returns a saved match without showing the window; otherwise shows the dialog owned by
        /// parent and, on cancel, returns false with a null rate.
        /// </summary>
        public bool SelectOneRate(IPaymentProduct product, List<RateInfo> rates, RateInfo currentRate, out RateInfo selectedrate)
        {
            var rate = FindByCode(product.TnvedCode, rates[0].RateType);
            if (rate != null)
            {
                selectedrate = rate;
                return true;
            }

            var win = new RateSelectWindow
            {
                Owner = parent,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };

            win.SetData(product, currentRate, rates);
            if (win.ShowDialog() == true)
            {
                selectedrate = win.SelectedRateInfo;
                // A rate is saved only on OK with the checkbox ticked, so later products with the
                // same code and type skip the dialog.
                if (win.IsSaveRateByCode)
                    AddCode(product.TnvedCode, selectedrate);
                return true;
            }
            else
            {
                selectedrate = null;
                return false;
            }
        }

        private RateInfo FindByCode(string code, Domain.Enum.RateType rateType)
        {
            List<RateInfo> item = null;
            if (savedRatesDict.TryGetValue(code, out item))
            {
                return item.FirstOrDefault(a => a.RateType == rateType);
            }
            return null;
        }

        private void AddCode(string code, RateInfo rate)
        {
            List<RateInfo> item = null;
            if (!savedRatesDict.TryGetValue(code, out item))
            {
                item = new List<RateInfo>();
                savedRatesDict.Add(code, item);
            }
            // An existing rate of the same type is removed before the new one is added, keeping
            // one rate per type.
            var i = item.FirstOrDefault(a => a.RateType == rate.RateType);
            if (i == null)
                item.Add(rate);
            else
            {
                item.Remove(i);
                item.Add(rate);
            }

        }


        public void ClearSaved()
        {
            savedRatesDict.Clear();
        }
    }
}
