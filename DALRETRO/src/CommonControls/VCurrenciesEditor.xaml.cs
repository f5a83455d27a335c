/*
 * Shows a grid of foreign currency rates against a fixed base currency code and starts with rows
 * for USD and EUR. Callers can add more rows by alpha-3 code. Rates come from the connector of the
 * interface passed to Connect, which must be called first because Update and UpdateRate throw
 * without it. Each row's property changes are re-raised as CurrencyChanged. A refresh button,
 * closing the rates dialog, or editing a row's date refetches rates, while typing a rate by hand
 * marks that row manual.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Annotations;
using static DALRETRO.AppServices.Context;
using DALRETRO.AppServices.Utils;
using DALRETRO.Domain.Models.CurrencyRates;
using DALRETRO.Helpers;

namespace DALRETRO.CommonControls
{
    public partial class VCurrenciesEditor
    {
        /// <summary>
        /// The grid's items source. Every row in it has rateView_PropertyChanged attached, and the
        /// handler is detached before a row is removed.
        /// </summary>
        private readonly BindingList<CurrencyRateView> rates;
        private CurrencyInterface currencyInterface;

        /// <summary>
        /// Base side of every rate request, so each Rate is base units per one foreign unit.
        /// </summary>
        private const string BaseCurrencyCode = "KZT";
        
        public DateTime RequestDate { get; set; }
        public BindingList<CurrencyRateView> Rates { get { return rates; } }

        public VCurrenciesEditor()
        {
            this.InitializeComponent();
            // In the designer the constructor stops here, so rates stays null and no rows exist.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            
            this.rates = new BindingList<CurrencyRateView>();
            this.RequestDate = DateTime.Now;
            
            // These two rows are added before the grid is bound, and ClearAdditionalCurrency never
            // removes them.
            this.AddRate("USD");
            this.AddRate("EUR");
            this.grid.ItemsSource = this.rates;
        }

        public void Connect([NotNull] CurrencyInterface currInterface)
        {
            if (currInterface == null)
                throw new ArgumentNullException(nameof(currInterface));
            currencyInterface = currInterface;
        }

        /// <summary>
        /// Runs on the finalizer thread whenever the collector reclaims the control, and disposes
        /// the connected interface then.
        /// </summary>
        ~VCurrenciesEditor()
        {
            if (currencyInterface != null)
                currencyInterface.Dispose();
        }

        public void AddRate(string alpha3)
        {
            // An empty or null code throws. A code already in the list returns quietly, so a
            // currency never appears twice.
            if (string.IsNullOrEmpty(alpha3))
                throw new ArgumentNullException(alpha3);
            if (rates.Any(e => e.NameAlpha3 == alpha3))
                return;
            
            // A new row starts at rate zero and marked manual until an update fills it, and it
            // takes the editor's RequestDate at the moment it is added.
            var rateView = new CurrencyRateView()
            {
                Currency = SessionManager.Catalogs.Currency.GetByAlpha3Code(alpha3),
                EventDate = DateTime.Now,
                Rate = 0,
                RequestDate = this.RequestDate,
                IsManual = true
            };
            // With this handler attached, any change on the row raises CurrencyChanged with the
            // same property name.
            rateView.PropertyChanged += rateView_PropertyChanged;
            this.rates.Add(rateView);
        }
        
        
        public event PropertyChangedEventHandler CurrencyChanged;
 
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.CurrencyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        
        private void rateView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e.PropertyName);
        }

        public void Update()
        {
            if (currencyInterface == null) throw new Exception("currencyInterface is not Set!");

            foreach (var currencyRateView in rates)
            {
                UpdateRate(currencyRateView);
            }
        }

        private void UpdateRate(CurrencyRateView currencyRateView)
        {
            if (currencyInterface == null) throw new Exception("currencyInterface is not Set!");

            var connector = currencyInterface.GetCurrencyConnector();
            CurrencyExtension.CurrencyRate cr;
            // The first request passes true as the last argument. Any exception from it repeats
            // the same request with false, and an exception from that second call propagates.
            try
            {
                cr = connector.CurrencyRate(this.RequestDate, BaseCurrencyCode, currencyRateView.NameAlpha3, true);
            }
            catch (Exception)
            {
                cr = connector.CurrencyRate(this.RequestDate, BaseCurrencyCode, currencyRateView.NameAlpha3, false);
            }

            if (cr != null)
            {
                currencyRateView.EventDate = cr.EventDate;
                var foreignQty = cr.ForeignQty;
                // A zero foreign quantity is treated as one. For example, BaseQty 47 with
                // ForeignQty 100 gives 0.47, and BaseQty 470 with ForeignQty 0 gives 470.
                foreignQty = foreignQty == 0 ? 1 : foreignQty;
                currencyRateView.Rate = (decimal)cr.BaseQty / foreignQty;
                currencyRateView.RequestDate = this.RequestDate;
                currencyRateView.IsManual = cr.IsManual;
            }
            else
            {
                // When no rate is returned, the row is reset to a manual zero rate with no event
                // date.
                currencyRateView.EventDate = null;
                currencyRateView.Rate = 0;
                currencyRateView.IsManual = true;
                currencyRateView.RequestDate = this.RequestDate;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            // Invoking an empty delegate at Background priority first runs pending higher-priority
            // dispatcher work, such as showing the wait cursor, before the modal dialog blocks.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
            try
            {
                var dlg = new CurrencyRatesWindow();
                dlg.Owner = this.GetWindow();
                dlg.ShowDialog();
                // After the dialog closes, every row is refetched. The finally block restores the
                // cursor even if Update throws.
                this.Update();
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private void View_OnCellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            var row = e.Row as CurrencyRateView;
            if (row == null)
                return;
            
            // A typed rate marks the row manual and clears its event date, because the value no
            // longer comes from a fetch.
            if (e.Column.FieldName == "Rate")
            {
                row.IsManual = true;
                row.EventDate = null;
            }

            // The refetch uses the editor's RequestDate rather than the edited cell, so the
            // fetched event date replaces what was typed.
            if (e.Column.FieldName == "EventDate")
            {
                UpdateRate(row);
            }
        }

        private void bRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.Update();
        }
        
        /// <summary>
        /// Removes every row except USD and EUR and detaches each handler first. It loops over a
        /// copy because the list changes during the loop.
        /// </summary>
        public void ClearAdditionalCurrency()
        {
            foreach (var view in rates.ToArray())
            {
                if (view.NameAlpha3 != "EUR" && view.NameAlpha3 != "USD")
                {
                    view.PropertyChanged -= rateView_PropertyChanged;
                    rates.Remove(view);
                }
            }
        }
    }
}
