/*
 * Ribbon and main-menu handlers for receipt (CSReceipt) and expense (FormatDt marked
 * DocType.CSExpense) documents, plus report export, link copying, GoodsTS revision restore and the
 * column expression editor. Most handlers follow one path: cast the selected tab to the expected
 * tab-item type and throw if it doesn't match, ask for confirmation where the action changes
 * stored data, then pass the document to Context or CSRegistryContext. Long calls run between
 * BeginWaitCursor and EndWaitCursor, with EndWaitCursor in a finally block so an exception still
 * restores the cursor. SaveFocusedElement is called first in edit handlers so a pending editor
 * value reaches the document before it is used.
 */
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.AppServices.CSRegistry;
using DALRETRO.AppServices.Reports.CS;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Expressions;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.ExpressionEditors;
using DALRETRO.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace DALRETRO
{
	/// <summary>
	/// Interaction logic for VRibbon.xaml
	/// </summary>
    public partial class VRibbon : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Loads receipts from .xd3 files: exactly one file opens in a new tab, while several files
        /// go to a bulk import window. A cancelled dialog or an empty selection does nothing.
        /// </summary>
        private void vCreate_ButtonCSReceiptNewClick(object sender, System.EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = "*.xd3|*.xd3";
            if (dialog.ShowDialog(WindowHelper.GetWindow(this)) == true)
            {
                if (dialog.FileNames.Length == 1)
                {
                    string fileName = dialog.FileName;
                    this.BeginWaitCursor();
                    CSReceipt cSReceipt;

                    try
                    {
                        // A load failure propagates from here before any tab is created, so a bad
                        // file leaves the tab set unchanged; the finally block still ends the wait
                        // cursor.
                        cSReceipt = Context.LoadCSReceiptFromXD3(fileName);
                    }
                    finally
                    {
                        this.EndWaitCursor();
                    }

                    // The tab is created first and the document is assigned afterwards, so the tab
                    // item gets its CSReceipt through the property setter.
                    VCSReceiptTabItem item = this.AddCSReceiptTabItem();
                    item.CSReceipt = cSReceipt;
                    this.mainMenu.IsOpen = false;

                    // The warning text comes back empty when quantities agree; a non-empty text is
                    // shown after the document is already open, and the load is kept.
                    string TranspLoadWarning = CSRegistryContext.GetCSReceiptQtyTranspLoadWarning(cSReceipt);
                    if (!string.IsNullOrEmpty(TranspLoadWarning))
                    {
                        DXMessageBox.Show(WindowHelper.GetWindow(this),
                            "Декларация загружена, но количество товара ДТ не совпадает с суммой строк графы 31.1. Загрузка не отменена.\r\n\r\n" + TranspLoadWarning,
                            "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
                else if (dialog.FileNames.Length > 1)
                {
                    // Bulk import is refused while any tab is open, whatever its type, and the
                    // method returns without importing.
                    if (tabs.Items.Count > 0)
                    {
                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Для выполнения массовой загрузки необходимо закрыть все документы.", "Внимание!",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (DXMessageBox.Show(WindowHelper.GetWindow(this), "Выполнить массовую загрузку выбранных деклараций?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // The window is shown modelessly and the import is started on it right
                        // after Show, so the window is visible while DoImportCSReceipts works
                        // through the selected file names.
                        ImportPurchaseInvoicesWindow IPIWindow = new ImportPurchaseInvoicesWindow(dialog.FileNames, true) { Owner = WindowHelper.GetWindow(this) };
                        IPIWindow.Show();
                        IPIWindow.DoImportCSReceipts();
                    }
                }
            }
        }

        /// <summary>
        /// Creates, adds and selects a receipt tab; callers rely on the selection, because the
        /// other receipt handlers act on tabs.SelectedItem.
        /// </summary>
        private VCSReceiptTabItem AddCSReceiptTabItem()
        {
            VCSReceiptTabItem item = new VCSReceiptTabItem(this.tabs, this);
            this.tabs.Items.Add(item);
            this.tabs.SelectedItem = item;

            // Once a document tab exists the ribbon's quick access toolbar is set back to its
            // default show mode.
            this.ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Default;

            return item;
        }

        /// <summary>
        /// Deletion marks the document through Context.MarkDocumentDelete and then closes the tab;
        /// nothing happens unless the user answers Yes.
        /// </summary>
        private void bDeleteCSReceipt_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.SaveFocusedElement();

            VCSReceiptTabItem item = this.tabs.SelectedItem as VCSReceiptTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }

            if (DXMessageBox.Show(WindowHelper.GetWindow(this), "Вы действительно хотите удалить документ?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Context.MarkDocumentDelete(item.CSReceipt);
                // CloseCSReceiptTabItem reads the selected tab again, so it closes the tab that
                // was just marked for deletion.
                this.CloseCSReceiptTabItem();
            }
        }

        /// <summary>
        /// Public entry point that closes whichever receipt tab is selected; it throws if the
        /// selected tab is not a receipt.
        /// </summary>
        public void CloseCSReceiptTabItem()
        {
            VCSReceiptTabItem item = this.tabs.SelectedItem as VCSReceiptTabItem;
            if (item == null)
            {
                throw new Exception("Аткивная вкладка не является документом \"Приход\".");
            }

            item.CloseTab();
        }

        private void bSaveCSReceipt_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.SaveFocusedElement();

            this.SaveCSReceipt();
        }

        /// <summary>
        /// Saves the selected receipt through Context.SaveCSReceipt; callers in this file call
        /// SaveFocusedElement before it so unsaved editor input is included.
        /// </summary>
        public void SaveCSReceipt()
        {
            VCSReceiptTabItem item = this.tabs.SelectedItem as VCSReceiptTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }

            this.BeginWaitCursor();
            // Editors are disabled for the duration of the save, and the finally block re-enables
            // them even if the save throws, so the tab never stays read-only.
            item.VCSReceipt.DisableEditors();
            try
            {

                Context.SaveCSReceipt(item.CSReceipt);
            }
            finally
            {
                item.VCSReceipt.EnableEditors();
                this.EndWaitCursor();
            }
        }

        /// <summary>
        /// Delegates to biSaveFile_Click with null arguments, so that handler must not depend on
        /// its sender or event args.
        /// </summary>
        private void bSaveCSReceiptFile_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.SaveFocusedElement();
            this.biSaveFile_Click(null, null);
        }

        /// <summary>
        /// Adds a product row through the receipt view of the selected tab; SaveFocusedElement runs
        /// first so the current cell edit is committed.
        /// </summary>
        private void bAddCSReceiptProduct_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.SaveFocusedElement();

            VCSReceiptTabItem item = this.tabs.SelectedItem as VCSReceiptTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }

            item.VCSReceipt.AddProduct();
        }

        /// <summary>
        /// Deletes a product row through the receipt view of the selected tab, after committing the
        /// focused editor.
        /// </summary>
        private void bDeleteCSReceiptProduct_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.SaveFocusedElement();

            VCSReceiptTabItem item = this.tabs.SelectedItem as VCSReceiptTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }

            item.VCSReceipt.DeleteProduct();
        }

        /// <summary>
        /// Posts the selected receipt: format-logical checks run first and can stop the process,
        /// then the user confirms, then CSRegistryContext.PoolStackCSReceiptV2 performs the
        /// posting.
        /// </summary>
        private void bPoolStackCSReceipt_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            VCSReceiptTabItem item = this.tabs.SelectedItem as VCSReceiptTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }

            CSReceipt cSReceipt = item.CSReceipt;
            // OpenFLK receives the tab's current warning count; a false result ends the handler
            // before any confirmation is shown.
            if (!this.OpenFLK(cSReceipt, item.ErrorsNavigator.WarningsCount, true)) return;

            if (DXMessageBox.Show(this, "Вы действительно хотите провести документ?", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question)
                == MessageBoxResult.Yes)
            {
                this.BeginWaitCursor();
                try
                {
                    // The second argument is passed as false here; its effect is decided inside
                    // CSRegistryContext.
                    CSRegistryContext.PoolStackCSReceiptV2(cSReceipt, false);
                }
                finally
                {
                    this.EndWaitCursor();
                }
            }
        }

        /// <summary>
        /// Cancels the posting of the selected receipt after a Yes/No confirmation; unlike posting,
        /// no checks run beforehand.
        /// </summary>
        private void bUnPoolStackCSReceipt_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            VCSReceiptTabItem item = this.tabs.SelectedItem as VCSReceiptTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }
            CSReceipt cSReceipt = item.CSReceipt;

            if (DXMessageBox.Show(this, "Вы действительно хотите отменить проводку документа?", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question)
                == MessageBoxResult.Yes)
            {
                this.BeginWaitCursor();
                try
                {
                    CSRegistryContext.UnPoolStackCSReceipt(cSReceipt, false);
                }
                finally
                {
                    this.EndWaitCursor();
                }
            }

        }

        /// <summary>
        /// Main-menu variant of the save button: closes the menu first, then commits the focused
        /// editor and saves.
        /// </summary>
        private void biSaveCSReceipt_Click(object sender, EventArgs e)
        {
            this.mainMenu.IsOpen = false;

            this.SaveFocusedElement();

            this.SaveCSReceipt();
        }

        /// <summary>
        /// Main-menu variant of delete; it reuses the ribbon handler with null arguments, so the
        /// confirmation and tab checks still apply.
        /// </summary>
        private void biDeleteCSReceipt_Click(object sender, EventArgs e)
        {
            this.mainMenu.IsOpen = false;

            this.bDeleteCSReceipt_ItemClick(null, null);
        }

        /// <summary>
        /// Starts a new empty expense document; see CreateCSExpense.
        /// </summary>
        private void vCreate_ButtonCSExpenseNewClick(object sender, EventArgs e)
        {
            CreateCSExpense();
        }

        /// <summary>
        /// Same flow as the receipt loader, but a single file is loaded as a FormatDt and opened in
        /// a FormatDT tab, while several files go to the bulk expense import.
        /// </summary>
        private void vCreate_ButtonCSExpenseFromDTClick(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = "*.xd3|*.xd3";
            if (dialog.ShowDialog(WindowHelper.GetWindow(this)) == true)
            {
                if (dialog.FileNames.Length == 1)
                {
                    string fileName = dialog.FileName;
                    this.BeginWaitCursor();
                    FormatDt formatDt;
                    try
                    {
                        formatDt = Context.LoadCSExpenseFromXD3(fileName);
                    }
                    finally
                    {
                        this.EndWaitCursor();
                    }
                    // The two flags passed here match those used in CreateCSExpense, so loaded and
                    // newly created expenses open in the same kind of tab.
                    VFormatDTTabItem item = this.AddFormatDTTabItem(true, false);
                    item.FormatDT = formatDt;
                    this.mainMenu.IsOpen = false;
                }
                else if (dialog.FileNames.Length > 1)
                {
                    if (tabs.Items.Count > 0)
                    {
                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Для выполнения массовой загрузки необходимо закрыть все документы.", "Внимание!",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    if (DXMessageBox.Show(WindowHelper.GetWindow(this), "Выполнить массовую загрузку выбранных деклараций?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        ImportPurchaseInvoicesWindow IPIWindow = new ImportPurchaseInvoicesWindow(dialog.FileNames, true) { Owner = WindowHelper.GetWindow(this) };
                        IPIWindow.Show();
                        IPIWindow.DoImportCSExpenses();
                    }

                }
            }
        }

        /// <summary>
        /// Builds a new FormatDt titled with a fixed name, marks it as an expense and gives it one
        /// empty product row, so the grid starts with a row to edit.
        /// </summary>
        private void CreateCSExpense()
        {
            this.BeginWaitCursor();
            try
            {
                FormatDt formatDT = Context.CreateFormatDt("Новый");
                formatDT.DocHeader.DocType = DocType.CSExpense;
                formatDT.Items.Add();

                // When the user settings hold a current store, the free-store catalog is reloaded
                // before the lookup so a recently added store can be found; the order number is
                // copied only in this case.
                Guid? currentStore = Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentStore;
                if (currentStore != null)
                {
                    Context.SessionManager.Catalogs.FreeStores.Reload();
                    formatDT.FreeStore = Context.SessionManager.Catalogs.FreeStores.GetFreeStoreByID((Guid)currentStore);
                    formatDT.OrderNumber = Context.SessionManager.UserSettingsManager.SpecialProcedures.CurrentOrderNumber;
                }


                // Tab creation is inside the try block, so the wait cursor is ended even if
                // opening the tab fails.
                VFormatDTTabItem item = this.AddFormatDTTabItem(true, false);
                item.FormatDT = formatDT;
                this.mainMenu.IsOpen = false;
            }
            finally
            {
                this.EndWaitCursor();
            }
        }

        /// <summary>
        /// Recalculates the write-off data of an expense for the rows chosen in a dialog: the whole
        /// document, the rows selected in the active grid, or rows with invalid remains together
        /// with their related rows.
        /// </summary>
        private void bCSExpenseLoadData_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            DALRETRO.Components.FormatDTComponents.VFormatDTTabItem item = this.tabs.SelectedItem as DALRETRO.Components.FormatDTComponents.VFormatDTTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является документом \"FormaDT\".");
            }
            FormatDt formatDt = item.FormatDT;

            CSExpenseLoadDataWindow wnd = new CSExpenseLoadDataWindow();
            wnd.Owner = WindowHelper.GetWindow(this);
            // Cancelling the dialog leaves the document untouched.
            if (wnd.ShowDialog() != true) return;

            List<Domain.Models.Documents.Product> productsToRecalc;
            if (wnd.rbAllDocument.IsChecked == true)
            {
                productsToRecalc = formatDt.Items.ToList();
            }
            else if (wnd.rbSelectedProducts.IsChecked == true)
            {
                VProductsEditor productEditor = this.GetActiveProductsEditor();
                // The selected rows are read from the active products editor's grid; an empty
                // selection shows a warning and stops before any recalculation.
                if (productEditor == null) throw new Exception("Не определен активные редактор.");

                var rows = GridHelper.GetSelectedRows(productEditor.grid);
                if (rows.Count == 0)
                {
                    MessageBox.Show(WindowHelper.GetWindow(this), "Нет выбранных товаров.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                productsToRecalc = rows.Select(a => (Domain.Models.Documents.Product)a).ToList();
            }
            else if (wnd.rbInvalidRemains.IsChecked == true)
            {
                // A row counts as invalid if any one of the four after-write-off checks (quantity,
                // invoice cost, gross, net) fails.
                productsToRecalc = formatDt.Items.Where(a => !a.IsCSValidQtyAfterWriteOff || !a.IsCSValidInvoiceCostAfterWriteOff
                    || !a.IsCSValidBruttoAfterWriteOff || !a.IsCSValidNettoAfterWriteOff).ToList();

                //Products не скорректированные
                List<Domain.Models.Documents.Product> additionalProductsToRecalc = new List<Product>();
                // Each invalid row pulls in the other rows that have the same G40NumDT,
                // G40NumProduct and ArticleDT, with text compared after Trim and ToUpper and null
                // treated as an empty string. For example, an invalid row with G40NumDT " ab1 "
                // and NumProduct 3 adds another row with "AB1" and NumProduct 3, but not one with
                // NumProduct 4. Rows are told apart by ID.
                foreach (var invalidProduct in productsToRecalc)
                {
                    var validProducts =
                        formatDt.Items.Where(a =>
                                (invalidProduct.G40NumDT == null ? "" : invalidProduct.G40NumDT.Trim().ToUpper()) == (a.G40NumDT == null ? "" : a.G40NumDT.Trim().ToUpper()) &&
                                (invalidProduct.G40NumProduct == a.G40NumProduct) &&
                                (invalidProduct.ArticleDT == null ? "" : invalidProduct.ArticleDT.Trim().ToUpper()) == (a.ArticleDT == null ? "" : a.ArticleDT.Trim().ToUpper()) &&
                                invalidProduct.ID != a.ID);

                    additionalProductsToRecalc.AddRange(validProducts);
                }
                // The added rows are appended only after the loop, because productsToRecalc is
                // being enumerated inside it and adding to it there would throw.
                productsToRecalc.AddRange(additionalProductsToRecalc);

                // Sorting by Position hands the rows to the recalculation in document order,
                // whatever order the matching produced.
                productsToRecalc = productsToRecalc.OrderBy(a => a.Position).ToList();
            }
            else
            {
                throw new Exception("Не определен выбор.");
            }


            // All three choices end here with the third argument false; the full recalc button
            // passes true.
            CSRegistryContext.RecalcCSExpense(formatDt, productsToRecalc, false);
        }

        private void bCSExpenseRecalc_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            DALRETRO.Components.FormatDTComponents.VFormatDTTabItem item = this.tabs.SelectedItem as DALRETRO.Components.FormatDTComponents.VFormatDTTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является документом \"FormaDT\".");
            }
            FormatDt formatDt = item.FormatDT;

            // Full recalculation over every row of the document, passing true as the third
            // argument.
            CSRegistryContext.RecalcCSExpense(formatDt, formatDt.Items.ToList(), true);
        }

        /// <summary>
        /// Posts the selected expense: expense-specific checks are switched on, OpenFLK runs, the
        /// user confirms, then CSRegistryContext.PoolStackCSExpense performs the posting.
        /// </summary>
        private void bCSExpensePoolStack_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            DALRETRO.Components.FormatDTComponents.VFormatDTTabItem item = this.tabs.SelectedItem as DALRETRO.Components.FormatDTComponents.VFormatDTTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является документом \"FormaDT\".");
            }

            FormatDt formatDt = item.FormatDT;
            // The flag is set on the document before OpenFLK, so the check run sees it; it stays
            // set after the handler returns.
            formatDt.UseFLKCSExpense = true; //Для контроля списания применяем ограничения контроли при проводке
            if (!this.OpenFLK(formatDt, item.ErrorsNavigator.WarningsCount, true, true)) return;

            if (DXMessageBox.Show(this, "Вы действительно хотите провести документ?", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question)
                == MessageBoxResult.Yes)
            {
                this.BeginWaitCursor();
                try
                {
                    CSRegistryContext.PoolStackCSExpense(formatDt);
                }
                finally
                {
                    this.EndWaitCursor();
                }
            }
        }

        /// <summary>
        /// Cancels the posting of the selected expense after a Yes/No confirmation, with no checks
        /// beforehand.
        /// </summary>
        private void bCSExpenseUnPoolStack_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            DALRETRO.Components.FormatDTComponents.VFormatDTTabItem item = this.tabs.SelectedItem as DALRETRO.Components.FormatDTComponents.VFormatDTTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является документом \"FormaDT\".");
            }
            FormatDt formatDt = item.FormatDT;

            if (DXMessageBox.Show(this, "Вы действительно хотите отменить проводку документа?", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question)
                == MessageBoxResult.Yes)
            {
                this.BeginWaitCursor();
                try
                {
                    CSRegistryContext.UnPoolStackCSExpense(formatDt);
                }
                finally
                {
                    this.EndWaitCursor();
                }
            }
        }

        private void vCreate_ButtonCSReportsClick(object sender, EventArgs e)
        {
            this.CreateCSReport(false);
        }
        /// <summary>
        /// Shows the report window, builds a default .xlsx name from the chosen report and dates,
        /// asks where to save, then builds the workbook and opens it. The list index selects the
        /// report: 0 for the order report, 1 for remains, 2 for products expiring within a month.
        /// </summary>
        public void CreateCSReport(bool showExpiringWithinMonth)
        {
            List<DALRETRO.AppServices.Reports.CS.CSReportSelectItem> reports = CSReportBuilder.GetAvailableReports();


            // showExpiringWithinMonth is passed through to the window unchanged.
            var wnd = new CSReportWindow(reports, showExpiringWithinMonth) { Owner = WindowHelper.GetWindow(this) };
            if (wnd.ShowDialog() != true) return;

            string fileName = "";
            if (wnd.cbReports.SelectedIndex == 0)
            {
                // The default name combines the report date in yyyy-MM-dd with a timestamp, e.g.
                // an end date of 2024-03-31 saved at 14:05:09 on 2 April 2024 gives a name ending
                // in 2024-03-31_20240402_140509.
                fileName = $"Отчет_по_приказу_{wnd.EndDate:yyyy-MM-dd}_{DateTime.Now:yyyyMMdd_HHmmss}";
            }
            else if (wnd.cbReports.SelectedIndex == 1)
            {
                fileName = $"Отчет_по_остаткам_{wnd.RemainDate:yyyy-MM-dd}_{DateTime.Now:yyyyMMdd_HHmmss}";
            }
            else
            {
                // Any index other than 0 or 1 gets the expiring-products name, which uses the
                // month name and year of the report date.
                fileName = $"Отчет_по_товарам_с_истекающими_сроками_хранения_на_{wnd.ExpiringWithinMonthProductReportDate:MMMM}-{wnd.ExpiringWithinMonthProductReportDate:yyyy}__{DateTime.Now:yyyyMMdd_HHmmss}";
            }


            SaveFileDialog sfd = new SaveFileDialog()
            {
                FileName = fileName,
                Filter = "*.xlsx|*.xlsx"
            };
            if (sfd.ShowDialog() != true) return;

            string filename = sfd.FileName;


            this.BeginWaitCursor();

            try
            {
                // The build is queued on the dispatcher at ApplicationIdle priority, so it runs
                // after the dialogs have closed and the UI has settled; this method returns before
                // the report is built.
                Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.ApplicationIdle, new Action(() =>
                    {

                        if (wnd.cbReports.SelectedIndex == 0)
                        {
                            CSReportBuilder.BuildOrderReport(filename, wnd.BeginDate, wnd.EndDate, wnd.SelectedStore);
                        }
                        else if (wnd.cbReports.SelectedIndex == 1)
                        {
                            CSReportBuilder.BuilRemainsReport(filename, wnd.RemainDate, wnd.Article, wnd.SelectedStore);
                        }
                        else if (wnd.cbReports.SelectedIndex == 2)
                        {
                            CSReportBuilder.BuilExpiringWithinMonthReport(filename, wnd.ExpiringWithinMonthProductReportDate, wnd.Article, wnd.SelectedStore);
                        }

                        // The saved workbook is opened with Process.Start on its path, which lets
                        // the shell open the .xlsx with its associated program.
                        Process.Start(filename);
                    }));

                this.mainMenu.IsOpen = false;
            }
            finally
            {
                this.EndWaitCursor();
            }

        }

        /// <summary>
        /// Copies a URL held in Info.Urls to the clipboard and confirms it with a message.
        /// </summary>
        private void BCopyRef1C82_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            System.Windows.Clipboard.SetText(Info.Urls.Ref1C82);
            DXMessageBox.Show(this, $"Ссылка скопирована в буфер обмена.", "Внимание.",
                            MessageBoxButton.OK, MessageBoxImage.Information);
        }
        private void BCopyRef1C83_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            System.Windows.Clipboard.SetText(Info.Urls.Ref1C83);
            DXMessageBox.Show(this, $"Ссылка скопирована в буфер обмена.", "Внимание.",
                            MessageBoxButton.OK, MessageBoxImage.Information);
        }
		
		/// <summary>
		/// Opens the manual URL held in Info.Urls through Process.Start.
		/// </summary>
		private void B1CInstr_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
		{
			Process.Start(Info.Urls.ManualUrl1C);
		}

        /// <summary>
        /// Restores the selected GoodsTS document from a revision chosen in RevisionsWindow, then
        /// reopens its tab so the view shows the restored data.
        /// </summary>
        private void bVersions_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            DALRETRO.VGoodsTSTabItem item = this.tabs.SelectedItem as DALRETRO.VGoodsTSTabItem;
            if (item == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"Товары ТС\".");
            }


            var wnd = new RevisionsWindow(item.GoodsTS.DocHeader.ID)
            {
                Owner = WindowHelper.GetWindow(this)
            };
            if (wnd.ShowDialog() == true)
            {
                this.Cursor = Cursors.Wait;
                // Pumps pending messages so the wait cursor is drawn before the restore call
                // blocks the UI thread.
                ThreadUtils.ProcessMessage();
                bool recoveryComplete;
                string messageError;
                try
                {
                    recoveryComplete = Context.RestoreGoodsTSFromRevision(item.GoodsTS, wnd.Revision, out messageError);
                }
                finally
                {
                    this.Cursor = Cursors.Arrow;
                }
                // On failure the error text from the out parameter is shown in CloudErrorWindow
                // and the open tab is left as it was.
                if (!recoveryComplete)
                {
                    CloudErrorWindow.Show(WindowHelper.GetWindow(this), "Невозможно загрузить документ из облачного хранилища. Произошла ошибка.", messageError);
                    return;
                }

                try
                {
                    // The document is marked Modified before its tab is closed and reopened from
                    // the same GoodsTS object.
                    item.GoodsTS.State = Domain.Models.PersistentState.Modified;
                    this.CloseGoodsTS();
                    this.OpenGoodsTS(item.GoodsTS);
                }
                finally
                {
                    this.Cursor = Cursors.Arrow;
                }

            }
        }

        /// <summary>
        /// Opens the expression editor for the selected tab's document; only GoodsTS tabs are
        /// handled, and any other tab type throws before the window is created.
        /// </summary>
        private void bMergeColumns_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            IExpressionDocument document;
            ExpressionEditorMode mode;
            if (tabs.SelectedItem is VGoodsTSTabItem)
            {
                document = ((VGoodsTSTabItem)tabs.SelectedItem).GoodsTS;
                mode = ExpressionEditorMode.GoodsTS;
            }
            else
            {
                throw new Exception("Не определен тип вкладки.");
            }


            ExpressionEditors.ExpressionEditorWindow wnd = new DALRETRO.ExpressionEditors.ExpressionEditorWindow() { Owner = WindowHelper.GetWindow(this) };
            wnd.SetData(document, mode);
            // The editor is shown modally, and its dialog result is not used here.
            wnd.ShowDialog();
        }
    }
}
