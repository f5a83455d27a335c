/*
 * Edits one purchase invoice in a WPF control: header editors for regime, country, currency,
 * delivery terms, date, section, registry numbers and free store sit above a nested
 * VProductsEditor grid that holds the item rows. Assigning Document binds the catalog manager to
 * the invoice, works out the read-only state and sets DataContext. Setting DataContext raises
 * DataContextChanged, which pushes the date and section into their editors without firing their
 * own handlers, and then passes the header and items to the products editor. The free store list
 * is refilled at construction and whenever the session's FreeStores catalog reloads or its
 * SpecialProcedures settings change. Unsubscribe removes those two session-wide handlers.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Controls;
using DALRETRO.Converters;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Settings;
using DALRETRO.Helpers;
using DALRETRO.Info;
using Sector.Account;
using Sector.Cloud;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Ribbon;
using DALRETRO.Domain.Enum;
using DALRETRO;

namespace DALRETRO
{
    public partial class VPurchaseInvoiceDocument : UserControl
    {
        private readonly VRibbon ribbon;
        private readonly ErrorsNavigator errorsNavigator;
        /// <summary>
        /// Catalog source shared by the header combo boxes and the products editor; the Document
        /// setter binds it to the current invoice.
        /// </summary>
        public readonly FormatDTCatalogsManager formatDTCatalogsManager;
        public readonly VProductsEditor vProductsEditor;

        public VPurchaseInvoiceDocument(VRibbon ribbon, ErrorsNavigator errorsNavigator)
        {
            InitializeComponent();
            this.ribbon = ribbon;
            this.errorsNavigator = errorsNavigator;
            // Reloads the session free store catalog first, so the ReloadFreeStores call that
            // follows fills eFreeStore from current data.
            Context.SessionManager.Catalogs.FreeStores.Reload();
            ReloadFreeStores();
            // Has to exist before the products editor, which takes it in its constructor.
            formatDTCatalogsManager = Context.CreateFormatDTCatalogsManager();
            vProductsEditor = new VProductsEditor(formatDTCatalogsManager, errorsNavigator);
            borderContent.Child = vProductsEditor;

            CountryValueConveter converter = new CountryValueConveter();
            eSrcCountry.EditValueConverter = converter;
            eSrcCountry.ItemsSource = formatDTCatalogsManager.Countries;
            eInvCostCurrency.ItemsSource = formatDTCatalogsManager.Currencies;
            eDeliveryTerms.ItemsSource = formatDTCatalogsManager.DeliveryTerms;
            eRegime.ItemsSource = formatDTCatalogsManager.Regimes;
            eRegime.Focus();

            DataContextChanged += VPurchaseInvoiceDocument_DataContextChanged;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged += SpecialProcedures_PropertyChanged;
            Context.SessionManager.Catalogs.FreeStores.Reloaded += FreeStores_Reloaded;
        }

        /// <summary>
        /// Detaches the handlers this control added to session-wide objects in its constructor; the
        /// owner should call it when discarding the control, or those objects keep calling into it.
        /// </summary>
        public void Unsubscribe()
        {
            Context.SessionManager.Catalogs.FreeStores.Reloaded -= FreeStores_Reloaded;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged -= SpecialProcedures_PropertyChanged;
        }

        private void FreeStores_Reloaded(object sender, EventArgs e)
        {
            ReloadFreeStores();
        }

        private void SpecialProcedures_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ReloadFreeStores();
        }

        /// <summary>
        /// Runs when the Document setter assigns DataContext. For a PurchaseInvoice it shows the
        /// header date and the section through SetDate and SetSection, which keep the editors from
        /// writing the values straight back; any other DataContext is ignored.
        /// </summary>
        private void VPurchaseInvoiceDocument_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is PurchaseInvoice)
            {
                PurchaseInvoice document = (PurchaseInvoice)e.NewValue;
                SetDate(document.DocHeader.EventDate);
                SetSection(document.Section);
            }
        }

        private void ReloadFreeStores()
        {
            // The combo box gets a copied List rather than the catalog's ObservableCollection, so
            // its items change only when this method runs again.
            ObservableCollection<FreeStore> list = Context.SessionManager.Catalogs.FreeStores.GetFreeStores();
            eFreeStore.ItemsSource = list.ToList();
        }

        /// <summary>
        /// Sets the section radio buttons with their Checked handlers detached, so showing a stored
        /// value doesn't write it back to the invoice.
        /// </summary>
        private void SetSection(int? section)
        {
            rbSection1.Checked -= RbSection1_Checked;
            rbSection2.Checked -= RbSection2_Checked;
            // Clearing both buttons first means a null section, or any value other than 1 or 2,
            // leaves neither button checked.
            rbSection1.IsChecked = null;
            rbSection2.IsChecked = null;

            if (section.HasValue)
            {
                switch (section.Value)
                {
                    case 1:
                        rbSection1.IsChecked = true;
                        break;
                    case 2:
                        rbSection2.IsChecked = true;
                        break;
                }
            }

            rbSection1.Checked += RbSection1_Checked;
            rbSection2.Checked += RbSection2_Checked;
        }

        /// <summary>
        /// Only user clicks reach this handler, because SetSection detaches it while it sets the
        /// buttons. It writes to the document field, which the Document setter fills before
        /// DataContext.
        /// </summary>
        private void RbSection2_Checked(object sender, RoutedEventArgs e)
        {
            document.Section = 2;
        }

        private void RbSection1_Checked(object sender, RoutedEventArgs e)
        {
            document.Section = 1;
        }

        /// <summary>
        /// Detaching the handler around the assignment stops a programmatic date change from
        /// running the validation in eDate_EditValueChanged.
        /// </summary>
        private void SetDate(DateTime date)
        {
            eDate.EditValueChanged -= eDate_EditValueChanged;
            eDate.EditValue = date;
            eDate.EditValueChanged += eDate_EditValueChanged;
        }

        /// <summary>
        /// Validates a user-entered date before storing it. A cleared editor is reset to the stored
        /// header date. A date later than the licence stop date shows a warning and is also reset.
        /// Any other DateTime is written to DocHeader.EventDate.
        /// </summary>
        private void eDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            PurchaseInvoice document = (PurchaseInvoice)DataContext;

            if (e.NewValue == null)
            {
                SetDate(document.DocHeader.EventDate);
                return;
            }

            // For example, if the user picks a date one day after StopDate, the message appears
            // and SetDate puts back the previous EventDate; the header is not changed.
            if (e.NewValue is DateTime && (DateTime)e.NewValue > LicContext.LicenseData.StopDate)
            {
                DXMessageBox.Show(WindowHelper.GetWindow(this), "Невозможно установить дату, больше чем дата окончания действия программы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                SetDate(document.DocHeader.EventDate);
                return;
            }

            document.DocHeader.EventDate = (DateTime)e.NewValue;
        }

        /// <summary>
        /// The setter order matters. The field is set first, then the catalog binding and the
        /// read-only state. DataContext comes next, which raises DataContextChanged. The products
        /// editor is configured last.
        /// </summary>
        public PurchaseInvoice Document
        {
            get
            {
                return document;
            }
            set
            {
                document = value;
                formatDTCatalogsManager.BindingDocument(document);
                
                // The invoice becomes read-only when Context reports a lock on its header or when
                // IsHeld is true; a null IsHeld counts as not held.
                IsReadOnly = Context.CheckIsLockingDocumet(document.DocHeader, out string lockingInformation, out string lockType) ||
                    (document.IsHeld == true);

                DataContext = document;
                vProductsEditor.DocHeader = document.DocHeader;
                vProductsEditor.SetProductsEditorView(ProductsEditorView.PurchaseInvoicve, true);
                vProductsEditor.Products = document.Items;
            }
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        /// <summary>
        /// BeginDataUpdate and EndDataUpdate on the DevExpress grid suspend and resume its
        /// refreshes, so DisableEditors and EnableEditors must be called in pairs.
        /// </summary>
        public void DisableEditors()
        {
            vProductsEditor.grid.BeginDataUpdate();
        }

        public void EnableEditors()
        {
            vProductsEditor.grid.EndDataUpdate();
        }

        private PurchaseInvoice document;
        private bool isReadOnly;
        /// <summary>
        /// Spreads one flag over every header editor and the products editor.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                eRegime.IsReadOnly = value;
                eSrcCountry.IsReadOnly = value;
                eInvCostCurrency.IsReadOnly = value;
                eCurrencyRate.IsReadOnly = value;
                eDeliveryTerms.IsReadOnly = value;
                eDeliveryPlace.IsReadOnly = value;
                eDeliveryTransferPlace.IsReadOnly = value;
                eDate.IsReadOnly = value;
                eConsignor.IsReadOnly = value;
                // The section buttons and the registry-number image are disabled instead of being
                // made read-only.
                rbSection1.IsEnabled = !value;
                rbSection2.IsEnabled = !value;
                imgEditRegNum.IsEnabled = !value;
                vProductsEditor.IsReadOnly = value;
                eFreeStore.IsReadOnly = value;
            }
        }
        /// <summary>
        /// Appends an empty product row and makes it the only focused and selected node in the tree
        /// view.
        /// </summary>
        public void AddProduct()
        {
            // Clearing the filter string and toggling filtering off and on keeps an active filter
            // from hiding the new, empty row.
            vProductsEditor.grid.FilterString = "";
            vProductsEditor.grid.IsFilterEnabled = false;
            vProductsEditor.grid.IsFilterEnabled = true;

            Product product = Document.Items.Add();
            // Each new row gets its own KeyId, which child rows reference through ParentKeyId;
            // DeleteProducts relies on this link to remove a row's descendants.
            product.KeyId = Guid.NewGuid();
            ((TreeListView)vProductsEditor.grid.View).ClearSelection();
            vProductsEditor.FocusedRow = product;
            ((TreeListView)vProductsEditor.grid.View).SelectNode(vProductsEditor.grid.View.FocusedRowHandle);
        }

        /// <summary>
        /// Removes the selected rows after confirmation; an empty selection only shows a warning.
        /// The removals happen between BeginUpdate and EndUpdate, and the finally block ends the
        /// batch even if a removal throws.
        /// </summary>
        public void DeleteProduct()
        {
            Window window = WindowHelper.GetWindow(this);
            var productsList = GridHelper.GetSelectedRows(vProductsEditor.grid);

            if (productsList.Count == 0)
            {
                DXMessageBox.Show(window, "Выберите товар!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            MessageBoxResult res = DXMessageBox.Show(window, "Удалить выбранные товары?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                Document.Items.BeginUpdate();
                try
                {
                    foreach (Product product in productsList)
                    {
                        DeleteProducts(product);
                    }
                }
                finally
                {
                    Document.Items.EndUpdate();
                }

                vProductsEditor.grid.View.CloseEditor();
                ((TreeListView)vProductsEditor.grid.View).ClearSelection();
            }
        }

        /// <summary>
        /// Removes a product after first removing, recursively, every row whose ParentKeyId equals
        /// its KeyId. For example, with A as parent of B and B as parent of C, deleting A removes
        /// C, then B, then A. A product without a KeyId is removed alone.
        /// </summary>
        private void DeleteProducts(Product product)
        {
            if (product == null)
            {
                return;
            }

            if (product.KeyId.HasValue)
            {
                // ToList takes a snapshot of the children, because the recursive Remove calls
                // change Items while they are being enumerated.
                foreach (Product prod in Document.Items.Where(e => e.ParentKeyId == product.KeyId).ToList())
                {
                    DeleteProducts(prod);
                }
            }

            Document.Items.Remove(product);
        }

        public void MoveNextWarning()
        {
            vProductsEditor.MoveToNextWarning();
        }

        public void MovePrevWarning()
        {
            vProductsEditor.MoveToPrevWarning();
        }

        private void imgEditRegNum_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens a modal dialog prefilled with the three registry numbers.
            InputRegistryNumberWindow inputRegistryNumberWindow = new InputRegistryNumberWindow(
                DocType.PurchaseInvoice, document.RegNum1, document.RegNum2, document.RegNum3, true)
                {
                    Owner = WindowHelper.GetWindow(this)
                };
            inputRegistryNumberWindow.RegNumber1 = document.RegNum1;
            inputRegistryNumberWindow.RegNumber2 = document.RegNum2;
            inputRegistryNumberWindow.RegNumber3 = document.RegNum3;

            if (inputRegistryNumberWindow.ShowDialog() == true && inputRegistryNumberWindow.IsChanged)
            {
                document.RegNum1 = inputRegistryNumberWindow.RegNumber1;
                document.RegNum2 = inputRegistryNumberWindow.RegNumber2;
                document.RegNum3 = inputRegistryNumberWindow.RegNumber3;
                // The numbers are copied back and the invoice is saved at once, but only when the
                // dialog returns true and reports a change; IsRewrite is passed through to the
                // save.
                Context.SavePurchaseInvoice(document, inputRegistryNumberWindow.IsRewrite);
            }
        }

        /// <summary>
        /// Detaches itself so the splash screen is shown on the first load only.
        /// </summary>
        private void VPurchaseInvoiceDocument_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= VPurchaseInvoiceDocument_Loaded;
            DXSplashScreen.Show<LoadingSplashScreen>();
        }
    }
}
