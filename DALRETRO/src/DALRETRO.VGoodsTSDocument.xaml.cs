/*
 * Edits a goods TS document: header fields, a products grid hosted in a VProductsEditor, and a
 * currency rates editor. Assigning Document binds the catalogs, works out read-only mode from the
 * lock check and the license, sets DataContext, feeds the products editor, and then requests rates
 * for the event date. Date edits are checked against the license stop date and start an async rate
 * refresh. Each RatesChanged event can write the invoice currency rate into the document. Several
 * members read document without a null check, so they rely on Document having been set first.
 */
namespace DALRETRO
{
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Grid;
    using DALRETRO.AppServices;
    using DALRETRO.AppServices.ErrorsNavigator;
    using DALRETRO.AppServices.Utils;
    using DALRETRO.Controls;
    using DALRETRO.Domain.Models;
    using DALRETRO.Domain.Models.Catalogs;
    using DALRETRO.Domain.Models.CurrencyRates;
    using DALRETRO.Domain.Models.Documents;
    using DALRETRO.Helpers;
    using DALRETRO.Info;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class VGoodsTSDocument : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Created once per control; it supplies the item sources for the direction and currency
        /// editors and is bound to each assigned document.
        /// </summary>
        public readonly FormatDTCatalogsManager formatDTCatalogsManager;
        public readonly VProductsEditor vProductsEditor;

        /// <summary>
        /// Used only to show the product count in the status bar.
        /// </summary>
        private readonly VRibbon ribbon;

        private bool isReadOnly;
        /// <summary>
        /// True while the Document setter binds data, so eInvCostCurrency_EditValueChanged ignores
        /// the currency changes caused by binding.
        /// </summary>
        private bool initializingData;

        private GoodsTS document;
        /// <summary>
        /// Lets the first rates update after construction keep a nonzero rate already stored in the
        /// document.
        /// </summary>
        private bool isFirstRatesChanged = true;

        public VGoodsTSDocument(VRibbon ribbon, ErrorsNavigator errorsNavigator)
        {
            this.InitializeComponent();

            this.ribbon = ribbon;

            this.formatDTCatalogsManager = Context.CreateFormatDTCatalogsManager();

            this.vProductsEditor = new VProductsEditor(this.formatDTCatalogsManager, errorsNavigator);
            this.borderContent.Child = this.vProductsEditor;

            this.eDirection.ItemsSource = this.formatDTCatalogsManager.GoodsTSDirections;
            this.eInvCostCurrency.ItemsSource = this.formatDTCatalogsManager.Currencies;

            this.eDirection.Focus();
            this.DataContextChanged += this.VFormatDTDocument_DataContextChanged;

            CurrencyInterface c = new CurrencyInterface();
            this.vCurrenciesEditor.Connect(c);
            this.vCurrenciesEditor.RatesChanged += this.VCurrenciesEditor_RatesChanged;
        }

        private void VCurrenciesEditor_RatesChanged(object sender, System.EventArgs e)
        {
            // The condition reduces to "not the first event, or the stored rate is null or zero".
            // Example: on the first event a stored 75.5 is kept, while a stored 0 is replaced;
            // every later event overwrites the rate, with null if no matching rate is found.
            if (!this.isFirstRatesChanged
                || (this.isFirstRatesChanged
                && (!this.document.CurrencyRate.HasValue || this.document.CurrencyRate.Value == 0)))
            {
                this.document.CurrencyRate = this.GetCurrencyRate();
            }

            // Cleared after the first event whether or not the rate was written.
            this.isFirstRatesChanged = false;
        }

        private void VFormatDTDocument_DataContextChanged(
            object sender, DependencyPropertyChangedEventArgs e)
        {
            // Contexts that are not GoodsTS are ignored.
            if (e.NewValue is GoodsTS)
            {
                GoodsTS doc = (GoodsTS)e.NewValue;
                this.SetDate(doc.DocHeader.EventDate);
            }
        }

        private void SetDate(DateTime date)
        {
            // The handler is detached so that setting the value in code does not run validation or
            // a rate refresh.
            this.eDate.EditValueChanged -= this.eDate_EditValueChanged;
            this.eDate.EditValue = date;
            this.eDate.EditValueChanged += this.eDate_EditValueChanged;
        }

