using System;
using System.Collections.Generic;
using System.Linq;
using CurrencyLibrary.Model;

namespace CurrencyLibrary.Core
{
    /// <summary>
    /// Queries of the currency settings page over the shared Database.context.
    /// </summary>
    public static class SQLWorker
    {
        /// <summary>
        /// True when every currency that is not deleted is enabled.
        /// </summary>
        public static bool CheckEnableStatus()
        {
            return Database.context.Currencies.Where(s => s.IsDeleted != true).All(s => s.IsEnabled == true);
        }

        /// <summary>
        /// Enables (true) or disables (false) every currency and saves at once.
        /// </summary>
        public static void CheckUncheckCurrencies(bool isEnabled)
        {
            foreach (var currency in Database.context.Currencies)
                currency.IsEnabled = isEnabled;
            Database.context.SubmitChanges();
        }

        /// <summary>
        /// Rows of the settings grid in the stored order, without deleted currencies and without the
        /// currency whose code is given.
        /// </summary>
        public static List<SettingsCurrency> GetSettingsCurrency(string exceptCode)
        {
            return Database.context.Currencies
                .Where(s => s.IsDeleted != true && s.Code != exceptCode)
                .OrderBy(s => s.OrderView)
                .Select(s => new SettingsCurrency { CurrenciesID = s.ID, Alpha3 = s.Alpha3, Name = s.Code })
                .ToList();
        }
    }

    /// <summary>
    /// One row of the currency settings grid.
    /// </summary>
    public class SettingsCurrency
    {
        public Guid CurrenciesID { get; set; }
        public string Alpha3 { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// One stored rate of the selected currency, as the chart reads it.
    /// </summary>
    public class SelectedCurrency
    {
        public DateTime EventDate { get; set; }
        public decimal BaseQty { get; set; }
        public bool IsManual { get; set; }
    }
}
