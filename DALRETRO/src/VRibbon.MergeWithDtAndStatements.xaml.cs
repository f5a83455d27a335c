/*
 * Holds ribbon and document-manager handlers of the VRibbon user control. Most handlers check that
 * the active tab is the expected document type and throw otherwise, ask the user to confirm, then
 * call Context or a service and open new tabs or report windows. Long operations pair
 * BeginWaitCursor with EndWaitCursor in finally blocks. Splash screens are closed through a
 * Dispatcher callback at ApplicationIdle, so they go away once pending UI work has run. The DT
 * merge commands need every document tab closed first, and on a non-local or cloud database they
 * warn that no automatic backup is made.
 */
using DevExpress.Xpf.Bars;
using DALRETRO.AppServices;
using DALRETRO.AppServices.FSRegistry;
using DALRETRO.AppServices.CSRegistry;
using DALRETRO.Components;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Components.FreeStoreComponents;
using DALRETRO.AppServices.Reports;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Controls;
using DALRETRO.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.Report;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DALRETRO.Domain;
using DALRETRO.Domain.Models;
using DALRETRO.Info;
using DevExpress.Data.Filtering.Helpers;
using Microsoft.Win32;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Docking;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DALRETRO.Common;
using System.Runtime.InteropServices;
using Cat.Desktop.SDK.Services;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for VRibbon.xaml
    /// </summary>
    public partial class VRibbon : UserControl
    {
        /// <summary>
        /// Replaces the current expense with new expense documents, one per currency group in
        /// result, and opens each in its own tab. Nothing is generated if there are more than 10
        /// groups or if the user declines either confirmation.
        /// </summary>
        private void WriteOffFromStoreMany(FSExpenseWriteOffService service, FSExpense currentFSExpsense, List<IGrouping<Currency, Product>> result)
        {
            // A null currency key counts as a group, so 10 currencies plus one group with no
            // currency gives 11 groups and aborts before any prompt.
            if (result.Count > 10)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(this, "Расход содержит больше 10 различных валют фактурной стоимости. Операция прервана", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // First confirmation warns that the current expense itself will be changed by the
            // generation.
            var questionResult = DevExpress.Xpf.Core.DXMessageBox.Show(this, "Вы действительно хотите сгенерировать документы списания?\nТекущий расход будет изменен", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (questionResult != MessageBoxResult.Yes)
            {
                return;
            }

            // The second prompt is built here: a fixed line about differing contract currencies,
            // an optional line about the group without a currency, and the closing question.
            var warningBuilder = new StringBuilder();
            warningBuilder.AppendLine("Обнаружены разные валюты контрактов.\nДля корректного формирования ДТ товары необходимо разделить на отдельные ДТ по валютам контрактов.");
            // Only a group whose key is null adds the extra line saying those products will be
            // placed in a DT of their own.
            if (result.Any(g => g.Key == null))
            {
                warningBuilder.AppendLine("Обнаружена группа товаров c неуказанной валютой фактурной стоимости.\n Эта группа будет посажена в отдельную ДТ");
            }

            warningBuilder.AppendLine("\nРазделить?");
            var warningMessage = warningBuilder.ToString();

            var confirmResult = DevExpress.Xpf.Core.DXMessageBox.Show(this, warningMessage, "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (confirmResult != MessageBoxResult.Yes)
            {
                return;
            }

            // A new tab is created first and then given its generated expense, so each result of
            // GenerateByManyGroups gets its own tab, in the order they are returned.
            foreach (var newFSExpense in service.GenerateByManyGroups(currentFSExpsense, result))
            {
                AddFSExpenseTabItem().FSExpense = newFSExpense;
            }
        }

        /// <summary>
        /// Recalculates invoice cost from customs cost for the import receipt in the active tab.
        /// Payments are reallocated only when the calculation reports that all inputs were filled.
        /// </summary>
        private void bCalcInvoiceCostFromCustomsCost_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // Any other kind of active tab is treated as an error and raises an exception rather
            // than showing a message.
            if (!(tabs.SelectedItem is VskladGTDTabItem tabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Поступление по импорту\".");
            }

            BeginWaitCursor();
            // Tree updates are suspended during the recalculation. The finally block resumes them
            // and restores the cursor even on the early return or an exception.
            tabItem.VskladGTDDocument.vProductsTree.tree.BeginDataUpdate();
            bool allFilled = false;
            try
            {
                // When the document has no products, the return inside try still runs the finally
                // block, so BeginDataUpdate and EndDataUpdate stay paired.
                if (tabItem.VskladGTD.Products.Count == 0)
                {
                    DevExpress.Xpf.Core.DXMessageBox.Show(this, "Нет товаров в документе.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                // The returned flag decides the branch below. It is either a reallocation of
                // payments or a warning that the currency rate or the products' customs cost is
                // missing.
                allFilled = VskladContext.CalcInvoiceCostFromCustomsCost(tabItem.VskladGTD);
            }
            finally
            {
                tabItem.VskladGTDDocument.vProductsTree.tree.EndDataUpdate();
                EndWaitCursor();
            }

            // The empty-products path has already returned, so the warning in the else branch is
            // reached only when the calculation itself returned false.
            if (allFilled)
            {
                tabItem.VskladGTDDocument.AllocatePayments(true, false);
            }
            else
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(this, "Не все данные заполнены (курс валюты, там. стоимость на товарах). Невозможно пересчитать фактурную стоимость из таможенной стоимости.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Turns on the PT receipt flag for the receipt in the active tab after a Yes. The flag is
        /// saved first, and only then are the editor's PT columns and the tab's PT state switched
        /// to match.
        /// </summary>
        private void bFromPtEnableFSReceipt_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VFSReceiptTabItem tabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Приход/Расход остатков\".");
            }
            FSReceipt doc = tabItem.FSReceipt;
            var dialogResult = DevExpress.Xpf.Core.DXMessageBox.Show(this, "Вы действительно хотите включить признак прихода по ПТ?", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (dialogResult == MessageBoxResult.Yes)
            {
                BeginWaitCursor();
                try
                {
                    // The flag is set on the document before SaveFSReceipt, so the saved record
                    // and the UI switch that follows show the same value.
                    doc.IsPT = true;
                    Context.SaveFSReceipt(doc);
                    tabItem.VFSReceipt.vProductsEditor.SwitchIsPTColumnsFSReceipt(true);
                    tabItem.RefreshIsPTState();
                }
                finally
                {
                    EndWaitCursor();
                }
            }
        }

        /// <summary>
        /// Same sequence as the enabling handler, but it clears IsPT, saves, then switches the PT
        /// columns off and refreshes the tab state.
        /// </summary>
        private void bFromPtDisableFSReceipt_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VFSReceiptTabItem tabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Приход/Расход остатков\".");
            }
            FSReceipt doc = tabItem.FSReceipt;
            var dialogResult = DevExpress.Xpf.Core.DXMessageBox.Show(this, "Вы действительно хотите снять признак прихода по ПТ?", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (dialogResult == MessageBoxResult.Yes)
            {
                BeginWaitCursor();
                try
                {
                    doc.IsPT = false;
                    Context.SaveFSReceipt(doc);
                    tabItem.VFSReceipt.vProductsEditor.SwitchIsPTColumnsFSReceipt(false);
                    tabItem.RefreshIsPTState();
                }
                finally
                {
                    EndWaitCursor();
                }
            }
        }

        /// <summary>
        /// Builds an identification statement for the expense in the active tab with isFS true and
        /// isNorlavanReport false.
        /// </summary>
        private void bIdentificationStatementFS_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VFSExpenseTabItem tabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            CreateIdentificationStatementReport(tabItem.FSExpense, true, false);
        }

        /// <summary>
        /// Prepares the FormatDT transit report builder, checks the items for missing TNVED unit
        /// quantities, then opens the report templates window modally.
        /// </summary>
        private void bKedenExcelReportTransit_ItemClick(object sender, ItemClickEventArgs e)
        {
            ReportType reportType;
            ReportBuilder reportBuilder;
            if (tabs.SelectedItem is VFormatDTTabItem tabItem)
            {
                reportType = ReportType.FormatDTKedenTransit;
                reportBuilder = new FormatDTKedenTransitReportBuilder(tabItem.FormatDT);

                // Holds the 1-based positions of rows that lack TnvedUnitQty while having a TNVED
                // unit and a unit whose names differ. Rows where either unit is null, or the names
                // match, are never listed.
                var emptyTnvedUnits = new List<string>();
                // Ungrouped documents number rows over Items. For example, matches at indices 0
                // and 2 give the positions "1" and "3".
                if (tabItem.FormatDT.GroupingType == FormatDTGroupType.UnGroup)
                {
                    emptyTnvedUnits = tabItem.FormatDT.Items
                        .Select((item, index) => new { Product = item, Index = index })
                        .Where(p => p.Product.TnvedUnitQty == null && p.Product.TnvedUnit != null && p.Product.Unit != null && p.Product.TnvedUnit.Name != p.Product.Unit.Name)
                        .Select(p => (p.Index + 1).ToString()).ToList();
                }
                else
                {
                    // Grouped documents number only top-level group rows, those without
                    // ParentKeyId, so positions count those rows alone and child rows are never
                    // checked.
                    emptyTnvedUnits = tabItem.FormatDT.GroupItems.Where(p => !p.ParentKeyId.HasValue)
                        .Select((item, index) => new { Product = item, Index = index })
                        .Where(p => p.Product.TnvedUnitQty == null && p.Product.TnvedUnit != null && p.Product.Unit != null && p.Product.TnvedUnit.Name != p.Product.Unit.Name)
                        .Select(p => (p.Index + 1).ToString()).ToList();
                }

                // Only an explicit No from the warning helper stops the report. Any other result
                // goes on to the templates window.
                if (ShowUnfilledTnvedUnitQtyFieldsWarning(emptyTnvedUnits) == MessageBoxResult.No)
                {
                    return;
                }
            }
            else
            {
                // reportType and reportBuilder are assigned only for a FormatDT tab, so every
                // other tab type throws here.
                throw new Exception("Не определен тип вкладки.");
            }

            Window templatesWindow = new ReportTemplatesWindow(reportType, reportBuilder)
            {
                Owner = WindowHelper.GetWindow(this)
            };

            templatesWindow.ShowDialog();
        }

        /// <summary>
        /// Lets the ribbon's internal scroll viewer show a horizontal scrollbar when its content is
        /// too wide. If the template part is not found, nothing changes.
        /// </summary>
        private void ribbon_Loaded(object sender, RoutedEventArgs e)
        {
            var scrollViewer = UIHelper.FindVisualChild<ScrollViewer>(ribbon, "PART_ScrollViewer");
            if (scrollViewer != null)
            {
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
        }

        #region Cat.CatSync
        /// <summary>
        /// Stops the sync alert animation and then opens the sync window modally, centered on the
        /// main window.
        /// </summary>
        private void tbCatSyncStatusPlaceholder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The animation is reset only when the sender is a TextBlock whose parent is a
            // StackPanel. The window opens in either case.
            if (((sender as TextBlock)?.Parent as StackPanel) is StackPanel statusPanel)
            {
                var ellipse = statusPanel.FindName("catSyncAlertEllipse") as Ellipse;
                // The ellipse is moved to the Stopped visual state and its storyboard is stopped,
                // so the alert stays off after the click.
                VisualStateManager.GoToElementState(ellipse, "Stopped", true);
                (ellipse.FindName("sbCatSyncAlert") as Storyboard)?.Stop();                
            }
            var catSyncWindow = new CatSyncWindow()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            catSyncWindow.ShowDialog();
        }

        /// <summary>
        /// Makes the sync status item visible. No code here hides it again.
        /// </summary>
        public void ShowCatSyncStatus()
        {
            statusCatSync.IsVisible = true;
        }
        #endregion

        /// <summary>
        /// Attaches a DT file (.xd3) to the FormatDT document in the active tab. It does nothing
        /// unless the EnableReserveInCSExpense special procedure is on.
        /// </summary>
        private void bCSExpenseAttachDt_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VFormatDTTabItem tabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            if (!Context.SessionManager.UserSettingsManager.SpecialProcedures.EnableReserveInCSExpense)
            {
                return;
            }
            var openFileDialog = new OpenFileDialog()
            {
                Filter = "*.xd3|*.xd3",
            };
            // ShowDialog returns a nullable bool, so only an explicit true continues. A cancel
            // leaves the document untouched.
            if (openFileDialog.ShowDialog(DALRETRO.Helpers.WindowHelper.GetWindow(this)) == true)
            {
                BeginWaitCursor();
                try
                {
                    // The splash is shown only if one is not already active. The finally block
                    // closes it at ApplicationIdle, including on the error return.
                    if (!DevExpress.Xpf.Core.DXSplashScreen.IsActive)
                    {
                        DevExpress.Xpf.Core.DXSplashScreen.Show<LoadingSplashScreen>();
                    }
                    var fsExpense = tabItem.FormatDT;
                    var errorMessage = "";
                    // Failure is reported through the ref errorMessage. A non-empty message is
                    // shown and the method returns before any field of the document is changed.
                    var (regnum1, eventDate, regnum3) = Context.AttachDtToCSExpense(openFileDialog.FileName, fsExpense, ref errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        DevExpress.Xpf.Core.DXMessageBox.Show(errorMessage, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // The existing reservation is released before the registration numbers and the
                    // event date are overwritten with values read from the file.
                    CSRegistryContext.UnreserveCSExpense(fsExpense);
                    fsExpense.RegNum1 = regnum1;
                    fsExpense.DocHeader.EventDate = eventDate.Value;
                    fsExpense.RegNum3 = regnum3;
                    // Once UseFLKCSExpense is set, OpenFLK is called with the tab's current
                    // warning count to check the updated document.
                    fsExpense.UseFLKCSExpense = true;
                    var res = OpenFLK(fsExpense, tabItem.ErrorsNavigator.WarningsCount, true, true);
                }
                finally
                {
                    EndWaitCursor();
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        if (DevExpress.Xpf.Core.DXSplashScreen.IsActive)
                        {
                            DevExpress.Xpf.Core.DXSplashScreen.Close();
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Merges data from one or more DT files into CS receipts. It follows the same steps as
        /// MergeFSDocumentsWithDt, with the document type fixed to CSReceipt.
        /// </summary>
        private void VDocumentsManager_ButtonMergeCSReceiptWithDtClick(object sender, EventArgs e)
        {
            bool forceBackup = false;
            // A non-local data source or a cloud database needs the user's consent to continue.
            // forceBackup then becomes true and is passed to the import window; on a local
            // database it stays false.
            if (!Sys3Service.IsLocalDB(Context.SessionManager.Connection.DataSource) || SessionManager.IsCloudDb)
            {
                if (DevExpress.Xpf.Core.DXMessageBox.Show(
                    $"У вас используется сетевая база Sector ВЭД+ и программа не может автоматически создать\r\nрезервную копию перед выполнением операции «Объединение с данными из файлов ДТ».\r\n\r\nРекомендуется вручную создать резервную копию перед выполнением операции или обратиться к системному администратору.\r\n\r\nПродолжить?",
                    "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    return;
                }
                forceBackup = true;
            }

            // нельзя импортировать ДТ, если есть открытые документы на сессии пользователя
            if (tabs.Items.Count > 0)
            {
                // Any open document tab blocks the merge. The check runs before the file dialog,
                // so the user is never asked to pick files first.
                DevExpress.Xpf.Core.DXMessageBox.Show(
                    WindowHelper.GetWindow(this),
                    "Для выполнения функции «Объединение с данными из файлов ДТ» необходимо закрыть все документы.",
                    "Внимание!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Stop);
                return;
            }

            var openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "*.xd3|*.xd3";
            // Several .xd3 files can be selected. Cancelling or choosing none ends the method
            // without a further prompt.
            if (openFileDialog.ShowDialog(WindowHelper.GetWindow(this)) == true)
            {
                if (openFileDialog.FileNames.Length > 0)
                {
                    if (DevExpress.Xpf.Core.DXMessageBox.Show(
                    WindowHelper.GetWindow(this),
                    $"Выполнить функцию «Объединение с данными из файлов ДТ» для выбранных документов?",
                    "Внимание!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // The import window runs modally. The document manager is refreshed after
                        // it closes, whatever the import did.
                        Window win = new ImportPurchaseInvoicesWindow(openFileDialog.FileNames, false,
                            DocType.CSReceipt, forceBackup)
                        {
                            Owner = WindowHelper.GetWindow(this)
                        };
                        win.ShowDialog();
                        RefreshDocumentsManager();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the shared DT merge flow for FS receipts.
        /// </summary>
        private void VDocumentsManager_ButtonMergeFSReceiptWithDtClick(object sender, EventArgs e)
        {
            MergeFSDocumentsWithDt(DocType.FSReceipt);
        }

        /// <summary>
        /// Runs the shared DT merge flow for FS expenses.
        /// </summary>
        private void VDocumentsManager_ButtonMergeFSExpenseWithDtClick(object sender, EventArgs e)
        {
            MergeFSDocumentsWithDt(DocType.FSExpense);
        }

        /// <summary>
        /// The shared merge flow for FS documents: a backup warning for network or cloud databases,
        /// the no-open-tabs check, multi-file selection and confirmation, then the modal import
        /// window and a refresh of the document list.
        /// </summary>
        private void MergeFSDocumentsWithDt(DocType docType)
        {
            bool forceBackup = false;
            // forceBackup is true only after the user agrees to continue without an automatic
            // backup.
            if (!Sys3Service.IsLocalDB(Context.SessionManager.Connection.DataSource) || SessionManager.IsCloudDb)
            {
                if (DevExpress.Xpf.Core.DXMessageBox.Show(
                    $"У вас используется сетевая база Sector ВЭД+ и программа не может автоматически создать\r\nрезервную копию перед выполнением операции «Объединение с данными из файлов ДТ».\r\n\r\nРекомендуется вручную создать резервную копию перед выполнением операции или обратиться к системному администратору.\r\n\r\nПродолжить?",
                    "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    return;
                }
                forceBackup = true;
            }
            // нельзя импортировать ДТ, если есть открытые документы на сессии пользователя
            if (tabs.Items.Count > 0)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(
                    WindowHelper.GetWindow(this),
                    "Для выполнения функции «Объединение с данными из файлов ДТ» необходимо закрыть все документы.",
                    "Внимание!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Stop);
                return;
            }

            var openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "*.xd3|*.xd3";
            if (openFileDialog.ShowDialog(WindowHelper.GetWindow(this)) == true)
            {
                if (openFileDialog.FileNames.Length > 0)
                {
                    if (DevExpress.Xpf.Core.DXMessageBox.Show(
                    WindowHelper.GetWindow(this),
                    $"Выполнить функцию «Объединение с данными из файлов ДТ» для выбранных документов?",
                    "Внимание!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // The docType argument is the only difference from the CS receipt
                        // handler's call to the import window.
                        Window win = new ImportPurchaseInvoicesWindow(openFileDialog.FileNames, false, docType, forceBackup)
                        {
                            Owner = WindowHelper.GetWindow(this)
                        };
                        win.ShowDialog();
                        RefreshDocumentsManager();
                    }
                }
            }
        }

        /// <summary>
        /// Same statement as bIdentificationStatementFS_ItemClick, but with isNorlavanReport true.
        /// </summary>
        private void bIdentificationStatementNorlavanGroup_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VFSExpenseTabItem tabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            CreateIdentificationStatementReport(tabItem.FSExpense, true, true);
        }

        /// <summary>
        /// Writes the investment contract report for the active expense to an .xlsx file and opens
        /// it.
        /// </summary>
        private void bInvestmentContractReport_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VFSExpenseTabItem tabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            // The default file name carries a yyyyMMdd_HHmmss timestamp, so repeated exports do
            // not suggest the same name.
            var saveFileDialog = new SaveFileDialog
            {
                FileName = $"Сведения_о_целевом_использовании_средств_{DateTime.Now:yyyyMMdd_HHmmss}",
                Filter = "*.xlsx|*.xlsx",
            };
            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }

            var fileName = saveFileDialog.FileName;

            BeginWaitCursor();
            try
            {
                // The report is queued for ApplicationIdle, so the try block and its finally
                // return at once. The wait cursor is therefore restored before the report is built
                // and the file opened.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    Context.BuildInvestmentContractReport(tabItem.FSExpense, fileName);
                    Process.Start(fileName);
                }));
                // The main menu closes right away, before the queued report runs.
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Creates identification statement .docx files. With the split setting on and the DT
        /// header counting more than one product, it writes one file per DT product; otherwise it
        /// writes a single file for the whole expense.
        /// </summary>
        private void CreateIdentificationStatementReport(FSExpense fsExpense, bool isFS, bool isNorlavanReport)
        {
            if (Context.SessionManager.UserSettingsManager.SpecialProcedures.SplitIdentificationReportByFormatDtProduct && fsExpense.FormatDt.DocHeader.ProductCount > 1)
            {
                // One prefix is shared by every file in a run, so names follow <chosen
                // name>_<yyyyMMdd_HHmmss>_<n>.docx, with n counting from 1.
                string prefix = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                var saveFileDialogMultiFS = new SaveFileDialog
                {
                    FileName = $"Заявление_об_идентификации_товаров",
                    Filter = "*.docx|*.docx",
                };
                if (saveFileDialogMultiFS.ShowDialog() == true)
                {
                    Cursor = Cursors.Wait;
                    ThreadUtils.ProcessMessage();
                    int i = 1;
                    try
                    {
                        // Maps each DT product to the expense products found for its VIN, or for
                        // its article when the VIN is missing.
                        var productToProds = new System.Collections.Generic.Dictionary<Product, List<Product>>();
                        foreach (var prod in fsExpense.FormatDt.Items)
                        {
                            // The filter key is the VIN trimmed and upper-cased. If it is empty,
                            // the article is used the same way. Products with neither are skipped
                            // and produce no file.
                            string filterVin = prod.VinCode == null ? "" : prod.VinCode.Trim().ToUpper();
                            if (filterVin.Length == 0)
                            {
                                filterVin = prod.Article == null ? "" : prod.Article.Trim().ToUpper();
                            }

                            if (filterVin.Length == 0)
                            {
                                continue;
                            }
                            // Keys are Product objects, so the check only prevents adding the same
                            // object twice. Two distinct products sharing a VIN each get their own
                            // entry and file.
                            if (!productToProds.ContainsKey(prod))
                            {
                                productToProds.Add(prod, fsExpense.GetExpenseProductsByVIN(filterVin));
                            }
                        }

                        // формирование отчетов
                        foreach (var kvp in productToProds)
                        {
                            // A temporary expense is made for each file. The finally block clears
                            // its items and deletes it together with its FormatDt and headers,
                            // whether or not the report succeeded.
                            FSExpense temporaryFSExpense = Context.CreateTempFSExpense("Новый");
                            try
                            {
                                // BeginUpdate here is matched by EndUpdate as the first step of
                                // the finally block.
                                temporaryFSExpense.Items.BeginUpdate();
                                foreach (var p in kvp.Value)
                                {
                                    temporaryFSExpense.Items.Add().Assign(p);
                                }
                                // The temporary FormatDt holds only the key product, so each
                                // report covers one DT product and the expense items matched to
                                // it.
                                temporaryFSExpense.FormatDt.Items.Add().Assign(kvp.Key);
                                // The file goes in the folder chosen in the dialog, with the
                                // prefix and running number added to the chosen base name.
                                string fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(saveFileDialogMultiFS.FileName), $"{System.IO.Path.GetFileNameWithoutExtension(saveFileDialogMultiFS.FileName)}_{prefix}_{i}.docx") ?? "";
                                // i is incremented after each name is built, so after the loop i -
                                // 1 is the number of files. For example, 3 entries leave i at 4
                                // and the message reports 3.
                                i++;
                                new IdentificationStatementReport(temporaryFSExpense, isFS, isNorlavanReport).CreatePackage(fileName);
                            }
                            finally
                            {
                                temporaryFSExpense.Items.EndUpdate();
                                temporaryFSExpense.Items.Clear();
                                temporaryFSExpense.FormatDt.Items.Clear();
                                temporaryFSExpense.FormatDt.DocHeader.Delete();
                                temporaryFSExpense.FormatDt.Delete();
                                temporaryFSExpense.DocHeader.Delete();
                                temporaryFSExpense.Delete();
                            }
                        }
                        // In the split path the metric is counted once per run, not once per file.
                        Metrics.Inc("dalretro_identification_report");
                    }
                    finally
                    {
                        Cursor = Cursors.Arrow;
                    }
                    // The count uses the declension helper for the word "file", and then the
                    // output folder is opened.
                    DevExpress.Xpf.Core.DXMessageBox.Show($"Успешно создано {i - 1} {StringHelper.GetDeclension(i - 1, "файл", "файла", "файлов")}", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                    Process.Start(System.IO.Path.GetDirectoryName(saveFileDialogMultiFS.FileName));
                }
            }
            else
            {
                // Single-file path: the default name carries a timestamp, and the finished
                // document is opened right after it is created.
                var saveFileDialog = new SaveFileDialog
                {
                    FileName = $"Заявление_об_идентификации_товаров_{DateTime.Now:yyyyMMdd_HHmmss}",
                    Filter = "*.docx|*.docx",
                };
                if (saveFileDialog.ShowDialog() == true)
                {
                    Cursor = Cursors.Wait;
                    ThreadUtils.ProcessMessage();
                    try
                    {
                        new IdentificationStatementReport(fsExpense, isFS, isNorlavanReport).CreatePackage(saveFileDialog.FileName);
                        Process.Start(saveFileDialog.FileName);
                        Metrics.Inc("dalretro_identification_report");
                    }
                    finally
                    {
                        Cursor = Cursors.Arrow;
                    }
                }
            }
        }

        /// <summary>
        /// Splits the FormatDT document in the active tab through SplitDocumentWindow and opens
        /// each resulting document in a new tab. It does nothing unless
        /// EnableSplitByProductsCountCSExpense is on.
        /// </summary>
        private void bSplitDocument_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!(tabs.SelectedItem is VFormatDTTabItem tabItem))
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            if(!Context.SessionManager.UserSettingsManager.SpecialProcedures.EnableSplitByProductsCountCSExpense)
            {
                return;
            }
            try
            {
                var winFormatDTList = new SplitDocumentWindow() { FormatDt = tabItem.FormatDT, Owner = WindowHelper.GetWindow(this) };
                if (winFormatDTList.ShowDialog() == true)
                {
                    // The splash is shown only after the dialog is accepted. The finally block's
                    // idle callback checks IsActive, so a cancelled dialog closes nothing.
                    DevExpress.Xpf.Core.DXSplashScreen.Show<LoadingSplashScreen>();
                    foreach (var fsExpense in winFormatDTList.FormatDtList)
                    {
                        // Each document in FormatDtList gets its own new tab, created first and
                        // then assigned its document.
                        AddFormatDTTabItem().FormatDT = fsExpense;
                    }
                    mainMenu.IsOpen = false;
                }
            }
            finally
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    if (DevExpress.Xpf.Core.DXSplashScreen.IsActive)
                    {
                        DevExpress.Xpf.Core.DXSplashScreen.Close();
                    }
                }));
            }
        }
    }
}
