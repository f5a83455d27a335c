/*
 * Builds the rates panel given to the host program. The constructor keeps the proxy and country
 * services, prepares the shared Base and Database state on the host connection, shows a
 * ListOfCurrency and fills it once. FillRates asks a CurrencyAdapter for each catalog currency's
 * rate on Base.selectedDate against the program's base code and fills one RateControl tile per
 * currency.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using CurrencyExtension;
using CurrencyLibrary.ControlsUI;
using CurrencyLibrary.Core;

namespace CurrencyLibrary
{
    /// <summary>
    /// Панель курсов, которую библиотека отдает программе: список валют с последним курсом на
    /// выбранную дату.
    /// </summary>
    public class MainWindow : UserControl
    {
        private readonly IProxy proxy;
        private readonly IRequestCountryProgram requestCountryProgram;
        private readonly ListOfCurrency listOfCurrency = new ListOfCurrency();

        public MainWindow(SqlConnection connection, IProxy proxy, IRequestCountryProgram requestCountryProgram)
        {
            this.proxy = proxy;
            this.requestCountryProgram = requestCountryProgram;
            Base.InitializeApplication(connection);
            // The shared context is created only when absent; Base is initialized on every
            // construction.
            if (Database.context == null)
                Database.InitializeApplication(connection);

            Content = listOfCurrency;
            FillRates();
        }

        /// <summary>
        /// Одна плитка на каждую не удаленную валюту в порядке OrderView, кроме базовой валюты
        /// программы.
        /// </summary>
        private void FillRates()
        {
            // This string is compared with each Alpha3 to leave the base currency out of the list.
            string baseCode = requestCountryProgram.GetCountryProgram().ToString();
            var adapter = new CurrencyAdapter();
            adapter.Initialization(null, proxy, requestCountryProgram);

            listOfCurrency.xSelectedDate.Text = Base.selectedDate.ToString("dd.MM.yyyy");
            // Clearing first keeps repeated fills from duplicating tiles.
            listOfCurrency.xCurrencyThumbContaier.Items.Clear();
            // ToList runs the catalog query to completion before any adapter calls are made.
            foreach (var currency in Database.context.Currencies.Where(s => s.IsDeleted != true).OrderBy(s => s.OrderView).ToList())
            {
                if (currency.Alpha3 == baseCode)
                    continue;
                var rateControl = new RateControl(currency);
                var rate = adapter.CurrencyRate(Base.selectedDate, baseCode, currency.Alpha3);
                rateControl.xCurrencyValueName.Text = currency.Code;
                rateControl.xCurrencyAlpha3.Text = currency.Alpha3;
                rateControl.xCurrencyBase.Text = baseCode;
                // With no rate, or a MinValue date, the tile shows only the codes and leaves the
                // quantities blank.
                if (rate != null && rate.EventDate != DateTime.MinValue)
                {
                    rateControl.xCurrencyForeignQty.Text = rate.ForeignQty.ToString(CultureInfo.InvariantCulture);
                    // The format keeps two to four decimals, rounding the rest: 2.5 becomes
                    // "2.50", and 3.14159 becomes "3.1416".
                    rateControl.xCurrencyBaseQty.Text = rate.BaseQty.ToString("#0.00##", CultureInfo.InvariantCulture);
                    rateControl.xCurrencyEventDate.Text = rate.EventDate.ToString("dd.MM.yyyy");
                }
                listOfCurrency.xCurrencyThumbContaier.Items.Add(rateControl);
            }
        }
    }
}
