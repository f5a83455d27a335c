/*
 * Edits a grid of currency rates against the application's base currency; the grid starts with USD
 * and EUR rows at rate zero, marked manual. Nothing is fetched until Connect supplies a
 * CurrencyInterface, after which Update or UpdateAsync asks its connector for each row's rate on
 * RequestDate and copies the result into the row. Rows' property changes are forwarded as
 * CurrencyChanged. RatesChanged follows a completed Update or a manual Rate edit, and
 * UpdateAsyncComplete follows a completed Update. The refresh and module buttons trigger
 * UpdateAsync.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Annotations;
using DALRETRO.AppServices.Utils;
using DALRETRO.Domain.Models.CurrencyRates;
using DALRETRO.Helpers;
using CurrencyExtension;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Interaction logic for VCurrenciesEditor2.xaml
    /// </summary>
    public partial class VCurrenciesEditor2
    {
        /// <summary>
        /// Rows are subscribed to rateView_PropertyChanged when added, and unsubscribed when
        /// removed or while Update overwrites them.
        /// </summary>
        private readonly BindingList<CurrencyRateView> rates;
        private CurrencyInterface currencyInterface;

        public DateTime RequestDate { get; set; }

        public BindingList<CurrencyRateView> Rates
        {
            get { return rates; }
        }

        public VCurrenciesEditor2()
        {
            InitializeComponent();
            // In design mode the constructor stops before creating rates and the default rows.
            if(DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            rates = new BindingList<CurrencyRateView>();
            RequestDate = DateTime.Now;

            AddRate("USD");
            AddRate("EUR");

            // The third grid column is made read-only; which field it shows is set by the XAML
            // column order.
            grid.Columns[2].AllowEditing = DevExpress.Utils.DefaultBoolean.False;
        }

        /// <summary>
        /// Until this is called, Update and UpdateAsync return without doing anything.
        /// </summary>
        public void Connect([NotNull] CurrencyInterface currInterface)
        {
            if(currInterface == null)
            {
                throw new ArgumentNullException(nameof(currInterface));
            }
            currencyInterface = currInterface;
        }

        ~VCurrenciesEditor2()
        {
            if(currencyInterface != null)
            {
                currencyInterface.Dispose();
            }
        }

        /// <summary>
        /// A code already present in rates is ignored, so calling this twice adds one row. The new
        /// row stays at rate zero and marked manual until Update fills it.
        /// </summary>
        public void AddRate(string alpha3)
        {
            if(string.IsNullOrEmpty(alpha3))
            {
                throw new ArgumentNullException(nameof(alpha3));
            }

            if(rates.Any(e => e.NameAlpha3 == alpha3))
            {
                return;
            }

            var rate = new CurrencyRateView
            {
                Currency = Context.SessionManager.Catalogs.Currency.GetByAlpha3Code(alpha3),
                EventDate = DateTime.Now,
                Rate = System.Decimal.Zero,
                RequestDate = RequestDate,
                IsManual = true
            };

            rate.PropertyChanged += rateView_PropertyChanged;
            rates.Add(rate);
        }

        public event PropertyChangedEventHandler CurrencyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = CurrencyChanged;
            if(handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void rateView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        public void DisableEditors()
        {
            grid.BeginDataUpdate();
        }

        public void EnableEditors()
        {
            grid.EndDataUpdate();
        }

        public void BeginWaitCursor()
        {
            Cursor = Cursors.Wait;
            // Invoking an empty delegate at Background priority blocks until the higher-priority
            // work already queued, including rendering, has run, so the wait cursor appears before
            // the long work begins.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }

        public void EndWaitCursor()
        {
            Cursor = Cursors.Arrow;
        }

        public event EventHandler UpdateAsyncComplete;

        [Domain.Annotations.NotifyPropertyChangedInvocator]
        protected virtual void OnUpdateAsyncComplete()
        {
            EventHandler handler = UpdateAsyncComplete;

            if(handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void UpdateAsync()
        {
            if(currencyInterface == null)
            {
                return;
            }

            // The busy indicator is shown and the grid is detached synchronously, before the
            // refresh is queued.
            Dispatcher.Invoke(() =>
            {
                BusyDecoratorControl.IsBusyIndicatorHidden = false;
                grid.ItemsSource = null;
            });

            try
            {
                // Update is queued at Background priority, which the dispatcher runs before
                // ApplicationIdle work. When both calls go to the same UI dispatcher, the grid
                // gets its rows back only after the refresh.
                Dispatcher.BeginInvoke((Action) Update, DispatcherPriority.Background);
            }
            finally
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    BusyDecoratorControl.IsBusyIndicatorHidden = true;
                    grid.ItemsSource = rates;
                }));
            }
        }

        /// <summary>
        /// This runs synchronously on the calling thread, and one call to the connector is made per
        /// row.
        /// </summary>
        public void Update()
        {
            if(currencyInterface == null)
            {
                return;
            }

            DisableEditors();
            BeginWaitCursor();
            // Clearing the focused row drops any active cell editor before rows are overwritten.
            grid.View.FocusedRow = null;

            try
            {
                foreach(var rate in rates)
                {
                    UpdateRate(rate);
                }
            }
            finally
            {
                // The grid's BeginDataUpdate is paired here in finally, so an exception from a row
                // does not leave the grid locked. In that case the two completion events below are
                // not raised.
                EnableEditors();
                grid.ApplyTemplate();
                EndWaitCursor();
            }

            OnUpdateAsyncComplete();
            OnRatesChanged();
        }

        private void UpdateRate(CurrencyRateView currencyRateView)
        {
            if(currencyInterface == null)
                return;
            ICurrencyConnector connector = currencyInterface.GetCurrencyConnector();
            var alpha3Code = Context.BaseCurrencyCode;
            CurrencyRate rate;
            try
            {
                // If the call with the last argument true throws, it is repeated with false; an
                // exception from the retry escapes to Update.
                rate = connector.CurrencyRate(RequestDate, alpha3Code, currencyRateView.NameAlpha3, true);
            }
            catch (Exception)
            {
                rate = connector.CurrencyRate(RequestDate, alpha3Code, currencyRateView.NameAlpha3, false);
            }

            // The handler is detached while fetched values are assigned, so these assignments do
            // not reach CurrencyChanged.
            currencyRateView.PropertyChanged -= rateView_PropertyChanged;
            if(rate != null)
            {
                // A ForeignQty of zero is treated as one to avoid division by zero. For example,
                // BaseQty 9000 and ForeignQty 100 give a rate of 90.
                int foreignQty = (rate.ForeignQty != 0) ? rate.ForeignQty : 1;
                currencyRateView.Rate = (decimal)rate.BaseQty / (decimal)foreignQty;
                currencyRateView.RequestDate = this.RequestDate;
                currencyRateView.EventDate = rate.EventDate;
                currencyRateView.IsManual = rate.IsManual;
            }
            else
            {
                // A missing rate resets the row to zero, marked manual with no event date, while
                // keeping the current request date.
                currencyRateView.EventDate = null;
                currencyRateView.Rate = System.Decimal.Zero;
                currencyRateView.IsManual = true;
                currencyRateView.RequestDate = this.RequestDate;
            }

            currencyRateView.PropertyChanged += rateView_PropertyChanged;
        }

        private void View_OnCellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            var row = e.Row as CurrencyRateView;
            if(row == null)
                return;
            // Only an edit of the Rate field marks the row as manual and clears its event date;
            // edits to other columns raise nothing here.
            if(e.Column.FieldName == "Rate")
            {
                row.IsManual = true;
                row.EventDate = null;
                OnRatesChanged();
            }
        }

        public void ClearAdditionalCurrency()
        {
            // The loop runs over an array copy, because removing from the BindingList while
            // enumerating it directly would throw. The USD and EUR rows added by the constructor
            // stay.
            foreach(var item in rates.ToArray())
            {
                if(item.NameAlpha3 != "EUR" && item.NameAlpha3 != "USD")
                {
                    item.PropertyChanged -= rateView_PropertyChanged;
                    rates.Remove(item);
                }
            }
        }

        private void OpenModule_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Cursor = Cursors.Wait;
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
            try
            {
                var window = new CurrencyRatesWindow();
                window.Owner = WindowHelper.GetWindow(this);
                window.ShowDialog();
                // The rates are refreshed after the modal window closes, so changes made there
                // show up in the grid.
                UpdateAsync();
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        public event EventHandler BeginRefresh;

        private void Refresh_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            EventHandler handler = BeginRefresh;
            if(handler != null)
            {
                // BeginRefresh fires before the refresh is queued, so handlers can prepare before
                // rates change.
                handler(this, new EventArgs());
            }
            UpdateAsync();
        }

        public event EventHandler RatesChanged;

        private void OnRatesChanged()
        {
            var handler = RatesChanged;
            if(handler != null)
            {
                // The handler gets the rates list as its sender, not this control. Invoke blocks
                // the caller until the dispatcher reaches idle priority and runs the handler.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() => handler(rates, new EventArgs())));
            }
        }
    }
}
