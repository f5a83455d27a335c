/*
 * Hosts the panel of the currency library. The constructor asks CurrencyInterface for a connector
 * and places the element it returns into borderContent; when there is no connector, a notice text
 * is shown instead. The CurrencyInterface lives as long as the window and is disposed when the
 * window closes.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices.Utils;
using DALRETRO.Helpers;

namespace DALRETRO
{
    /// <summary>
    /// Курсы валют: панель библиотеки курсов (папка Currency рядом с программой)
    /// </summary>
    public partial class CurrencyRatesWindow : DXWindow
    {
        private readonly CurrencyInterface currencyInterface;

        public CurrencyRatesWindow()
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            currencyInterface = new CurrencyInterface();
            var connector = currencyInterface.GetCurrencyConnector();
            if (connector == null)
            {
                borderContent.Child = new System.Windows.Controls.TextBlock
                {
                    Text = "Библиотека курсов валют не найдена.",
                    Margin = new Thickness(8)
                };
            }
            else
            {
                borderContent.Child = connector.ShowDialog();
            }

            // The Closed handler is attached in both branches, so the interface is disposed even
            // when no connector was found.
            Closed += CurrencyRatesWindow_Closed;
        }

        private void CurrencyRatesWindow_Closed(object sender, EventArgs e)
        {
            // Runs once, after the window has closed and its content is no longer shown.
            currencyInterface.Dispose();
        }
    }
}
