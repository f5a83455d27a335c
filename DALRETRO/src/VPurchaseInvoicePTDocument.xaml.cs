/*
 * Edits one purchase invoice of the PT kind in a WPF control: a date, a comment and a free store
 * sit above a nested VProductsEditor that shows the items as a flat table. Assigning Document
 * binds the catalog manager, sets the read-only state and DataContext, and then passes the header
 * and items to the products editor. Setting DataContext raises DataContextChanged, which shows the
 * header date without triggering the date validation. The free store list is refilled at
 * construction and on the session's FreeStores reload and SpecialProcedures change events, which
 * Unsubscribe detaches.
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
using System.ComponentModel;

namespace DALRETRO
{
    public partial class VPurchaseInvoicePTDocument : UserControl
    {
        private readonly VRibbon ribbon;
        private readonly ErrorsNavigator errorsNavigator;
        public readonly FormatDTCatalogsManager formatDTCatalogsManager;
        public readonly VProductsEditor vProductsEditor;

        public VPurchaseInvoicePTDocument(VRibbon ribbon, ErrorsNavigator errorsNavigator)
        {
            InitializeComponent();
            this.ribbon = ribbon;
            this.errorsNavigator = errorsNavigator;
            // Reloads the catalog before filling eFreeStore; the catalog manager is created before
            // the products editor that takes it.
            Context.SessionManager.Catalogs.FreeStores.Reload();
            ReloadFreeStores();
            formatDTCatalogsManager = Context.CreateFormatDTCatalogsManager();
            vProductsEditor = new VProductsEditor(formatDTCatalogsManager, errorsNavigator);
            borderContent.Child = vProductsEditor;

            // The two handlers on session-wide objects stay attached until Unsubscribe is called.
            DataContextChanged += VPurchaseInvoiceDocument_DataContextChanged;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged += SpecialProcedures_PropertyChanged;
            Context.SessionManager.Catalogs.FreeStores.Reloaded += FreeStores_Reloaded;
        }

        public void Unsubscribe()
        {
            Context.SessionManager.Catalogs.FreeStores.Reloaded -= FreeStores_Reloaded;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged -= SpecialProcedures_PropertyChanged;
        }

        private void FreeStores_Reloaded(object sender, EventArgs e)
        {
            ReloadFreeStores();
        }

        private void SpecialProcedures_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ReloadFreeStores();
        }

        /// <summary>
        /// Gives the combo box a List copy, so its items change only when this method runs again.
        /// </summary>
        private void ReloadFreeStores()
        {
            ObservableCollection<FreeStore> list = Context.SessionManager.Catalogs.FreeStores.GetFreeStores();
            eFreeStore.ItemsSource = list.ToList();
        }

        /// <summary>
        /// Only the date is pushed to its editor here; SetDate detaches eDate's handler so the
        /// shown value is not written back or validated. Any other DataContext type is ignored.
        /// </summary>
        private void VPurchaseInvoiceDocument_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is PurchaseInvoicePT)
            {
                PurchaseInvoicePT document = (PurchaseInvoicePT)e.NewValue;
                SetDate(document.DocHeader.EventDate);
            }
        }

        private void SetDate(DateTime date)
        {
            eDate.EditValueChanged -= eDate_EditValueChanged;
            eDate.EditValue = date;
            eDate.EditValueChanged += eDate_EditValueChanged;
        }

        /// <summary>
        /// A cleared date is reset to the stored header date. A date after the licence stop date
        /// shows a warning and is reset. Any other DateTime is stored in DocHeader.EventDate.
        /// </summary>
        private void eDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            PurchaseInvoicePT document = (PurchaseInvoicePT)DataContext;

            if (e.NewValue == null)
            {
                SetDate(document.DocHeader.EventDate);
                return;
            }

            if (e.NewValue is DateTime && (DateTime)e.NewValue > LicContext.LicenseData.StopDate)
            {
                DXMessageBox.Show(WindowHelper.GetWindow(this), "Невозможно установить дату, больше чем дата окончания действия программы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                SetDate(document.DocHeader.EventDate);
                return;
            }

            document.DocHeader.EventDate = (DateTime)e.NewValue;
        }

        /// <summary>
        /// The field is set before DataContext, so the date handler casting DataContext and the
        /// other members using the field see the same invoice.
        /// </summary>
        public PurchaseInvoicePT Document
        {
            get
            {
                return document;
            }
            set
            {
                document = value;
                formatDTCatalogsManager.BindingDocument(document);

                // The invoice is read-only when Context reports a lock on its header or when
                // IsHeld is true; a null IsHeld counts as not held.
                IsReadOnly = Context.CheckIsLockingDocumet(document.DocHeader, out string lockingInformation, out string lockType) ||
                    (document.IsHeld == true);

                DataContext = document;
                vProductsEditor.DocHeader = document.DocHeader;
                // Switches the shared products editor to its PT layout before handing it the
                // items.
                vProductsEditor.SetProductsEditorView(ProductsEditorView.PurchaseInvoicvePT, false);
                vProductsEditor.Products = document.Items;
            }
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        /// <summary>
        /// DisableEditors and EnableEditors wrap the DevExpress grid's BeginDataUpdate and
        /// EndDataUpdate and must be called in pairs.
        /// </summary>
        public void DisableEditors()
        {
            vProductsEditor.grid.BeginDataUpdate();
        }

        public void EnableEditors()
        {
            vProductsEditor.grid.EndDataUpdate();
        }

        private PurchaseInvoicePT document;
        private bool isReadOnly;
        /// <summary>
        /// Covers only the date, comment, free store and products editors.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                eDate.IsReadOnly = value;
                eComment.IsReadOnly = value;
                vProductsEditor.IsReadOnly = value;
                eFreeStore.IsReadOnly = value;
            }
        }

        /// <summary>
        /// The filter is cleared and toggled so the new row is not hidden, and then the row becomes
        /// the only selected row of the table view. No KeyId is assigned here.
        /// </summary>
        public void AddProduct()
        {
            vProductsEditor.grid.FilterString = "";
            vProductsEditor.grid.IsFilterEnabled = false;
            vProductsEditor.grid.IsFilterEnabled = true;

            Product product = Document.Items.Add();
            ((TableView)vProductsEditor.grid.View).ClearSelection();
            vProductsEditor.FocusedRow = product;
            ((TableView)vProductsEditor.grid.View).SelectRow(vProductsEditor.grid.View.FocusedRowHandle);
        }

        /// <summary>
        /// Removes exactly the selected rows after confirmation, with no lookup of child rows;
        /// EndUpdate runs in finally so the batch closes even if a removal throws.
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
                        document.Items.Remove(product);
                    }
                }
                finally
                {
                    Document.Items.EndUpdate();
                }

                vProductsEditor.grid.View.CloseEditor();
                ((TableView)vProductsEditor.grid.View).ClearSelection();
            }
        }

        public void MoveNextWarning()
        {
            vProductsEditor.MoveToNextWarning();
        }

        public void MovePrevWarning()
        {
            vProductsEditor.MoveToPrevWarning();
        }

        /// <summary>
        /// Detaches itself so the splash screen is shown on the first load only.
        /// </summary>
        private void VPurchaseInvoicePTDocument_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= VPurchaseInvoicePTDocument_Loaded;
            DXSplashScreen.Show<LoadingSplashScreen>();
        }
    }
}
