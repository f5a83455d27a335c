/*
 * Edits one ExpenseInvoice in a WPF control and hosts a VProductsEditor for the invoice's items.
 * Assigning Document binds the catalogs manager, sets read-only state from the lock check, sets
 * the DataContext and passes the header and items to the products editor. The DataContext change
 * then sets the section radio buttons and the recycled and move-store check boxes from the
 * document with their handlers detached, so only user clicks write back. Both store combo boxes
 * are refilled when the control is built, on the FreeStores Reloaded event and on any
 * SpecialProcedures change. Unsubscribe must be called when the control is discarded, because
 * those session-wide objects keep it alive.
 */
using DALRETRO.Controls;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Helpers;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Spr;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;
using System.ComponentModel;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VExpenseInvoiceDocument.xaml
    /// </summary>
    public partial class VExpenseInvoiceDocument : UserControl
    {
        readonly VRibbon ribbon;
        readonly ErrorsNavigator errorsNavigator;
        public readonly FormatDTCatalogsManager formatDTCatalogsManager;
        public readonly VProductsEditor vProductsEditor;
        /// <summary>
        /// Set only through Document. The check box and radio handlers write to it, so Document
        /// must be assigned before the user can click them.
        /// </summary>
        ExpenseInvoice document;
        bool isReadOnly;

        /// <summary>
        /// Конструктор
        /// </summary>
        public VExpenseInvoiceDocument(VRibbon ribbon, ErrorsNavigator errorsNavigator)
        {
            InitializeComponent();

            this.ribbon = ribbon;
            this.errorsNavigator = errorsNavigator;

            //Обновляем список СВХ при открытии документа
            Context.SessionManager.Catalogs.FreeStores.Reload();
            // Called directly because the Reloaded handler is subscribed only at the end of the
            // constructor, so the Reload above does not refill the combos through it.
            ReloadFreeStores();

            // This control creates its own catalogs manager and shares it with the products
            // editor. The Document setter later binds it to the invoice.
            formatDTCatalogsManager = Context.CreateFormatDTCatalogsManager();
            vProductsEditor = new VProductsEditor(formatDTCatalogsManager, errorsNavigator);
            borderContent.Child = vProductsEditor;

            eRegime.ItemsSource = formatDTCatalogsManager.RegimesExpenseInvoice;
            eRegime.Focus();

            // Raised when the Document setter assigns DataContext. That syncs the check boxes and
            // radio buttons to the new invoice.
            DataContextChanged += VExpenseInvoiceDocument_DataContextChanged;

            //Подписка на изменения настроек
            Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged += SpecialProcedures_PropertyChanged;
            //Подписка на перезагрузку Свх
            Context.SessionManager.Catalogs.FreeStores.Reloaded += FreeStores_Reloaded;
        }

        /// <summary>
        /// Detaches the FreeStores reload handler and the SpecialProcedures subscription
        /// made in the constructor.
        /// </summary>
        public void Unsubscribe()
        {
            //Отписка от событий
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
        /// Перезагружает список СВХ
        /// </summary>
        private void ReloadFreeStores()
        {
            var freeStores = Context.SessionManager.Catalogs.FreeStores.GetFreeStores();
            // Each combo gets its own list from ToList rather than sharing one collection
            // instance.
            eFreeStore.ItemsSource = freeStores.ToList(); ;
            eDestFreeStore.ItemsSource = freeStores.ToList();
        }
        
        private void VExpenseInvoiceDocument_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only an ExpenseInvoice updates the controls. A null or other DataContext leaves them
            // as they were.
            if (e.NewValue is ExpenseInvoice expenseInvoice)
            {
                SetSection(expenseInvoice.Section);
                SetIsRecycled(expenseInvoice.IsRecycled);
                SetMoveStore(expenseInvoice);
            }
        }

        private void SetMoveStore(ExpenseInvoice expenseInvoice)
        {
            // Setting IsChecked raises Checked or Unchecked. The handlers are detached first so
            // syncing from the document does not write back into it.
            chkMoveStore.Checked -= ChkMoveStore_Checked;
            chkMoveStore.Unchecked -= ChkMoveStore_Unchecked;
            // The box is checked only when a destination store is set. Unchecking it later clears
            // DestFreeStore, and checking it leaves the document unchanged.
            chkMoveStore.IsChecked = expenseInvoice.DestFreeStore != null;
            chkMoveStore.Checked += ChkMoveStore_Checked;
            chkMoveStore.Unchecked += ChkMoveStore_Unchecked;
        }

        private void ChkMoveStore_Unchecked(object sender, RoutedEventArgs e)
        {
            //Обнуляем свх назначения
            document.DestFreeStore = null;
        }

        private void ChkMoveStore_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void SetIsRecycled(bool? isRecycled)
        {
            chkIsRecycled.Checked -= ChkIsRecycled_Checked;
            chkIsRecycled.Unchecked -= ChkIsRecycled_Unchecked;
            // A null IsRecycled shows as unchecked. For example, null == true is false.
            chkIsRecycled.IsChecked = isRecycled == true;
            chkIsRecycled.Checked += ChkIsRecycled_Checked;
            chkIsRecycled.Unchecked += ChkIsRecycled_Unchecked;
        }

        private void ChkIsRecycled_Unchecked(object sender, RoutedEventArgs e)
        {
            document.IsRecycled = false;
        }

        private void ChkIsRecycled_Checked(object sender, RoutedEventArgs e)
        {
            document.IsRecycled = true;
        }

        private void SetSection(int? section)
        {
            rbSection1.Checked -= RbSection1_Checked;
            rbSection2.Checked -= RbSection2_Checked;
            // Both radio buttons are cleared first, so a section other than 1 or 2 (for example 3
            // or null) leaves neither checked. No Unchecked handler is attached, so clearing does
            // not touch the document.
            rbSection1.IsChecked = null;
            rbSection2.IsChecked = null;
            if (section != null)
            {
                switch (section.Value)
                {
                    case 1: rbSection1.IsChecked = true; break;
                    case 2: rbSection2.IsChecked = true; break;
                }
            }
            rbSection1.Checked += RbSection1_Checked;
            rbSection2.Checked += RbSection2_Checked;
        }

        private void RbSection2_Checked(object sender, RoutedEventArgs e)
        {
            document.Section = 2;
        }

        private void RbSection1_Checked(object sender, RoutedEventArgs e)
        {
            document.Section = 1;
        }
        
        public ExpenseInvoice Document
        {
            get => document;
            set
            {
                // The field is assigned first because the DataContextChanged handler and later
                // clicks read it.
                document = value;
                formatDTCatalogsManager.BindingDocument(document);
                // When the lock check reports the document as locked, every editor is made
                // read-only. Both message outputs are discarded.
                IsReadOnly = Context.CheckIsLockingDocumet(document.DocHeader, out string _, out string _);
                DataContext = document;

                // The products editor receives the header and view mode before its Products, so
                // the items are shown against the right header and layout.
                vProductsEditor.DocHeader = document.DocHeader;
                vProductsEditor.SetProductsEditorView(ProductsEditorView.ExpenseInvoice, false);
                vProductsEditor.Products = document.Items;
            }
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        public void DisableEditors()
        {
            // Suspends grid refreshes until EnableEditors calls EndDataUpdate, so the two calls
            // must be paired.
            vProductsEditor.grid.BeginDataUpdate();
        }

        public void EnableEditors()
        {
            vProductsEditor.grid.EndDataUpdate();
        }

        /// <summary>
        /// Только для чтения
        /// </summary>
        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                // True makes text editors read-only and disables buttons, links and check boxes.
                // False reverses every one of them.
                isReadOnly = value;
                eRegime.IsReadOnly = value;
                vProductsEditor.IsReadOnly = value;
                rbSection1.IsEnabled = !value;
                rbSection2.IsEnabled = !value;
                chkIsRecycled.IsEnabled = !value;
                eEndTnved.IsReadOnly = value;
                imgEditRegNum.IsEnabled = !value;
                linkEditNameFinishedProduct.IsEnabled = !value;
                linkTnved.IsEnabled = !value;
                chkMoveStore.IsEnabled = !value;
                eFreeStore.IsReadOnly = value;
                eDestFreeStore.IsReadOnly = value;
            }
        }

        #region AddProduct

        /// <summary>
        /// Добавление товара в документ
        /// </summary>
        public void AddProduct()
        {
            // The filter is cleared and IsFilterEnabled is toggled so that an active filter cannot
            // hide the new, still empty row.
            vProductsEditor.grid.FilterString = "";
            vProductsEditor.grid.IsFilterEnabled = false;
            vProductsEditor.grid.IsFilterEnabled = true;

            // Adds a new product to the document's items and returns it. The grid then focuses it
            // and selects only that row.
            Product product = document.Items.Add();
            ((TableView)vProductsEditor.grid.View).ClearSelection();
            vProductsEditor.FocusedRow = product;
            ((TableView)vProductsEditor.grid.View).SelectRow(vProductsEditor.grid.View.FocusedRowHandle);
        }
        #endregion

        #region DeleteProduct

        /// <summary>
        /// Удаление товара с указанным номером
        /// </summary>
        public void DeleteProduct()
        {
            Window window = WindowHelper.GetWindow(this);

            // Returns the selected rows as Product objects, the type the foreach loop below casts
            // each entry to.
            var rowsIds = GridHelper.GetSelectedRows(vProductsEditor.grid);
            if (rowsIds.Count == 0)
            {
                DXMessageBox.Show(window, "Выберите товар!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (DXMessageBox.Show(window, "Удалить выбранные товары?", "Внимание!", MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // BeginUpdate and EndUpdate batch the removals. The finally block ends the update
                // even if a Remove throws.
                Document.Items.BeginUpdate();
                try
                {
                    foreach (Product product in rowsIds)
                        document.Items.Remove(product);
                }
                finally
                {
                    Document.Items.EndUpdate();
                }

                // Closes any open cell editor after the rows are gone, so an edit is not left on a
                // removed product.
                vProductsEditor.grid.View.CloseEditor();
                ((TableView)vProductsEditor.grid.View).ClearSelection();
            }
        }
        
        #endregion

        #region События для горячих клавиш

        /// <summary>
        /// Переход к следующему сообщению об ошибке
        /// </summary>
        public void MoveNextWarning()
        {
            vProductsEditor.MoveToNextWarning();
        }

        /// <summary>
        /// Переход к предыдущему сообщению об ошибке
        /// </summary>
        public void MovePrevWarning()
        {
            vProductsEditor.MoveToPrevWarning();
        }

        #endregion

        #region Events
        
        /// <summary>
        /// Клик по ссылке "Редактировать рег. номер РУ"
        /// </summary>
        private void imgEditRegNum_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shared by the image and the name link. The dialog starts with the current
            // registration numbers, finished product name and regime.
            var expenseInvoiceInfoWindow = new ExpenseInvoiceInfoWindow(
                    document.RegNum1, document.RegNum2, document.RegNum3, document.NameFinishedProduct,
                    document.Regime, true);
            expenseInvoiceInfoWindow.Owner = WindowHelper.GetWindow(this);
            // When opened from the name link, the dialog focuses the finished product name field.
            // Otherwise it keeps its default focus.
            if (sender == linkEditNameFinishedProduct) expenseInvoiceInfoWindow.FocusedElement = expenseInvoiceInfoWindow.eNameFinishedProduct;

            bool? result = expenseInvoiceInfoWindow.ShowDialog();

            // All five values are copied back and saved only when the dialog was confirmed and
            // reports a change. IsRewrite is passed to the save.
            if (result == true && expenseInvoiceInfoWindow.IsChanged)
            {
                document.RegNum1 = expenseInvoiceInfoWindow.RegNumber1;
                document.RegNum2 = expenseInvoiceInfoWindow.RegNumber2;
                document.RegNum3 = expenseInvoiceInfoWindow.RegNumber3;
                document.NameFinishedProduct = expenseInvoiceInfoWindow.NameFinishedProduct;
                document.Regime = expenseInvoiceInfoWindow.Regime;
                Context.SaveExpenseInvoice(document, expenseInvoiceInfoWindow.IsRewrite);
            }
        }

        /// <summary>
        /// Клик по ссылке  "ТН ВЭД"
        /// </summary>
        private void linkTnved_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers building the TNVED window from the catalog trees. It is reset
            // before the modal ShowDialog, which blocks until the dialog closes.
            Cursor = Cursors.Wait;

            var tnvedWindow = new TnvedWindow(formatDTCatalogsManager.TnvedTree, formatDTCatalogsManager.Tnved10, formatDTCatalogsManager.Tnved10All);
            tnvedWindow.Owner = WindowHelper.GetWindow(this);

            tnvedWindow.SelectedTnvedCode = document.TnvedCode;

            Cursor = Cursors.Arrow;

            var result = tnvedWindow.ShowDialog();
            if (result == true)
            {
                // The selection is read before UnbindTnved, which runs on both branches so the
                // window is unbound whether or not a code was chosen.
                document.TnvedTree = tnvedWindow.SelectedTnved;
                tnvedWindow.UnbindTnved();
            }
            else
            {
                tnvedWindow.UnbindTnved();
            }
        }

        private void VExpenseInvoiceDocument_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself, so the splash screen is shown only on the first Loaded
            // event.
            Loaded -= VExpenseInvoiceDocument_Loaded;
            DXSplashScreen.Show<LoadingSplashScreen>();
        }

        /// <summary>
        /// Уточнить Наименование готовой продукции и Регистрационный номер РУ
        /// </summary>
        private void linkEditNameFinishedProduct_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the registration number handler and passes this link as sender, so the dialog
            // opens focused on the product name. The null event argument is not read there.
            imgEditRegNum_MouseLeftButtonDown(sender, null);
        }

        #endregion
    }
}