        private void eDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            GoodsTS doc = ((GoodsTS)(this.DataContext));

            // Clearing the date puts back the stored date instead of leaving the header empty.
            if (e.NewValue == null)
            {
                this.SetDate(doc.DocHeader.EventDate);
                return;
            }
            else if (e.NewValue is DateTime && (DateTime)e.NewValue > LicContext.LicenseData.StopDate)
            {
                // Dates after the license stop date are rejected with a message, and the stored
                // date is restored.
                DXMessageBox.Show(
                    WindowHelper.GetWindow(this),
                    "Невозможно установить дату, больше чем дата окончания действия программы.",
                    "Внимание!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);

                this.SetDate(doc.DocHeader.EventDate);
                return;
            }

            // Only a valid date reaches this point; the rate request that follows for it raises
            // RatesChanged, which updates CurrencyRate.
            doc.DocHeader.EventDate = (DateTime)e.NewValue;

            this.vCurrenciesEditor.RequestDate = doc.DocHeader.EventDate;
            this.vCurrenciesEditor.UpdateAsync();
        }

        /// <summary>
        /// Must be paired with EnableEditors, which ends the grid data update started here.
        /// </summary>
        public void DisableEditors()
        {
            this.vProductsEditor.grid.BeginDataUpdate();
        }

        public void EnableEditors()
        {
            this.vProductsEditor.grid.EndDataUpdate();
        }

        /// <summary>
        /// Looks up the rate whose currency Alpha3 code matches the invoice currency. For example,
        /// an invoice in EUR with loaded rates for USD and EUR gives the EUR rate. It returns null
        /// when there is no document, no invoice currency or no matching rate.
        /// </summary>
        public decimal? GetCurrencyRate()
        {
            if (this.document == null)
            {
                return null;
            }

            if (this.document.InvCostCurrency == null)
            {
                return null;
            }

            CurrencyRateView rate = this.vCurrenciesEditor.Rates.FirstOrDefault(
                a => a.Currency.Alpha3 == this.document.InvCostCurrency.Alpha3);
            if (rate == null)
            {
                return null;
            }

            return rate.Rate;
        }

        /// <summary>
        /// Switches every header editor and the products editor together.
        /// </summary>
        public bool IsReadOnly
        {
            get => this.isReadOnly;
            set
            {
                this.isReadOnly = value;

                this.eDirection.IsReadOnly = value;

                this.eDeleveryNumber.IsReadOnly = value;
                this.eDeleveryDate.IsReadOnly = value;

                this.eInvoiceNumber.IsReadOnly = value;
                this.eInvoiceDate.IsReadOnly = value;

                this.eCorrectionNumber.IsReadOnly = value;
                this.eInvCostCurrency.IsReadOnly = value;

                this.eDate.IsReadOnly = value;
                this.eCurrencyRate.IsReadOnly = value;

                this.vProductsEditor.IsReadOnly = value;
            }
        }

        public GoodsTS Document
        {
            get => this.document;
            set
            {
                // The steps run in order: catalogs, read-only mode, DataContext, products, and
                // only then the rate request for the new event date.
                this.initializingData = true;
                this.document = value;
                this.formatDTCatalogsManager.BindingDocument(this.document);

                // A locked document is read-only; an unlocked one becomes read-only when the
                // license does not set IsAllowCC.
                this.IsReadOnly = Context.CheckIsLockingDocumet(this.document.DocHeader, out string errorMessage, out string documentStatus);
                if (!this.IsReadOnly)
                {
                    this.IsReadOnly = !LicContext.LicenseData.IsAllowCC;
                }

                this.DataContext = this.document;

                this.vProductsEditor.DocHeader = this.document.DocHeader;
                this.vProductsEditor.SetProductsEditorView(ProductsEditorView.GoodsTS, false);
                this.vProductsEditor.Products = this.document.Items;

                // Cleared before the currency setup below, which calls SetInvoiceCurrencyToEditor
                // directly rather than through the change handler.
                this.initializingData = false;

                this.vCurrenciesEditor.RequestDate = this.document.DocHeader.EventDate;

                // With an invoice currency, that currency is registered before the update;
                // otherwise only the default rates are requested.
                if (this.document.InvCostCurrency != null)
                {
                    this.SetInvoiceCurrencyToEditor(this.document.InvCostCurrency);
                }
                else
                {
                    this.vCurrenciesEditor.UpdateAsync();
                }
            }
        }

