/*
 * Edits a free-store expense document in a user control with two views: a product grid and a
 * nested FormatDT document editor, each on its own tab. Setting Document binds the catalog
 * manager, derives read-only state, and then calls RefreshView. RefreshView either shows one
 * product grid or, for a part reserve, splits the items across two grids, one for processed goods
 * and one for not-processed goods, using the registry's recorded product IDs. The ribbon commands
 * (add, delete, warning navigation) go to whichever view is active, based on the selected tab.
 * Session-level free-store and user-settings events keep the store picker current until
 * Unsubscribe is called.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.AppServices.FSRegistry;
using DALRETRO.CommonControls;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Settings;
using DALRETRO.Helpers;
using DALRETRO.Info;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DALRETRO.Components.FreeStoreComponents
{
    public partial class VFSExpense : UserControl
    {
        private readonly VRibbon ribbon;
        private readonly ErrorsNavigator errorsNavigator;
        private readonly ErrorsNavigator errorsNavigatorDT;
        public readonly FormatDTCatalogsManager formatDTCatalogsManager;
        public readonly VProductsEditor vProductsEditor;
        /// <summary>
        /// Second grid for not-processed goods. It exists only while a part-reserve document is
        /// shown; RefreshView creates it on demand and sets it back to null otherwise, so every
        /// user checks it for null.
        /// </summary>
        public VProductsEditor vProductsEditorNotProcessed;
        public readonly VFormatDTDocument vFormatDT;
        private readonly VFSExpenseTabItem tabItemOwner;

        public VFSExpense(VRibbon ribbon, ErrorsNavigator errorsNavigator, ErrorsNavigator errorsNavigatorDT, VFSExpenseTabItem tabItemOwner)
        {

            InitializeComponent();

            // настройка интерфейса
            this.ribbon = ribbon;
            this.errorsNavigator = errorsNavigator;
            this.errorsNavigatorDT = errorsNavigatorDT;
            this.tabItemOwner = tabItemOwner;

            // Актуализация свободных магазинов
            Context.SessionManager.Catalogs.FreeStores.Reload();
            ReloadFreeStores();

            // editor products
            formatDTCatalogsManager = Context.CreateFormatDTCatalogsManager();
            vProductsEditor = new VProductsEditor(formatDTCatalogsManager, errorsNavigator);
            vProductsEditor.AllowCustomsSort = false;
            vProductsEditor.AllowCustomRowFilter = false;
            borderContent.Child = vProductsEditor;

            DataContextChanged += VFSExpense_DataContextChanged;

            // Both subscriptions are on session-wide objects that outlive this control;
            // Unsubscribe must detach them or the control stays referenced and keeps reloading its
            // store list.
            Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged += SpecialProcedures_PropertyChanged;
            Context.SessionManager.Catalogs.FreeStores.Reloaded += FreeStores_Reloaded;

            vFormatDT = new VFormatDTDocument(ribbon, errorsNavigatorDT, false, false);
            vFormatDT.IsFSExpense = true;
            borderFormatDT.Child = vFormatDT;
        }

        /// <summary>
        /// Detaches only the two session-level handlers; handlers on this control's own elements
        /// are left alone.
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

        private void SpecialProcedures_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ReloadFreeStores();
        }

        /// <summary>
        /// Fills the store picker according to the user's settings. If creating documents for other
        /// stores is allowed, all free stores are listed. Otherwise only the store matching
        /// CurrentStore is listed; for example, CurrentStore = 5 gives the store(s) with ID 5. If
        /// CurrentStore is null, the list is empty.
        /// </summary>
        private void ReloadFreeStores()
        {
            var freestores = Context.SessionManager.Catalogs.FreeStores.GetFreeStores();
            var currentsStoreId = Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentStore;
            if (Context.SessionManager.UserSettingsManager.SpecialProcedures.AllowCreateDocsOtherStores)
            {
                eFreeStore.ItemsSource = freestores.ToList();
            }
            else
            {
                if (currentsStoreId != null)
                {
                    eFreeStore.ItemsSource = freestores.Where(a => a.ID == currentsStoreId.Value).ToList();
                }
                else
                {
                    eFreeStore.ItemsSource = new List<FreeStore>();
                }
            }
        }

        /// <summary>
        /// Runs when Document assigns DataContext, so the date editor reflects the new document's
        /// EventDate.
        /// </summary>
        private void VFSExpense_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is FSExpense)
            {
                var document = (FSExpense)e.NewValue;
                SetDate(document.DocHeader.EventDate);
            }
        }

        /// <summary>
        /// The change handler is detached while assigning, so a programmatic update neither writes
        /// back to the document nor shows the license message; it is reattached right after.
        /// </summary>
        private void SetDate(DateTime date)
        {
            eDate.EditValueChanged -= eDate_EditValueChanged;
            eDate.EditValue = date;
            eDate.EditValueChanged += eDate_EditValueChanged;
        }

        /// <summary>
        /// Checks a user-entered date before storing it in the document header. An empty value, or
        /// a date after the license StopDate, puts the header's current EventDate back into the
        /// editor through SetDate; only an accepted date is written to DocHeader.EventDate. This
        /// assumes DataContext is an FSExpense.
        /// </summary>
        private void eDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            var document = (FSExpense)DataContext;

            if (e.NewValue == null)
            {
                SetDate(document.DocHeader.EventDate);
                return;
            }

            if (e.NewValue is DateTime && (DateTime)e.NewValue > LicContext.LicenseData.StopDate)
            {
                DXMessageBox.Show(WindowHelper.GetWindow(this), "Невозможно установить дату, больше чем дата окончания действия программы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);

                SetDate(document.DocHeader.EventDate);
                return;
            }

            document.DocHeader.EventDate = (DateTime)e.NewValue;
        }

        private FSExpense document;
        /// <summary>
        /// The setter dereferences value.DocHeader, so null is not accepted. Read-only state must
        /// be set before RefreshView, because in the single-grid branch RefreshView copies
        /// IsReadOnly into the product editor. In the part-reserve branch RefreshView then
        /// overrides the main grid to read-only.
        /// </summary>
        public FSExpense Document
        {
            get { return document; }
            set
            {
                document = value;
                formatDTCatalogsManager.BindingDocument(document);

                // A document is read-only when another session holds a lock on it or when it is
                // held (IsHeld == true); a null IsHeld counts as not held.
                this.IsReadOnly = Context.CheckIsLockingDocumet(document.DocHeader, out _, out _) || document.IsHeld == true;
                // Setting DataContext raises DataContextChanged, which loads EventDate into the
                // date editor.
                this.DataContext = document;

                vProductsEditor.DocHeader = document.DocHeader;

                // Documents with IsPT == true use the PT column layout; any other value, null
                // included, uses the plain expense layout.
                if (document.IsPT == true)
                {
                    vProductsEditor.SetProductsEditorView(ProductsEditorView.FSExpensePT, false);
                }
                else
                {
                    vProductsEditor.SetProductsEditorView(ProductsEditorView.FSExpense, false);
                }

                RefreshView();

                vFormatDT.FSExpenseDocument = document;
                vFormatDT.Document = document.FormatDt;
            }
        }

        /// <summary>
        /// Rebuilds the product tabs from the current document; it does nothing before a document
        /// is set. Callers such as AddProduct call it again after Items change so that the
        /// part-reserve split stays current.
        /// </summary>
        public void RefreshView()
        {
            if (document == null)
                return;

            if (document.IsPartReserve == true)
            {
                tabExpenseNotProcessed.Visibility = Visibility.Visible;

                // The not-processed editor is created once and reused on later refreshes while the
                // document remains a part reserve.
                if (borderContentNotProcessed.Child == null)
                {
                    vProductsEditorNotProcessed = new VProductsEditor(formatDTCatalogsManager, errorsNavigator);
                    vProductsEditorNotProcessed.AllowCustomsSort = false;
                    vProductsEditorNotProcessed.AllowCustomRowFilter = false;
                    borderContentNotProcessed.Child = this.vProductsEditorNotProcessed;
                }

                vProductsEditorNotProcessed.DocHeader = document.DocHeader;

                if (document.IsPT == true)
                {
                    vProductsEditorNotProcessed.SetProductsEditorView(ProductsEditorView.FSExpensePT, false);
                }
                else
                {
                    vProductsEditorNotProcessed.SetProductsEditorView(ProductsEditorView.FSExpense, false);
                }

                var products = document.Items.ToList();
                // Product IDs already recorded in the free-store registry for this document count
                // as processed.
                var productIds = FSRegistryContext.GetProductIdsByRecorder(document.DocHeader.ID);

                var resProducts = new List<Product>();
                var notResProducts = new List<Product>();

                // Splits the items by registry membership. With items A, B and C, where only A's
                // ID is recorded, A goes to the main grid and B and C go to the not-processed
                // grid.
                foreach (var p in products)
                {
                    if (productIds.Contains(p.ID))
                    {
                        resProducts.Add(p);
                    }
                    else
                    {
                        notResProducts.Add(p);
                    }
                }

                vProductsEditor.Products = resProducts;
                vProductsEditorNotProcessed.Products = notResProducts;
                vProductsEditor.IsReadOnly = true;
                // A part reserve is held, yet its not-processed goods stay editable so they can be
                // reserved later; only a lock by another user makes them read-only.
                vProductsEditorNotProcessed.IsReadOnly = Context.CheckIsLockingDocumet(document.DocHeader, out _, out _);                
                tabExpense.Header = "Расход по ИМ-4077 (резерв)";
                // In part-reserve mode the not-processed tab opens first, since only that grid can
                // be edited.
                tabExpenseNotProcessed.IsSelected = true;
            }
            else
            {
                // Leaving part-reserve mode hides the extra tab and drops its editor, so later
                // null checks fall back to the single grid.
                tabExpenseNotProcessed.Visibility = Visibility.Collapsed;
                if (borderContentNotProcessed.Child != null)
                    borderContentNotProcessed.Child = null;
                vProductsEditorNotProcessed = null;

                vProductsEditor.Products = document.Items;
                if (document.IsReserve )
                {
                    tabExpense.Header = "Расход по ИМ-4077 (резерв)";
                }
                else
                {
                    tabExpense.Header = "Расход по ИМ-4077";
                }

                // Restores the main grid's edit state from the control-level flag, undoing any
                // read-only set by an earlier part-reserve refresh.
                vProductsEditor.IsReadOnly = IsReadOnly;
                tabExpense.IsSelected = true;
            }
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        /// <summary>
        /// Suspends grid updates during bulk work. Each call must be matched by EnableEditors,
        /// since DevExpress counts BeginDataUpdate and EndDataUpdate calls in pairs.
        /// </summary>
        public void DisableEditors()
        {
            vProductsEditor.grid.BeginDataUpdate(); // отключение

            vFormatDT.DisableEditors();

            if (vProductsEditorNotProcessed != null)
            {
                vProductsEditorNotProcessed.grid.BeginDataUpdate();
            }
        }

        public void EnableEditors()
        {
            vProductsEditor.grid.EndDataUpdate(); // включение

            vFormatDT.EnableEditors();

            if (vProductsEditorNotProcessed != null)
            {
                vProductsEditorNotProcessed.grid.EndDataUpdate();
            }
        }

        private bool isReadOnly = false;
        /// <summary>
        /// Applies the flag to the header editors, the main product grid and the FormatDT view. The
        /// not-processed grid is not changed here; RefreshView sets it from the lock state.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                eDate.IsReadOnly = value;
                eRegNum1.IsReadOnly = value;
                eRegNum3.IsReadOnly = value;
                eComment.IsReadOnly = value;
                eFreeStore.IsReadOnly = value;

                // product editor
                vProductsEditor.IsReadOnly = value;
                vFormatDT.IsReadOnly = value;
            }
        }

        /// <summary>
        /// On the FormatDT tab the call is forwarded. Otherwise the target grid is the
        /// not-processed one when it exists, else the main grid.
        /// </summary>
        public void AddProduct()
        {
            if (IsFormatDT)
            {
                vFormatDT.AddProduct();
            }
            else
            {
                var editor = vProductsEditorNotProcessed ?? vProductsEditor;
                // Clears the grid filter so the new row is not hidden by an active filter before
                // it gets focus.
                editor.grid.FilterString = "";
                editor.grid.IsFilterEnabled = false;
                editor.grid.IsFilterEnabled = true;

                // The new item is added to the document's Items; in part-reserve mode the split
                // lists are rebuilt so it shows in the not-processed grid.
                var item = document.Items.Add();
                if (vProductsEditorNotProcessed != null)
                {
                    // The new item exists only in document.Items until the split is rebuilt; after
                    // RefreshView it is in the not-processed list, because the registry does not
                    // record it.
                    RefreshView();
                    editor = vProductsEditorNotProcessed;
                }
                // focus to last row
                editor.grid.View.ClearSelection();
                // Focuses the new item's row and selects only that row, so the user can type into
                // it at once.
                editor.FocusedRow = item;
                editor.grid.View.SelectRow(editor.grid.View.FocusedRowHandle);
            }
        }

        /// <summary>
        /// Removes the rows selected in the main product grid, after the user confirms. It warns
        /// and stops when no row is selected.
        /// </summary>
        public void DeleteProduct()
        {
            if (IsFormatDT)
            {
                vFormatDT.DeleteProduct();
            }
            else
            {
                var window = WindowHelper.GetWindow(this);
                var rows = GridHelper.GetSelectedRows(vProductsEditor.grid);
                if (rows.Count == 0)
                {
                    DXMessageBox.Show(window, "Выберите товар!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (DXMessageBox.Show(window, "Удалить выбранные товары?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Removal is wrapped in BeginUpdate and EndUpdate so the collection reports
                    // one change for the batch, and the finally block ends the update even if a
                    // removal throws.
                    Document.Items.BeginUpdate();
                    try
                    {
                        foreach (Product item in rows)
                        {
                            document.Items.Remove(item);
                        }
                    }
                    finally
                    {
                        Document.Items.EndUpdate();
                    }
                    // Closes any open cell editor and clears the selection so no removed row stays
                    // in edit or selected state.
                    vProductsEditor.grid.View.CloseEditor();
                    vProductsEditor.grid.View.ClearSelection();
                }
            }
        }

        public void MoveNextWarning()
        {
            if (IsFormatDT)
            {
                vFormatDT.MoveNextWarning();
            }
            else
            {
                // In part-reserve mode warnings are navigated in the not-processed grid, so its
                // tab is brought forward first.
                if (vProductsEditorNotProcessed != null)
                {
                    if (!tabExpenseNotProcessed.IsSelected)
                        tabExpenseNotProcessed.IsSelected = true;
                    vProductsEditorNotProcessed.MoveToNextWarning();
                }
                else
                {
                    vProductsEditor.MoveToNextWarning();
                }
            }
        }

        public void MovePrevWarning()
        {
            if (IsFormatDT)
            {
                vFormatDT.MovePrevWarning();
            }
            else
            {
                if (vProductsEditorNotProcessed != null)
                {
                    if (!tabExpenseNotProcessed.IsSelected)
                        tabExpenseNotProcessed.IsSelected = true;
                    vProductsEditorNotProcessed.MoveToPrevWarning();
                }
                else
                {
                    vProductsEditor.MoveToPrevWarning();
                }
            }
        }

        /// <summary>
        /// Tells the owning tab item which mode is active, so it can switch between the
        /// product-grid and FormatDT commands. The call is skipped when the control was built
        /// without an owner.
        /// </summary>
        private void tabControlDocs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            if (tabItemOwner == null)
                return;
            if (tabExpense.IsSelected || tabExpenseNotProcessed.IsSelected)
                tabItemOwner.SetFSExpenseMode();
            else if (tabFormatDt.IsSelected)
                tabItemOwner.SetFormatDTMode();
        }

        /// <summary>
        /// Routes AddProduct, DeleteProduct and warning navigation to the FormatDT view whenever
        /// its tab is the selected one.
        /// </summary>
        public bool IsFormatDT
        {
            get { return tabFormatDt.IsSelected; }
        }

        private void VFSExpense_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
