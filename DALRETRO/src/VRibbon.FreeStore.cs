/*
 * Ribbon and main-menu click handlers for free-store receipt and expense documents, plus a
 * customs-store receipt allocation, a find-by-identifier window and a spreadsheet report. Most
 * handlers first require the selected tab to be the matching document tab type and throw
 * otherwise, then ask for confirmation, show the wait cursor and call FSRegistryContext or Context
 * to do the work. Handlers that change grid rows wrap the work in BeginDataUpdate/EndDataUpdate
 * inside try/finally, so the grid and cursor are restored even when the service call throws.
 * Main-menu handlers close mainMenu and then reuse the ribbon handlers or the same save methods.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices.FSRegistry;
using DALRETRO.AppServices.Reports.STZ;
using DALRETRO.Components.FreeStoreComponents;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using DALRETRO.AppServices;

namespace DALRETRO
{
    partial class VRibbon
    {
        // ####################(ПРИХОД) Кнопки ленты меню #########################

        private void bDeleteFSReceiptProduct_ItemClick(object sender, ItemClickEventArgs e)
        {
            // SaveFocusedElement runs before the tab check, as in the other handlers that edit
            // product rows.
            SaveFocusedElement();
            // The pattern test rejects both other tab types and an empty selection, because null
            // never matches an is pattern. It also binds tabItem for the else branch.
            if (!(tabs.SelectedItem is VFSReceiptTabItem tabItem))
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            else
                tabItem.VFSReceipt.DeleteProduct();
        }

        // Провести док
        private void bPoolStackFSReceipt_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VFSReceiptTabItem tabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }

            var doc = tabItem.FSReceipt;

            // OpenFLK gets the document and the error navigator's warning count. A false result
            // stops posting before the confirmation prompt appears.
            if (!OpenFLK(doc, tabItem.ErrorsNavigator.WarningsCount))
                return;


            // Posting goes ahead only on Yes. Any other result returns without touching the
            // document.
            if (DXMessageBox.Show(this, "Вы действительно хотите провести документ?", "Внимание.",
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            // The wait cursor starts only after both dialogs. The finally block ends it even if
            // PoolStackFSReceipt throws.
            BeginWaitCursor();

            try
            {
                FSRegistryContext.PoolStackFSReceipt(doc);
            }
            finally
            {
                EndWaitCursor();
            }
        }

        // Снять с проведения
        private void bUnPoolStackFSReceipt_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Cancelling a posting has no OpenFLK check and no SaveFocusedElement call. Only the
            // confirmation prompt gates it.
            if (!(tabs.SelectedItem is VFSReceiptTabItem tabItem))
                throw new Exception("Активная вкладка не является документом \"Приход\".");

            var doc = tabItem.FSReceipt;

            if (DXMessageBox.Show(this, "Вы действительно хотите отменить проводку документа?", "Внимание.",
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            BeginWaitCursor();
            try
            {
                FSRegistryContext.UnPoolStackFSReceipt(doc);
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// This main-menu variant closes the menu, commits the focused editor and then runs the
        /// same SaveFSReceipt as the ribbon button.
        /// </summary>
        private void biSaveFSReceipt_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            SaveFocusedElement();
            SaveFSReceipt();
        }

        private void biDeleteFSReceipt_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            // Delegates to the ribbon delete handler, passing null for both sender and arguments.
            bDeleteFSReceipt_ItemClick(null, null);
        }

        /// <summary>
        /// Запрос идентификаторов
        /// </summary>
        private void bFillIdentifiersFSReceipt_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VFSReceiptTabItem tabItem))
                throw new Exception("Активная вкладка не является документом \"Приход\".");

            var doc = tabItem.FSReceipt;

            if (DXMessageBox.Show(this, "Вы действительно хотите выполнить автоматическое заполнение идентификаторов?", "Внимание!",
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            BeginWaitCursor();
            try
            {
                // FillIdentifiersFSReceipt reports failure through its bool result and an out
                // message. On failure the message is shown as a warning and the method returns;
                // the finally block still runs.
                if (!Context.FillIdentifiersFSReceipt(doc, out var message))
                {
                    EndWaitCursor();
                    DXMessageBox.Show(this, message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                EndWaitCursor();

                // The success box is shown only after the wait cursor has been ended.
                DXMessageBox.Show(this, "Идентификаторы успешно заполнены. ", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            finally
            {
                EndWaitCursor();
            }
        }

        #region (РАСХОД) Кнопки ленты меню

        /// <summary>
        /// Создает пустой док
        /// </summary>
        void vCreate_ButtonFSExpenseNewClick(object sender, EventArgs e) => CreateFSExpense();

        // Создает пустой док
        void vCreate_ButtonFSExpenseFromPTClick(object sender, EventArgs e) => CreateFSExpense(true);

        /// <summary>
        /// Creates an expense through Context with the label passed in, sets IsPT when requested,
        /// seeds one blank row in Items and one in FormatDt.Items, and then opens the document in a
        /// new tab that becomes selected.
        /// </summary>
        void CreateFSExpense(bool isPT = false)
        {
            BeginWaitCursor();

            try
            {
                var fsExpense = Context.CreateFSExpense("Новый");

                if (isPT)
                {
                    fsExpense.IsPT = true;
                }

                // The blank rows are added before the tab is created, so the document already
                // holds them when it is bound to the tab.
                fsExpense.Items.Add();
                fsExpense.FormatDt.Items.Add();

                var tabItem = AddFSExpenseTabItem();
                // The document is assigned only after AddFSExpenseTabItem has added the tab to
                // tabs and selected it.
                tabItem.FSExpense = fsExpense;

                this.mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Builds the expense tab from tabs and this ribbon, appends it, selects it and resets the
        /// quick-access toolbar show mode to Default.
        /// </summary>
        private VFSExpenseTabItem AddFSExpenseTabItem()
        {
            var tabItem = new VFSExpenseTabItem(tabs, this);
            tabs.Items.Add(tabItem);
            tabs.SelectedItem = tabItem; // выбираем созданную вкладку
            ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Default; // ВКЛЮЧАЕМ ToolBar для всех
            return tabItem;
        }

        private void bDeleteFSExpense_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            // An as cast with a null check gives the same rejection as the is patterns used
            // elsewhere.
            var tabItem = tabs.SelectedItem as VFSExpenseTabItem;
            if (tabItem == null)
                throw new Exception("Активная вкладка не является документом \"Расход\".");

            // Unlike the posting prompts, which pass this, this prompt uses this.GetWindow() as
            // its owner.
            if (DXMessageBox.Show(this.GetWindow(), "Вы действительно хотите удалить документ?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            // The document is marked for deletion first. CloseFSExpenseTabItem then re-reads the
            // selected tab, which at this point is still the same expense tab.
            Context.MarkDocumentDelete(tabItem.FSExpense);

            CloseFSExpenseTabItem();
        }

        /// <summary>
        /// Public entry point that closes the selected expense tab. It throws if the selection is
        /// any other kind of tab.
        /// </summary>
        public void CloseFSExpenseTabItem()
        {
            if (!(tabs.SelectedItem is VFSExpenseTabItem tabItem))
                throw new Exception("Аткивная вкладка не является документом \"Расход\".");
            tabItem.CloseTab();  // Вызываем Close объекта VFSExpenseTabItem -- а он уже закроет себя
        }

        private void bSaveFSExpense_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            SaveFSExpense();
        }

        /// <summary>
        /// Saves the document in the selected expense tab. Editors are disabled before the try
        /// block, and the finally block re-enables them and ends the wait cursor, so a failed save
        /// leaves the form editable.
        /// </summary>
        public void SaveFSExpense()
        {
            if (!(tabs.SelectedItem is VFSExpenseTabItem tabItem))
                throw new Exception("Активная вкладка не является документом \"Расход\".");

            BeginWaitCursor();

            tabItem.VFSExpense.DisableEditors();

            try
            {
                Context.SaveFSExpense(tabItem.FSExpense, false, false);
            }
            finally
            {
                tabItem.VFSExpense.EnableEditors();
                EndWaitCursor();
            }
        }

        private void bSaveFSExpenseFile_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            // Delegates to the shared file-save handler with null sender and arguments.
            biSaveFile_Click(null, null);
        }

        private void bAddFSExpenseProduct_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (!(tabs.SelectedItem is VFSExpenseTabItem tabItem))
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            else
                tabItem.VFSExpense.AddProduct();
        }

        private void bDeleteFSExpenseProduct_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (!(tabs.SelectedItem is VFSExpenseTabItem tabItem))
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            else
                tabItem.VFSExpense.DeleteProduct();
        }

        /// <summary>
        /// Posting an expense recalculates it first. The grid and the error navigator are refreshed
        /// before OpenFLK reads the warning count below.
        /// </summary>
        private void bPoolStackFSExpense_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            if (!(tabs.SelectedItem is VFSExpenseTabItem tabItem))
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            else
                RecalcFSExpense(tabItem);

            var doc = tabItem.FSExpense;

            if (!OpenFLK(doc, tabItem.ErrorsNavigator.WarningsCount))
                return;

            if (DXMessageBox.Show(this, "Вы действительно хотите провести документ?", "Внимание.",
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            BeginWaitCursor();

            try
            {
                // ToList passes a new list holding all current items rather than the live
                // collection. The third argument is false.
                FSRegistryContext.PoolStackFSExpense(doc, doc.Items.ToList(), false);
            }
            finally
            {
                EndWaitCursor();
            }
        }

        private void bUnPoolStackFSExpense_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VFSExpenseTabItem tabItem))
                throw new Exception("Активная вкладка не является документом \"Расход\".");

            var doc = tabItem.FSExpense;

            if (DXMessageBox.Show(this, "Вы действительно хотите отменить проводку документа?", "Внимание.",
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            BeginWaitCursor();
            try
            {
                // As with receipts, cancelling an expense posting is gated only by the
                // confirmation prompt.
                FSRegistryContext.UnPoolStackFSExpense(doc);
            }
            finally
            {
                EndWaitCursor();
            }
        }

        private void biSaveFSExpense_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            SaveFocusedElement();
            SaveFSExpense();
        }

        private void biDeleteFSExpense_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            bDeleteFSExpense_ItemClick(null, null);
        }

        /// <summary>Проверяет все значения
        /// </summary>
        private void bRecalc_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Shares RecalcFSExpense with the posting handler, so a manual recalculation and the
            // one done before posting behave the same.
            if (!(tabs.SelectedItem is VFSExpenseTabItem tabItem))
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            else
                RecalcFSExpense(tabItem);
        }

        /// <summary>
        /// Suspends grid data updates and error-navigator updates while
        /// FSRegistryContext.RecalcFSExpense runs. The finally block resumes both and ends the wait
        /// cursor, even if the recalculation throws.
        /// </summary>
        void RecalcFSExpense(VFSExpenseTabItem tabItem)
        {
            var doc = tabItem.FSExpense;

            BeginWaitCursor();

            try
            {
                tabItem.VFSExpense.vProductsEditor.grid.BeginDataUpdate();
                tabItem.ErrorsNavigator.BeginUpdate();
                FSRegistryContext.RecalcFSExpense(doc);
            }
            finally
            {
                // EndDataUpdate comes before RefreshData so the refresh acts on the resumed grid.
                // The navigator is resumed after the grid.
                tabItem.VFSExpense.vProductsEditor.grid.EndDataUpdate();
                tabItem.VFSExpense.vProductsEditor.grid.RefreshData();
                tabItem.ErrorsNavigator.EndUpdate();
                EndWaitCursor();
            }
        }

        #endregion

        #region (ПРИХОД ЭК-77, ИМ-77) Кнопки ленты меню

        // ДТ из XD3
        void vCreate_ButtonReceipt77NewClick(object sender, System.EventArgs e)
        {
            // Several files can be selected. The first filter entry covers both .xd3 and .cc,
            // while .xml files are offered only under their own filter entry.
            var fileDialog = new OpenFileDialog
            {
                Multiselect = true,
                Filter = "Все файлы ДТ (*.xd3;*.cc)|*.xd3;*.cc|Файл ДТ (*.xd3)|*.xd3|Отчет для Свободного склада(*.cc)|*.cc|XML формата КЕДЕН (*.xml)|*.xml"
            };

            // ShowDialog returns a nullable bool, so comparing it with true treats both cancel and
            // null as a return.
            if (fileDialog.ShowDialog(WindowHelper.GetWindow(this)) != true) return;

            // A single file goes through the interactive single-document path below. Any larger
            // selection goes to the bulk import branch.
            if (fileDialog.FileNames.Length == 1)
            {
                FSReceipt fsReceipt;
                string xd3FilePath = fileDialog.FileName;
                BeginWaitCursor();
                try
                {
                    // Only an exact lowercase .xml extension takes the XML branch. Every other
                    // file, including .xd3 and .cc, is loaded by LoadFSReceiptFromXD3.
                    if (Path.GetExtension(xd3FilePath) == ".xml")
                    {
                        // Warns that the XML file may lack source data that an XD3 file would
                        // hold. Declining returns from inside the try block, so the finally block
                        // still ends the wait cursor.
                        if(MessageBox.Show(WindowHelper.GetWindow(this), "Вы собираетесь загрузить XML формата КЕДЕН, вместо XD3.\nВ данном файле могут содержаться не все исходные данные в отличие от формата XD3. Продолжить загрузку?",
                            "Внимание",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Warning) != MessageBoxResult.Yes)
                        {
                            return;
                        }
                        fsReceipt = Context.LoadFSReceiptFromXMLKeden(xd3FilePath);
                    }
                    else
                    {
                        fsReceipt = Context.LoadFSReceiptFromXD3(xd3FilePath);
                    }
                }
                finally
                {
                    EndWaitCursor();
                }

                // Ввод кода документа и даты документа
                var inputRegistryNumberWindow = new InputRegistryNumberWindow(Domain.Enum.DocType.FSReceipt, 
                    fsReceipt.RegNum1, 
                    fsReceipt.DocHeader.EventDate, 
                    fsReceipt.RegNum3,
                    false);
                // The registry-number window is prefilled with the loaded receipt's RegNum1,
                // header EventDate and RegNum3. Cancelling it on the next line drops the loaded
                // receipt before anything is saved.
                inputRegistryNumberWindow.Owner = WindowHelper.GetWindow(this);
                if (inputRegistryNumberWindow.ShowDialog() != true) { return; }

                // The window's RegNumber2 value goes into DocHeader.EventDate, not into a RegNum
                // field.
                fsReceipt.RegNum1 = inputRegistryNumberWindow.RegNumber1;
                fsReceipt.DocHeader.EventDate = inputRegistryNumberWindow.RegNumber2;
                fsReceipt.RegNum3 = inputRegistryNumberWindow.RegNumber3;

                BeginWaitCursor();
                // The receipt is saved before the tab search, so it is persisted whether it ends
                // up replacing an open tab's document or opening a new tab.
                try { Context.SaveFSReceipt(fsReceipt, false); /* Любой док сохраняем для InKeyID*/ }
                finally { EndWaitCursor(); }

                // Looks for an open receipt tab whose RegNum1 and RegNum3 both match, ignoring
                // case; for example, an open "ab" matches a loaded "AB". The first match is
                // selected and given the new document instead of opening a second tab.
                foreach (DXTabItem tabItem in this.tabs.Items)
                {
                    if (tabItem is VFSReceiptTabItem fsReceiptTabItem)
                    {
                        var doc = fsReceiptTabItem.FSReceipt;
                        if (string.Equals(doc.RegNum1, fsReceipt.RegNum1, StringComparison.OrdinalIgnoreCase)
                            && string.Equals(doc.RegNum3, fsReceipt.RegNum3, StringComparison.OrdinalIgnoreCase))
                        {
                            this.tabs.SelectedItem = tabItem;
                            // BeginInvoke queues the assignment at ApplicationIdle priority. It
                            // therefore runs after this handler returns and after higher-priority
                            // dispatcher work, such as the selection change just made.
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() =>
                            {
                                fsReceiptTabItem.FSReceipt = fsReceipt;
                            }));
                            this.mainMenu.IsOpen = false;
                            return;
                        }
                    }
                }

                // When no tab matches, a new receipt tab is added and its document is assigned the
                // same deferred way.
                VFSReceiptTabItem tab = AddFSReceiptTabItem();
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() =>
                {
                    tab.FSReceipt = fsReceipt;
                }));
                this.mainMenu.IsOpen = false;
            }
            else
            {
                // Bulk import is refused while any tab is open, whatever its document type.
                if (this.tabs.Items.Count > 0)
                {
                    DXMessageBox.Show(this.GetWindow(), "Для выполнения массовой загрузки необходимо закрыть все документы.", 
                        "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // The prompt shows the number of selected files; choosing five files, for example,
                // produces "(5 шт.)".
                if (DXMessageBox.Show(this.GetWindow(), $"Выполнить массовую загрузку выбранных деклараций ({fileDialog.FileNames.Length} шт.)?", 
                    "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The import window is shown modelessly with this window as its owner, and
                    // DoImportFSReceipts is called straight after Show.
                    var window = new ImportPurchaseInvoicesWindow(fileDialog.FileNames, true) { Owner = WindowHelper.GetWindow(this) };
                    window.Show();
                    window.DoImportFSReceipts();
                }
            }
        }

        #endregion

        #region (ПРИХОД ЭК-77, ИМ-77; ПК1, ПК2) Кнопки ленты меню СПЕЦИФИЧЕСКИЕ ДЛЯ ЭК-77

        // FSAllocate
        private void bFSAllocate_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (!(tabs.SelectedItem is VFSReceiptTabItem tabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Приход Свободного Склада\".");
            }

            // The grid is captured before the prompt so the same control is suspended and resumed
            // around the allocation.
            var gridControl = tabItem.VFSReceipt.vProductsEditor.grid;
            if (DXMessageBox.Show(this, "Вы действительно хотите распределить вес нетто, вес брутто и таможенную стоимость пропорционально количеству товара?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // A non-empty errorMessages aborts the allocation. A fixed heading line is put in
                // front of the messages before they are shown.
                FSRegistryContext.ValidateFSReceiptQtyTransp(tabItem.FSReceipt, out var errorMessages, out var errorMessagesKg);

                if(!string.IsNullOrEmpty(errorMessages))
                {
                    errorMessages = "Распределить вес нетто, вес брутто и таможенную стоимость пропорционально количеству невозможно.\r\n" + errorMessages;
                    DXMessageBox.Show(this, errorMessages, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                BeginWaitCursor();
                gridControl.BeginDataUpdate();
                try
                {
                    // Three passes run over the same item collection, each using QtyTransp as its
                    // basis: netto and brutto with 6 as the last argument, then invoice cost with
                    // 2.
                    var allocator = new PurchaseInvoiceDistributor(tabItem.FSReceipt.Items);
                    allocator.Allocate(Domain.Enum.ParameterType.Netto, Domain.Enum.ParameterType.QtyTransp, 6);
                    allocator.Allocate(Domain.Enum.ParameterType.Brutto, Domain.Enum.ParameterType.QtyTransp, 6);
                    allocator.Allocate(Domain.Enum.ParameterType.InvoiceCost, Domain.Enum.ParameterType.QtyTransp, 2);
                }
                finally
                {
                    gridControl.EndDataUpdate();
                    EndWaitCursor();
                }
            }
        }

        // CSAllocate
        private void bCSAllocate_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (!(tabs.SelectedItem is VCSReceiptTabItem tabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Приход Таможенного Склада\".");
            }

            var gridControl = tabItem.VCSReceipt.vProductsEditor.grid;
            if (DXMessageBox.Show(this, "Вы действительно хотите распределить вес нетто, вес брутто и таможенную стоимость пропорционально количеству товара?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Validation here goes through CSRegistryContext on the customs-store receipt,
                // using the same abort rule as the free-store version.
                AppServices.CSRegistry.CSRegistryContext.ValidateCSReceiptQtyTransp(tabItem.CSReceipt, out var errorMessages, out var errorMessagesKg);

                if (!string.IsNullOrEmpty(errorMessages))
                {
                    errorMessages = "Распределить вес нетто, вес брутто и таможенную стоимость пропорционально количеству невозможно.\r\n" + errorMessages;
                    DXMessageBox.Show(this, errorMessages, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                BeginWaitCursor();
                gridControl.BeginDataUpdate();
                try
                {
                    // This mirrors the free store allocation, but the cost pass distributes
                    // CustomsCost rather than InvoiceCost.
                    var allocator = new PurchaseInvoiceDistributor(tabItem.CSReceipt.Items);
                    allocator.Allocate(Domain.Enum.ParameterType.Netto, Domain.Enum.ParameterType.QtyTransp, 6);
                    allocator.Allocate(Domain.Enum.ParameterType.Brutto, Domain.Enum.ParameterType.QtyTransp, 6);
                    allocator.Allocate(Domain.Enum.ParameterType.CustomsCost, Domain.Enum.ParameterType.QtyTransp, 2);
                }
                finally
                {
                    gridControl.EndDataUpdate();
                    EndWaitCursor();
                }
            }
        }

        // Expand
        private void bFSExpand_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (!(tabs.SelectedItem is VFSReceiptTabItem tabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Приход по ИМ-77, ЭК-77\".");
            }

            var gridControl = tabItem.VFSReceipt.vProductsEditor.grid;
            // The direct cast throws InvalidCastException if the grid's view is not a
            // TreeListView.
            var treeListView = (DevExpress.Xpf.Grid.TreeListView)gridControl.View;

            // This handler sets the window cursor itself instead of calling BeginWaitCursor, and
            // the finally block puts the arrow cursor back.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            DALRETRO.Helpers.ThreadUtils.ProcessMessage();

            try
            {
                // The expand state is kept per tab in IsExpanded. The one shared bFSExpand button
                // swaps its glyph and caption to show the opposite action.
                if (tabItem.IsExpanded)
                {
                    treeListView.CollapseAllNodes();
                    bFSExpand.LargeGlyph = this.imgExpand;
                    bFSExpand.Content = "Развернуть дерево";
                    tabItem.IsExpanded = false;
                }
                else
                {
                    treeListView.ExpandAllNodes();
                    bFSExpand.LargeGlyph = this.imgCollapsed;
                    bFSExpand.Content = "Свернуть дерево";
                    tabItem.IsExpanded = true;
                }
            }
            finally
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Brings the shared bFSExpand button in line with the given tab's IsExpanded flag, using
        /// the same glyph and caption pairs as the toggle handler.
        /// </summary>
        public void RefreshButtonExpandFSReceipt(VFSReceiptTabItem tabItem)
        {
            if (!tabItem.IsExpanded)
            {
                bFSExpand.LargeGlyph = this.imgExpand;
                bFSExpand.Content = "Развернуть дерево";
            }
            else
            {
                bFSExpand.LargeGlyph = this.imgCollapsed;
                bFSExpand.Content = "Свернуть дерево";
            }
        }

        /// <summary>Проверяет все значения
        /// </summary>
        private void bFSReceiptRecalc_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VFSReceiptTabItem tabItem))
                throw new Exception("Активная вкладка не является документом \"Приход/Расход\".");

            // Only an explicit No cancels the recalculation.
            if (DXMessageBox.Show(this, "Вы действительно хотите распределить вес нетто, вес брутто и таможенную стоимость для списания пропорционально количеству товара?", "Внимание!",
               MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            var doc = tabItem.FSReceipt;

            BeginWaitCursor();

            try
            {
                tabItem.VFSReceipt.vProductsEditor.grid.BeginDataUpdate();
                // The grid's data updates are suspended while RecalcFFSReceipt changes the rows.
                // The finally block resumes them and forces a refresh.
                FSRegistryContext.RecalcFFSReceipt(doc);
            }
            finally
            {
                tabItem.VFSReceipt.vProductsEditor.grid.EndDataUpdate();
                tabItem.VFSReceipt.vProductsEditor.grid.RefreshData();
                EndWaitCursor();
            }
        }
        #endregion

        #region ПК1, ПК2.

        /// <summary>
        /// Открытие формы Приход по идентификатору
        /// </summary>
        void vCreate_ButtonFSFindByIdentifierClick(object sender, EventArgs e)
        {
            // At most one find-by-identifier window is kept in the fsFindByIdentifierWindow field.
            // The Closed handler clears the field, so the next click creates a fresh window.
            if (fsFindByIdentifierWindow == null)
            {
                fsFindByIdentifierWindow = new FSFindByIdentifierWindow();
                fsFindByIdentifierWindow.Owner = WindowHelper.GetWindow(this);
                // The new window stays topmost only until ContentRendered fires, which lifts it
                // above other windows on first display.
                fsFindByIdentifierWindow.Topmost = true;
                fsFindByIdentifierWindow.ContentRendered += (a, b) =>
                {
                    fsFindByIdentifierWindow.Topmost = false;
                };

                fsFindByIdentifierWindow.Closed += (a, b) =>
                {
                    fsFindByIdentifierWindow = null;
                };
                fsFindByIdentifierWindow.Owner = this.GetWindow();
                fsFindByIdentifierWindow.Show();
            }

            // For an existing window, a minimized state is restored, then the window is activated.
            // Topmost is switched on and straight off to bring it to the front without keeping it
            // on top.
            if (fsFindByIdentifierWindow.WindowState == System.Windows.WindowState.Minimized)
            {
                fsFindByIdentifierWindow.WindowState = System.Windows.WindowState.Normal;
            }
            fsFindByIdentifierWindow.Activate();
            fsFindByIdentifierWindow.Topmost = true;
            fsFindByIdentifierWindow.Topmost = false;
            fsFindByIdentifierWindow.Focus();
        }

        #endregion

        // Формирование отчета для КТЖ
        private void BReportKTG_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The report requires a VExpenseInvoiceTabItem, not the VFSExpenseTabItem used by the
            // expense handlers above.
            if (!(this.tabs.SelectedItem is VExpenseInvoiceTabItem vTabItem))
                throw new Exception("Активная вкладка не является документом \"Расход\".");

            var doc = vTabItem.ExpenseInvoice;

            // The suggested file name ends with the current local time in yyyyMMdd_HHmmss form, so
            // repeated exports get different default names.
            var sfd = new SaveFileDialog
            {
                FileName = $"Отчет_для_КТЖ_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}",
                Filter = "*.xlsx|*.xlsx"
            };

            if (sfd.ShowDialog() != true) return;

            var fileFullPath = sfd.FileName;

            this.BeginWaitCursor();
            try
            {
                // ReportKTG.Build and Process.Start for the saved file are queued at
                // ApplicationIdle priority. Both therefore run after this handler returns, after
                // mainMenu has been closed and the wait cursor ended.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() =>
                {
                    ReportKTG.Build(doc, fileFullPath);
                    System.Diagnostics.Process.Start(fileFullPath);
                }));
                this.mainMenu.IsOpen = false;

            }
            finally
            {
                this.EndWaitCursor();
            }
        }
    }
}
