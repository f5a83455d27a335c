/*
 * Edits a CSReceipt document: header fields bound through DataContext plus a nested product grid
 * editor. Assigning Document binds the catalogs manager, works out read-only mode from the lock
 * state or the held flag, and passes the header and items to the products editor. The free-store
 * dropdown is rebuilt whenever the store catalog reloads or the user's special-procedure settings
 * change. Those are session-wide events, so the owner must call Unsubscribe when the control is
 * discarded. Date edits pass through a guard that rejects empty values and dates past the license
 * end, putting the header date back without triggering the guard again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Controls;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.Info;

namespace DALRETRO
{
    public partial class VCSReceipt : UserControl
    {
        /*================================================================================*/


        private readonly VRibbon ribbon;

        private readonly ErrorsNavigator errorsNavigator;


        /// <summary>
        /// Created once per control. It supplies the currency list and is rebound to each document
        /// assigned through Document.
        /// </summary>
        public readonly FormatDTCatalogsManager formatDTCatalogsManager;

        /// <summary>
        /// Nested grid editor placed in borderContent. AddProduct, DeleteProduct, the warning
        /// navigation and DisableEditors/EnableEditors all act on its grid.
        /// </summary>
        public readonly VProductsEditor vProductsEditor;

        private CSReceipt document;

        /// <summary>
        /// Backing field for IsReadOnly, whose setter pushes the value to every editor.
        /// </summary>
        private bool isReadOnly;


        //------------------------------------------------------------------------------
        public VCSReceipt(VRibbon ribbon, ErrorsNavigator errorsNavigator)
        {
            InitializeComponent();

            this.ribbon = ribbon;
            this.errorsNavigator = errorsNavigator;

            // Reloads the catalog before reading it. The Reloaded handler is attached only at the
            // end of the constructor, so this reload does not route back into ReloadFreeStores.
            Context.SessionManager.Catalogs.FreeStores.Reload();
            ReloadFreeStores();
            this.formatDTCatalogsManager = Context.CreateFormatDTCatalogsManager();
            this.eInvCostCurrency.ItemsSource = this.formatDTCatalogsManager.Currencies;
            this.vProductsEditor = new VProductsEditor(this.formatDTCatalogsManager, this.errorsNavigator);
            this.borderContent.Child = this.vProductsEditor;

            // Keeps the date editor in step whenever a new document becomes the DataContext.
            this.DataContextChanged += this.VPurchaseInvoiceDocument_DataContextChanged;

            Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged += this.SpecialProcedures_PropertyChanged;
            Context.SessionManager.Catalogs.FreeStores.Reloaded += FreeStores_Reloaded;
        }


        //------------------------------------------------------------------------------
        public void Unsubscribe()
        {
            // The catalog and settings objects belong to the session and outlive this control.
            // Without these removals they keep the control alive and keep calling
            // ReloadFreeStores.
            Context.SessionManager.Catalogs.FreeStores.Reloaded -= FreeStores_Reloaded;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged -= this.SpecialProcedures_PropertyChanged;
        }


        //------------------------------------------------------------------------------
        private void FreeStores_Reloaded(object sender, EventArgs e)
        {
            ReloadFreeStores();
        }


        //------------------------------------------------------------------------------
        private void SpecialProcedures_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ReloadFreeStores();
        }


        //------------------------------------------------------------------------------
        private void ReloadFreeStores()
        {
            // There are three outcomes: every store when AllowCreateDocsOtherStores is on,
            // otherwise only the current store, or an empty list. For example, with CurrentStore =
            // 5 the list holds only the store whose ID is 5, or nothing if the catalog has no such
            // store.
            var stores = Context.SessionManager.Catalogs.FreeStores.GetFreeStores();
            var currentStoreID = Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentStore;

            // если разрешено создавать документы на других складах.
            if (Context.SessionManager.UserSettingsManager.SpecialProcedures.AllowCreateDocsOtherStores)
            {
                eFreeStore.ItemsSource = stores.ToList();
            }
            else
            {
                // если выбранный склад указан.
                if (currentStoreID.HasValue)
                {
                    eFreeStore.ItemsSource = stores.Where(a => a.ID == currentStoreID.Value).ToList();
                }
                // если выбранный склад не указан.
                else
                {
                    // No current store and no permission for other stores leaves nothing to
                    // choose.
                    eFreeStore.ItemsSource = new System.Collections.Generic.List<DALRETRO.Domain.Models.Catalogs.FreeStore>();
                }
            }
        }


        //------------------------------------------------------------------------------
        private void VPurchaseInvoiceDocument_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Null or non-receipt contexts are ignored, so clearing the context leaves the date
            // editor untouched.
            if (e.NewValue is CSReceipt)
            {
                var document = (CSReceipt)e.NewValue;
                this.SetDate(document.DocHeader.EventDate);
            }
        }


        //------------------------------------------------------------------------------
        private void SetDate(DateTime date)
        {
            // The handler is detached while the value is set in code. Otherwise
            // eDate_EditValueChanged would validate and write back a value the document already
            // holds, and since it calls SetDate itself it could re-enter.
            this.eRegNum2.EditValueChanged -= this.eDate_EditValueChanged;
            this.eRegNum2.EditValue = date;
            this.eRegNum2.EditValueChanged += this.eDate_EditValueChanged;
        }


        //------------------------------------------------------------------------------
        private void eDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Assumes the DataContext is a CSReceipt; the cast throws otherwise.
            var document = (CSReceipt)this.DataContext;
            // An emptied field is not allowed, so the document's current date is put back.
            if (e.NewValue == null)
            {
                this.SetDate(document.DocHeader.EventDate);
                return;
            }

            // Any date later than the license StopDate is refused with an error and the editor
            // reverts to the stored date.
            if (e.NewValue is DateTime && (DateTime)e.NewValue > LicContext.LicenseData.StopDate)
            {
                DXMessageBox.Show(WindowHelper.GetWindow(this), "Невозможно установить дату, больше чем дата окончания действия программы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                
                this.SetDate(document.DocHeader.EventDate);
                return;
            }

            // Reached only with a non-null value that passed the StopDate check.
            document.DocHeader.EventDate = (DateTime)e.NewValue;
        }


        //------------------------------------------------------------------------------
        public CSReceipt Document
        {
            get
            {
                return this.document;
            }
            set
            {
                this.document = value;
                this.formatDTCatalogsManager.BindingDocument(this.document);
                // Read-only when CheckIsLockingDocumet returns true or IsHeld is true. Assigning
                // DataContext next raises DataContextChanged, which loads the date editor.
                this.IsReadOnly = Context.CheckIsLockingDocumet(this.document.DocHeader, out var lockerUserName, out var lockingListPath) || this.document.IsHeld == true;
                this.DataContext = document;
                // The products editor gets its header and view mode before its items.
                this.vProductsEditor.DocHeader = document.DocHeader;
                this.vProductsEditor.SetProductsEditorView(ProductsEditorView.CSReceipt, true);
                this.vProductsEditor.AllowCopyPaste = true;
                this.vProductsEditor.Products = document.Items;

                // A document without a store leaves the order-number list with a null source.
                this.eOrderNumber.ItemsSource = document.FreeStore?.GetOrderNumbers();

                // Watches the document for a store change so the order numbers can be rebuilt.
                document.PropertyChanged += this.Document_PropertyChanged;
            }
        }


        //------------------------------------------------------------------------------
        private void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Order numbers belong to a store, so after a store change the old choice no longer
            // applies. The list is replaced, and both the selection and OrderNumber are cleared to
            // an empty string.
            if (e.PropertyName == nameof(CSReceipt.FreeStore))
            {
                this.eOrderNumber.ItemsSource = document.FreeStore?.GetOrderNumbers();
                this.eOrderNumber.SelectedItem = null;
                document.OrderNumber = "";
            }
        }


        //------------------------------------------------------------------------------
        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }


        //------------------------------------------------------------------------------
        public void DisableEditors()
        {
            // Suspends grid refreshes until the matching EnableEditors call, so the two must be
            // called in pairs.
            this.vProductsEditor.grid.BeginDataUpdate();
        }


        //------------------------------------------------------------------------------
        public void EnableEditors()
        {
            this.vProductsEditor.grid.EndDataUpdate();
        }


        //------------------------------------------------------------------------------
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                // The stored flag and each listed editor, including the nested products editor,
                // get the same value.
                this.isReadOnly = value;
                this.eRegNum1.IsReadOnly = value;
                this.eRegNum2.IsReadOnly = value;
                this.eRegNum3.IsReadOnly = value;
                this.eFreeStore.IsReadOnly = value;
                this.eOrderNumber.IsReadOnly = value;
                this.eStorage.IsReadOnly = value;
                this.eReceiptDate.IsReadOnly = value;
                this.ePrevProcedureCode.IsReadOnly = value;
                this.eConteinerNumber.IsReadOnly = value;
                this.eComment.IsReadOnly = value;
                this.vProductsEditor.IsReadOnly = value;
                this.eConsignor.IsReadOnly = value;
                this.eInvCostCurrency.IsReadOnly = value;
            }
        }


        //------------------------------------------------------------------------------
        public void AddProduct()
        {
            // Resetting the filter string and toggling IsFilterEnabled stops an active filter from
            // hiding the new empty row, which is then focused.
            this.vProductsEditor.grid.FilterString = "";
            this.vProductsEditor.grid.IsFilterEnabled = false;
            this.vProductsEditor.grid.IsFilterEnabled = true;

            // Items.Add creates and returns the new product row.
            var product = this.document.Items.Add();

            ((TableView)this.vProductsEditor.grid.View).ClearSelection();
            // Focusing the new row first lets it be selected by the focused row handle, leaving
            // only that row selected.
            this.vProductsEditor.FocusedRow = product;
            ((TableView)this.vProductsEditor.grid.View).SelectRow(this.vProductsEditor.grid.View.FocusedRowHandle);
        }


        //------------------------------------------------------------------------------
        public void DeleteProduct()
        {
            var parentWindow = WindowHelper.GetWindow(this);

            var selectedRows = GridHelper.GetSelectedRows(this.vProductsEditor.grid);

            // With nothing selected the user gets a warning and nothing is removed.
            if (selectedRows.Count == 0)
            {
                DXMessageBox.Show(parentWindow, "Выберите товар!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (DXMessageBox.Show(parentWindow, "Удалить выбранные товары?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // BeginUpdate/EndUpdate group the removals into one update. The finally block
                // makes sure EndUpdate runs even if a removal throws.
                this.Document.Items.BeginUpdate();
                try
                {
                    foreach (Product item in selectedRows)
                    {
                        this.document.Items.Remove(item);
                    }
                }
                finally
                {
                    this.Document.Items.EndUpdate();
                }

                // Closes any open cell editor and clears the selection after the rows are removed.
                this.vProductsEditor.grid.View.CloseEditor();
                ((TableView)this.vProductsEditor.grid.View).ClearSelection();
            }
        }


        //------------------------------------------------------------------------------
        public void MoveNextWarning()
        {
            this.vProductsEditor.MoveToNextWarning();
        }


        //------------------------------------------------------------------------------
        public void MovePrevWarning()
        {
            this.vProductsEditor.MoveToPrevWarning();
        }

        //------------------------------------------------------------------------------
        private void VCSReceipt_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself, so the splash screen is shown only on the first Loaded
            // event and not each time the control re-enters the visual tree.
            Loaded -= VCSReceipt_Loaded;
            DXSplashScreen.Show<LoadingSplashScreen>();
        }
    }
}