        private void RefreshStatusBar()
        {
            // Shows the current item count of the document.
            this.ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}", this.document.Items.Count);
        }

        public void AddProduct()
        {
            // The filter is cleared so that it cannot hide the new row, and filtering is left
            // enabled afterwards.
            this.vProductsEditor.grid.FilterString = "";
            this.vProductsEditor.grid.IsFilterEnabled = false;
            this.vProductsEditor.grid.IsFilterEnabled = true;

            Product newProduct = this.document.Items.Add();
            // A new product takes the document's invoice currency.
            newProduct.InvCurrency = this.document.InvCostCurrency;
            // The selection is reset so that only the new, focused row ends up selected.
            this.vProductsEditor.grid.View.ClearSelection();
            this.vProductsEditor.FocusedRow = newProduct;
            this.vProductsEditor.grid.View.SelectRow(this.vProductsEditor.grid.View.FocusedRowHandle);
        }

        public Product GetFocusedProduct()
        {
            return this.vProductsEditor.grid.View.FocusedRow as Product;
        }

        public VProductsEditor GetActiveGridControl()
        {
            return this.vProductsEditor;
        }

        public void DeleteProduct()
        {
            Window w = WindowHelper.GetWindow(this);

            List<object> selectedRows = GridHelper.GetSelectedRows(this.vProductsEditor.grid);
            // With nothing selected, a warning is shown and nothing is removed.
            if (selectedRows.Count == 0)
            {
                DXMessageBox.Show(w,
                                "Выберите товар!",
                                "Внимание!",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            MessageBoxResult msgRez = DXMessageBox.Show(w,
                "Удалить выбранные товары?",
                "Внимание!",
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (msgRez == MessageBoxResult.Yes)
            {
                // Removals are batched, and the finally block ensures EndUpdate runs even if a
                // Remove throws.
                this.Document.Items.BeginUpdate();
                try
                {
                    // Each selected row is cast to Product.
                    foreach (Product selectedItem in selectedRows)
                    {
                        this.document.Items.Remove(selectedItem);
                    }
                }
                finally
                {
                    this.Document.Items.EndUpdate();
                }

                // Any open cell editor is closed and the stale selection is cleared after rows are
                // removed.
                this.vProductsEditor.grid.View.CloseEditor();
                this.vProductsEditor.grid.View.ClearSelection();
            }
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Raised only when there are subscribers.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void MoveNextWarning()
        {
            this.vProductsEditor.MoveToNextWarning();
        }

        public void MovePrevWarning()
        {
            this.vProductsEditor.MoveToPrevWarning();
        }

        private void eInvCostCurrency_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Changes made while the Document setter binds data are skipped; the setter sets up
            // the currency itself.
            if (this.initializingData)
            {
                return;
            }

            Currency c = e.NewValue as Currency;
            // Clearing the currency leaves the current rate setup unchanged.
            if (c == null)
            {
                return;
            }

            this.SetInvoiceCurrencyToEditor(c);
        }

        private void SetInvoiceCurrencyToEditor(Currency invoiceCurrency)
        {
            // Earlier additional currencies are removed, so only the invoice currency is added
            // beside the defaults.
            this.vCurrenciesEditor.ClearAdditionalCurrency();

            this.vCurrenciesEditor.AddRate(invoiceCurrency.Alpha3);
            this.vCurrenciesEditor.UpdateAsync();
        }

        private void VGoodsTSDocument_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler unsubscribes itself, so the splash screen is shown only on the first
            // Loaded.
            this.Loaded -= this.VGoodsTSDocument_Loaded;
            DXSplashScreen.Show<LoadingSplashScreen>();
        }
    }
}
