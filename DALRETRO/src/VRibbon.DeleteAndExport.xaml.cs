/*
 * Deletes documents selected in the documents manager, passes refresh and date-filter requests
 * through, opens a FormatDT tab built from a selected document, records usage metrics and exports
 * DT and express DT files. Deletion gathers headers from the selected document, or from every
 * selected row for FormatDt. It stops if any is held or locked, asks for confirmation, then marks
 * the document deleted or moves the FormatDt rows to trash and refreshes the list. Export takes
 * its source from the active tab and first forces a save of an unsaved document. It warns when the
 * product count exceeds the per-file limit, then writes the files and records metrics.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.DialogService;
using DevExpress.Xpf.Core.FilteringUI;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.AppServices.Utils;
using DALRETRO.Components;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Components.FreeStoreComponents;
using DALRETRO.Core;
using DALRETRO.Helpers;
using DALRETRO.Infrastructure.Logger;
using DALRETRO.Properties;
using DALRETRO.Windows;
using Microsoft.Win32;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DALRETRO
{
    public partial class VRibbon : UserControl
    {
        /// <summary>
        /// The runtime type of SelectedDocument decides both how headers are collected and how
        /// deletion runs. The same type chain appears twice in this method, so a new document type
        /// must be added to both chains and to the open-tab scan below. An unknown type throws
        /// before any prompt is shown.
        /// </summary>
        private async void vDocumentsManager_ButtonDeleteDocument(object sender, EventArgs e)
        {
            List<Domain.Models.Documents.DocHeader> docHeaders = new List<Domain.Models.Documents.DocHeader>();
            // Stays false for types that have no held state, such as Specification, GoodsTS,
            // Nomenclature and ExpressDT.
            bool isHeld = false;

            if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.Specification)
                docHeaders.Add((vDocumentsManager.SelectedDocument as Domain.Models.Documents.Specification).DocHeader);
            else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.FormatDt)
            {
                // For FormatDt, all selected rows are collected, not only the focused one. When
                // SelectedDocuments is null, the null-conditional leaves docHeaders null and the
                // method returns at the next check without a message.
                docHeaders = vDocumentsManager.SelectedDocuments?.ConvertAll(x =>
                {
                    var fdt = x.Document as Domain.Models.Documents.FormatDt;
                    // isHeld latches once set. For example, with three rows where only the second
                    // is held, the flag turns true on the second row and stays true after the
                    // third.
                    if(!isHeld)
                        isHeld = fdt.IsHeld == true;

                    return fdt.DocHeader;
                });
                if(docHeaders == null)
                    return;
            }
            else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.GoodsTS)
                docHeaders.Add((vDocumentsManager.SelectedDocument as Domain.Models.Documents.GoodsTS).DocHeader);
            else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.Nomenclature)
                docHeaders.Add((vDocumentsManager.SelectedDocument as Domain.Models.Documents.Nomenclature).DocHeader);
            else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.ExpressDT)
                docHeaders.Add((vDocumentsManager.SelectedDocument as Domain.Models.Documents.ExpressDT).Header1);
            else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.PurchaseInvoice)
            {
                var doc = vDocumentsManager.SelectedDocument as Domain.Models.Documents.PurchaseInvoice;
                docHeaders.Add(doc.DocHeader);
                // IsHeld is compared with true, so a null value counts as not held.
                isHeld = doc.IsHeld == true;
            }
            else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.PurchaseInvoicePT)
            {
                var doc = vDocumentsManager.SelectedDocument as Domain.Models.Documents.PurchaseInvoicePT;
                docHeaders.Add(doc.DocHeader);
                isHeld = doc.IsHeld == true;
            }
            else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.ExpenseInvoice)
            {
                var doc = vDocumentsManager.SelectedDocument as Domain.Models.Documents.ExpenseInvoice;
                docHeaders.Add(doc.DocHeader);
                isHeld = doc.IsHeld == true;
            }
            else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.FSReceipt)
            {
                var doc = vDocumentsManager.SelectedDocument as Domain.Models.Documents.FSReceipt;
                docHeaders.Add(doc.DocHeader);
                isHeld = doc.IsHeld == true;
            }
            else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.FSExpense)
            {
                var doc = vDocumentsManager.SelectedDocument as Domain.Models.Documents.FSExpense;
                docHeaders.Add(doc.DocHeader);
                isHeld = doc.IsHeld == true;
            }
            else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.CSReceipt)
            {
                var doc = vDocumentsManager.SelectedDocument as Domain.Models.Documents.CSReceipt;
                docHeaders.Add(doc.DocHeader);
                isHeld = doc.IsHeld == true;
            }
            else
                throw new Exception("Неопределен тип документа.");

            // Held documents are rejected before any lock check. The multi-document message joins
            // the NumberView of every collected header, not only the held ones.
            if(isHeld)
            {
                if(docHeaders.Count == 1)
                    DXMessageBox.Show(
                        this,
                        "Невозможно удалить проведенный документ.",
                        "Внимание!",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                else
                    DXMessageBox.Show(
                        this,
                        $"Невозможно удалить проведенные документы ({string.Join(", ", docHeaders.Select(x => x.NumberView))})\r\nУдаление отменено.",
                        "Внимание!",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                return;
            }

            // Only the confirmation dialog is owned by this window; the held and locked messages
            // are owned by the control itself.
            var window = WindowHelper.GetWindow(this);
            // The context check runs per header and stops at the first locked one; both out values
            // are discarded. The open-tab scan runs only when no header was reported locked.
            bool isLocking = docHeaders.Any(docHeader => Context.CheckIsLockingDocumet(docHeader, out _, out _));
            if(!isLocking)
            {
                // A document open in any tab also counts as locked. A match breaks only the inner
                // loop, so later headers are still scanned, but isLocking cannot go back to false.
                // ExpressDT tabs are matched on Header1.ID, because that is the header collected
                // for ExpressDT above.
                foreach(var docHeader in docHeaders)
                {
                    foreach(DXTabItem tab in tabs.Items)
                    {
                        if(tab is VFormatDTTabItem && ((VFormatDTTabItem)tab).FormatDT.DocHeader.ID.Equals(docHeader.ID))
                        { isLocking = true; break; }

                        if(tab is VSpecificationTabItem && ((VSpecificationTabItem)tab).Specification.DocHeader.ID.Equals(docHeader.ID))
                        { isLocking = true; break; }

                        if(tab is VGoodsTSTabItem && ((VGoodsTSTabItem)tab).GoodsTS.DocHeader.ID.Equals(docHeader.ID))
                        { isLocking = true; break; }

                        if(tab is VNomenclatureTabItem && ((VNomenclatureTabItem)tab).Nomenclature.DocHeader.ID.Equals(docHeader.ID))
                        { isLocking = true; break; }

                        if(tab is VExpressDTTabItem && ((VExpressDTTabItem)tab).ExpressDT.Header1.ID.Equals(docHeader.ID))
                        { isLocking = true; break; }

                        if(tab is VPurchaseInvoiceTabItem && ((VPurchaseInvoiceTabItem)tab).PurchaseInvoice.DocHeader.ID.Equals(docHeader.ID))
                        { isLocking = true; break; }

                        if(tab is VPurchaseInvoicePTTabItem && ((VPurchaseInvoicePTTabItem)tab).PurchaseInvoicePT.DocHeader.ID.Equals(docHeader.ID))
                        { isLocking = true; break; }

                        if(tab is VExpenseInvoiceTabItem && ((VExpenseInvoiceTabItem)tab).ExpenseInvoice.DocHeader.ID.Equals(docHeader.ID))
                        { isLocking = true; break; }

                        if(tab is VFSReceiptTabItem && ((VFSReceiptTabItem)tab).FSReceipt.DocHeader.ID.Equals(docHeader.ID))
                        { isLocking = true; break; }

                        if(tab is VFSExpenseTabItem && ((VFSExpenseTabItem)tab).FSExpense.DocHeader.ID.Equals(docHeader.ID))
                        { isLocking = true; break; }

                        if(tab is VCSReceiptTabItem && ((VCSReceiptTabItem)tab).CSReceipt.DocHeader.ID.Equals(docHeader.ID))
                        { isLocking = true; break; }
                    }
                }
            }

            if(isLocking)
            {
                if(docHeaders.Count == 1)
                    DXMessageBox.Show(
                        this,
                        "Невозможно удалить документ.\r\nДокумент заблокирован.",
                        "Внимание!",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                else
                    DXMessageBox.Show(
                        this,
                        "Невозможно удалить документы.\r\nСреди удаляемых есть заблокированные документы.",
                        "Внимание!",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                return;
            }

            // The wording depends only on the header count, so a single selected FormatDt row gets
            // the singular question.
            var message = docHeaders.Count == 1 ? "Вы действительно хотите удалить выбранный документ?" : "Вы действительно хотите удалить выбранные документы?";
            if(DXMessageBox.Show(window, message, "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // SelectedDocument is tested again here rather than reusing the collected headers.
                // Only the FormatDt branch acts on the whole selection; every other type marks
                // just the single selected document.
                if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.Specification)
                    Context.MarkDocumentDelete(vDocumentsManager.SelectedDocument as Domain.Models.Documents.Specification);
                else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.FormatDt)
                {
                    // The busy indicator covers the awaited trash operation. The finally block
                    // clears it even if the call throws. Because the handler is async void, such
                    // an exception reaches the dispatcher rather than a caller.
                    vDocumentsManager.formatDTBusyDecorator.IsActive = true;
                    try
                    {
                        await Context.DeleteDocumentsToTrashAsync(vDocumentsManager.SelectedDocuments.Select(x => x.Document).ToList(), Domain.Enum.DocType.FormatDTDocument);
                    }
                    finally
                    {
                        vDocumentsManager.formatDTBusyDecorator.IsActive = false;
                    }
                }
                else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.GoodsTS)
                    Context.MarkDocumentDelete(vDocumentsManager.SelectedDocument as Domain.Models.Documents.GoodsTS);
                else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.Nomenclature)
                    Context.MarkDocumentDelete(vDocumentsManager.SelectedDocument as Domain.Models.Documents.Nomenclature);
                else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.ExpressDT)
                    Context.MarkDocumentDelete(vDocumentsManager.SelectedDocument as Domain.Models.Documents.ExpressDT);
                else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.PurchaseInvoice)
                    Context.MarkDocumentDelete(vDocumentsManager.SelectedDocument as Domain.Models.Documents.PurchaseInvoice);
                else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.PurchaseInvoicePT)
                    Context.MarkDocumentDelete(vDocumentsManager.SelectedDocument as Domain.Models.Documents.PurchaseInvoicePT);
                else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.ExpenseInvoice)
                    Context.MarkDocumentDelete(vDocumentsManager.SelectedDocument as Domain.Models.Documents.ExpenseInvoice);
                else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.FSReceipt)
                    Context.MarkDocumentDelete(vDocumentsManager.SelectedDocument as Domain.Models.Documents.FSReceipt);
                else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.FSExpense)
                    Context.MarkDocumentDelete(vDocumentsManager.SelectedDocument as Domain.Models.Documents.FSExpense);
                else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.CSReceipt)
                    Context.MarkDocumentDelete(vDocumentsManager.SelectedDocument as Domain.Models.Documents.CSReceipt);
                else
                    throw new Exception("Неопределен тип документа.");

                // Runs after the awaited trash call has finished, so the reloaded list reflects
                // the deletion.
                RefreshDocumentsManager();
            }
        }

        private void vDocumentsManager_ButtonRefreshClick_1(object sender, EventArgs e)
        {
            RefreshDocumentsManager();
        }

        /// <summary>
        /// A date filter change reloads only the FormatDT list, not the whole manager.
        /// </summary>
        private void vDocumentsManager_DateFilterFormatDT(object sender, EventArgs e)
        {
            RefreshDocumentsFormatDT();
        }

        /// <summary>
        /// Opens a new FormatDT tab from the selected Specification or FormatDt. The documents
        /// manager is closed before the selection is read.
        /// </summary>
        private void vDocumentsManager_ButtonFormatDTClick_1(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            BeginWaitCursor();
            try
            {
                Guid docID;
                // Any other selected type throws inside the try block. EndWaitCursor still runs,
                // but the main menu is left open.
                if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.Specification)
                    docID = (vDocumentsManager.SelectedDocument as Domain.Models.Documents.Specification).ID;
                else if(vDocumentsManager.SelectedDocument is Domain.Models.Documents.FormatDt)
                    docID = (vDocumentsManager.SelectedDocument as Domain.Models.Documents.FormatDt).ID;
                else
                    throw new Exception("Неопределен тип документа.");

                var tab = AddFormatDTTabItem(false, false);
                // The tab is added first, and the document is built later at ApplicationIdle
                // priority with the captured docID. BeginInvoke returns at once, so the wait
                // cursor ends before CreateNewFormatDTbyDocId runs.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)delegate ()
                {
                    var fdt = Context.CreateNewFormatDTbyDocId(docID);
                    tab.FormatDT = fdt;
                });
            }
            finally
            {
                EndWaitCursor();
            }

            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Increments counters for the document in the active tab; other tab kinds record nothing.
        /// Products are bucketed by count. For example, 750 non-virtual FormatDT products fall in
        /// 500_999, and a count of 0 matches no bucket.
        /// </summary>
        private void DoPrcessedDocsMetrics()
        {
            if(tabs.SelectedItem is VFormatDTTabItem)
            {
                var fDt = (tabs.SelectedItem as VFormatDTTabItem).FormatDT;
                if(fDt.CombineSameProducts)
                    Metrics.Inc("dalretro_combine_same_products");
                // Virtual products are excluded for FormatDT, while the GoodsTS branch below
                // counts every product.
                var posCount = fDt.DocHeader.Products.Count(a => !a.IsVirtual);
                if(posCount >= 1 && posCount <= 49)
                    Metrics.Inc("dalretro_formatdt_processed_1_49");
                else if(posCount >= 50 && posCount <= 99)
                    Metrics.Inc("dalretro_formatdt_processed_50_99");
                else if(posCount >= 100 && posCount <= 499)
                    Metrics.Inc("dalretro_formatdt_processed_100_499");
                else if(posCount >= 500 && posCount <= 999)
                    Metrics.Inc("dalretro_formatdt_processed_500_999");
                else if(posCount >= 1000 && posCount <= 1999)
                    Metrics.Inc("dalretro_formatdt_processed_1000_1999");
                else if(posCount >= 2000 && posCount <= 2999)
                    Metrics.Inc("dalretro_formatdt_processed_2000_2999");
                else if(posCount >= 3000 && posCount <= 4999)
                    Metrics.Inc("dalretro_formatdt_processed_3000_4999");
                else if(posCount >= 5000 && posCount <= 9999)
                    Metrics.Inc("dalretro_formatdt_processed_5000_9999");
                else if(posCount >= 10000)
                    Metrics.Inc("dalretro_formatdt_processed_10000_max");
                // UnGroup and None share one counter. A grouping value not listed here records no
                // grouping metric.
                switch(fDt.GroupingType)
                {
                    case Domain.Enum.FormatDTGroupType.UnGroup:
                    case Domain.Enum.FormatDTGroupType.None:
                        Metrics.Inc("dalretro_formatdt_ungroup");
                        break;
                    case Domain.Enum.FormatDTGroupType.Tnved:
                        Metrics.Inc("dalretro_formatdt_group_tnved");
                        break;
                    case Domain.Enum.FormatDTGroupType.TnvedAndAnnex1:
                        Metrics.Inc("dalretro_formatdt_group_tnved_annex1");
                        break;
                    case Domain.Enum.FormatDTGroupType.UseGroupAttribute:
                        Metrics.Inc("dalretro_formatdt_group_attr");
                        break;
                    case Domain.Enum.FormatDTGroupType.UseGroupAttributeAndAnnex1:
                        Metrics.Inc("dalretro_formatdt_group_attr_annex1");
                        break;
                    case Domain.Enum.FormatDTGroupType.WriteOffGroup:
                        Metrics.Inc("dalretro_formatdt_group_write_off");
                        break;
                }
            }
            else if(tabs.SelectedItem is VGoodsTSTabItem)
            {
                var posCount = (tabs.SelectedItem as VGoodsTSTabItem).GoodsTS.DocHeader.Products.Count;
                if(posCount >= 1 && posCount <= 49)
                    Metrics.Inc("dalretro_goodsts_processed_1_49");
                else if(posCount >= 50 && posCount <= 99)
                    Metrics.Inc("dalretro_goodsts_processed_50_99");
                else if(posCount >= 100 && posCount <= 499)
                    Metrics.Inc("dalretro_goodsts_processed_100_499");
                else if(posCount >= 500 && posCount <= 999)
                    Metrics.Inc("dalretro_goodsts_processed_500_999");
                else if(posCount >= 1000 && posCount <= 1999)
                    Metrics.Inc("dalretro_goodsts_processed_1000_1999");
                else if(posCount >= 2000 && posCount <= 2999)
                    Metrics.Inc("dalretro_goodsts_processed_2000_2999");
                else if(posCount >= 3000 && posCount <= 4999)
                    Metrics.Inc("dalretro_goodsts_processed_3000_4999");
                else if(posCount >= 5000 && posCount <= 9999)
                    Metrics.Inc("dalretro_goodsts_processed_5000_9999");
                else if(posCount >= 10000)
                    Metrics.Inc("dalretro_goodsts_processed_10000_max");
            }
        }

        /// <summary>
        /// Ctrl is read before any dialog can change the keyboard state. The equality test means
        /// only Ctrl alone counts, so Ctrl+Shift does not open the timing log.
        /// </summary>
        private void bExportSe1_ItemClick_1(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            var ctrlPressed = Keyboard.Modifiers == ModifierKeys.Control;
            SaveFocusedElement();
            VFormatDTDocument vFormatDT = null;
            Domain.Models.Documents.FormatDt formatDT = null;
            ErrorsNavigator errorsNavigator = null;
            Domain.Models.Documents.FSExpense fsExpense = null;
            ExportDocType exportType;
            Domain.Models.Documents.ExpressDT expressDT = null;

            // The three tab kinds fill different locals. An FSExpense tab exports its embedded
            // FormatDt through its own view and error navigator. Any other tab throws, which also
            // keeps exportType definitely assigned.
            if(tabs.SelectedItem is VFormatDTTabItem)
            {
                var tab = (VFormatDTTabItem)tabs.SelectedItem;
                vFormatDT = tab.VFormatDTDocument;
                formatDT = tab.FormatDT;
                errorsNavigator = tab.ErrorsNavigator;
                exportType = ExportDocType.FormatDT;
            }
            else if(tabs.SelectedItem is VFSExpenseTabItem)
            {
                var tab = (VFSExpenseTabItem)tabs.SelectedItem;
                vFormatDT = tab.VFormatDT;
                formatDT = tab.FSExpense.FormatDt;
                errorsNavigator = tab.ErrorsNavigatorDT;
                fsExpense = tab.FSExpense;
                exportType = ExportDocType.ExpenseDT;
            }
            else if(tabs.SelectedItem is VExpressDTTabItem)
            {
                var tab = (VExpressDTTabItem)tabs.SelectedItem;
                expressDT = tab.ExpressDT;
                errorsNavigator = tab.ErrorsNavigator;
                exportType = ExportDocType.ExpressDT;
            }
            else
                throw new Exception("Активная вкладка не является спецификацией \"Экспорт в ДТ\".");

            // A number of 0 marks an unsaved document. When expressDT is null its side evaluates
            // to null rather than 0, so each side tests only the document that was set. Declining
            // the save cancels the export.
            if(formatDT?.DocHeader?.Number == 0 || expressDT?.Header1.Number == 0)
            {
                if(DXMessageBox.Show(WindowHelper.GetWindow(this), "Для формирования файла для ДТ, необходимо сохранить документ. Сохранить документ?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    var timerId = TimeLogger.Start();
                    switch(exportType)
                    {
                        case ExportDocType.FormatDT:
                            SaveFormatDT();
                            break;
                        case ExportDocType.ExpenseDT:
                            SaveFSExpense();
                            break;
                        case ExportDocType.ExpressDT:
                            SaveExpressDT();
                            break;
                    }
                    // Every save kind is logged under the same "SaveFormatDT" entry in the "dt"
                    // log.
                    TimeLogger.Stop(timerId, "dt", "SaveFormatDT");
                }
                else
                    return;
            }

            if(formatDT != null)
            {
                // The per-file product limit comes from user settings. GetDeclension picks the
                // noun form that matches the number for the warning text.
                var itemsMaxCount = Context.SessionManager.UserSettingsManager.FileDTSettings.MaxCountProductsDT;
                var itemsCount = StringHelper.GetDeclension(itemsMaxCount, "товар", "товара", "товаров");

                var timerId = TimeLogger.Start();
                // The products come from the view's active grid rather than from the document
                // itself, so their count and order are what the grid returns. The call is timed
                // into the "dt" log shown on Ctrl.
                var dtProducts = vFormatDT.GetActiveGridControl().GetSortedParentProducts();
                TimeLogger.Stop(timerId, "dt", "GetSortedParentProducts");
                // A count equal to the limit does not prompt. Only a count above it asks, and
                // answering No cancels the export.
                if(dtProducts.Count > itemsMaxCount && DXMessageBox.Show(WindowHelper.GetWindow(this), $"Для декларации более {itemsMaxCount} {itemsCount}, будет создано несколько файлов для ДТ.", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;

                SaveDTFile(formatDT, errorsNavigator, dtProducts, itemsMaxCount, fsExpense);
                Metrics.Inc("dalretro_formatdt_savedtfile");
                // The metrics read tabs.SelectedItem again, so an FSExpense export records no
                // processed-count or grouping metrics.
                DoPrcessedDocsMetrics();
                if(ctrlPressed)
                {
                    // The window shows the entries gathered under the "dt" log, including the
                    // timings taken above.
                    var wnd = new ReportLogWindow(TimeLogger.GetLog("dt"));
                    wnd.ShowDialog();
                }
            }
            else if(expressDT != null)
            {
                // The express DT limit is a separate setting. The warning compares it with
                // Header2.ProductCount, while SaveExpressDTFile splits by Items2.Count.
                int itemsMaxCount = Context.SessionManager.UserSettingsManager.FileDTSettings.MaxCountProductsExpressDT;
                var itemsMaxCountStr = StringHelper.GetDeclension(itemsMaxCount, "товар", "товара", "товаров");
                if(expressDT.Header2.ProductCount > itemsMaxCount && DXMessageBox.Show(WindowHelper.GetWindow(this), $"Для ДТЭГ более {itemsMaxCount} {itemsMaxCountStr}, будет создано несколько файлов для ДТЭГ.", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
                SaveExpressDTFile(expressDT, errorsNavigator, itemsMaxCount);
                Metrics.Inc("dalretro_expressdt_savedtfile");
                if(ctrlPressed)
                {
                    var wnd = new ReportLogWindow(TimeLogger.GetLog("dt"));
                    wnd.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Writes an express DT as one XML file, or as several when Items2 exceeds maxProducts. If
        /// OpenFLK returns false for the document and its warning count, the method returns before
        /// the save dialog opens. The only caller shown passes maxProducts explicitly.
        /// </summary>
        private void SaveExpressDTFile(Domain.Models.Documents.ExpressDT expressDT, ErrorsNavigator errorsNavigator, int maxProducts = 500)
        {
            if(!OpenFLK(expressDT, errorsNavigator.WarningsCount))
                return;

            var sfd = new SaveFileDialog
            {
                FileName = Context.GetExpressDTFileName(expressDT),
                Filter = "*.xml|*.xml"
            };

            // ShowDialog returns a nullable bool, so a cancelled or dismissed dialog writes
            // nothing.
            if(sfd.ShowDialog(WindowHelper.GetWindow(this)) == true)
            {
                BeginWaitCursor();
                try
                {
                    // Starting and stopping the timer at once adds an almost-zero "Postprocessing"
                    // entry to the "dt" log.
                    TimeLogger.Stop(TimeLogger.Start(), "dt", "Postprocessing");
                    if(expressDT.Items2.Count > maxProducts)
                    {
                        // Items are cut into chunks of maxProducts in Items2 order, and each full
                        // chunk is written at once under a numbered name. For example, with
                        // maxProducts 500 and 1200 items, withPostfix is true (1200 >= 1000), and
                        // files 1 and 2 get 500 items each.
                        var withPostfix = expressDT.Items2.Count >= maxProducts * 2;
                        List<Domain.Models.Documents.Product> products = new List<Domain.Models.Documents.Product>();

                        int i = 0;
                        foreach(var product in expressDT.Items2)
                        {
                            products.Add(product);
                            if(products.Count == maxProducts)
                            {
                                ++i;
                                AppServices.Grouping.ExpressDTElCopyBuilder.Build(expressDT, GetDtFileName(sfd.FileName, products.Count, withPostfix, i), products);
                                products.Clear();
                            }
                        }

                        // The leftover chunk is written last with the next index. In the 1200-item
                        // example, 200 remain, withPostfix becomes false because 200 is not 500,
                        // and file 3 is written. With 700 items, withPostfix is false from the
                        // start, and files 1 (500 items) and 2 (200 items) are written.
                        if(products.Count > 0)
                        {
                            if(withPostfix)
                                withPostfix = products.Count == maxProducts;
                            ++i;
                            AppServices.Grouping.ExpressDTElCopyBuilder.Build(expressDT, GetDtFileName(sfd.FileName, products.Count, withPostfix, i), products);
                        }
                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файлы сохранены.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        // At or below the limit, the file name chosen in the dialog is used
                        // unchanged, and every item goes into one file.
                        AppServices.Grouping.ExpressDTElCopyBuilder.Build(expressDT, sfd.FileName, expressDT.Items2.ToList());
                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Файл сохранен.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                finally
                {
                    EndWaitCursor();
                }
            }
        }
    }
}
