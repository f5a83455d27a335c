/*
 * Keeps the ribbon window's editing buttons, keyboard shortcuts and document lists in step with
 * the selected document tab. The IsReadOnly setter enables or disables the ribbon's save, add,
 * delete and service buttons. OnPreviewKeyDown reads the same flag and sends Ctrl shortcuts either
 * to the button handler for the selected tab's type or to the active products editor's clipboard
 * and cell-clearing operations. RefreshDocumentsManager loads each document kind from Context into
 * new collections and hands them to vDocumentsManager, reading that manager's FormatDT date range
 * as a filter; RefreshDocumentsFormatDT repeats only the FormatDT part. The Show/Hide methods and
 * CheckAndApplyMarkingMode decide which ribbon pages and buttons are visible and which page is
 * selected.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Components;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Components.FreeStoreComponents;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DALRETRO
{
    public partial class VRibbon
    {
        /// <summary>
        /// Backing flag for IsReadOnly. OnPreviewKeyDown reads it directly to block editing
        /// shortcuts, so writing the field instead of the property would change shortcut behaviour
        /// without updating any button.
        /// </summary>
        private bool isReadOnly = false;

        /// <summary>
        /// Read-only mode for the whole ribbon. Setting it toggles only IsEnabled, never IsVisible.
        /// Setting it to false re-enables every listed button, whatever enabled state it had
        /// before.
        /// </summary>
        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                // The field must be assigned first, because the later lines read isReadOnly rather
                // than value and would otherwise use the previous mode.
                isReadOnly = value;

                // Document-level delete and save buttons for each document kind. Each button is
                // enabled exactly when the ribbon is not read-only.
                bDeleteSpecification.IsEnabled = !value;
                bDeleteFormatDT.IsEnabled = !value;
                bDeleteGoodsTS.IsEnabled = !value;
                bDeleteNomenclature.IsEnabled = !value;
                biDeleteExpressDT.IsEnabled = !value;
                bDeletePurchaseInvoice.IsEnabled = !value;
                bDeletePurchaseInvoicePT.IsEnabled = !value;
                bDeleteExpenseInvoice.IsEnabled = !value;
                bDeleteFSReceipt.IsEnabled = !value;
                bDeleteFSExpense.IsEnabled = !value;
                bDeleteCSReceipt.IsEnabled = !value;
                bSaveFormatDT.IsEnabled = !value;
                bSaveSpecification.IsEnabled = !value;
                bSaveGoodsTS.IsEnabled = !value;
                bSaveNomenclature.IsEnabled = !value;
                bSaveExpressDT.IsEnabled = !value;
                bSavePurchaseInvoice.IsEnabled = !value;
                bSavePurchaseInvoicePT.IsEnabled = !value;
                bSaveExpenseInvoice.IsEnabled = !value;
                bSaveFSReceipt.IsEnabled = !value;
                bSaveCSReceipt.IsEnabled = !value;

                // Add-row buttons in each document's product grid. When read-only, the Ctrl+N
                // shortcut is also blocked in OnPreviewKeyDown.
                bAddSpecificationProduct.IsEnabled = !value;
                bAddFormatDTProduct.IsEnabled = !value;
                bAddGoodsTSProduct.IsEnabled = !value;
                bAddNomenclatureProduct.IsEnabled = !value;
                bAddExpressDTProduct.IsEnabled = !value;
                bAddPurchaseInvoiceProduct.IsEnabled = !value;
                bAddPurchaseInvoicePTProduct.IsEnabled = !value;
                bAddExpenseInvoiceProduct.IsEnabled = !value;
                bAddFSReceiptProduct.IsEnabled = !value;
                bAddFSExpenseProduct.IsEnabled = !value;
                bAddCSReceiptProduct.IsEnabled = !value;

                // Delete-row buttons in each document's product grid. The matching Ctrl+Delete
                // shortcut is also gated on isReadOnly.
                bDeleteSpecificationProduct.IsEnabled = !value;
                bDeleteFormatDTProduct.IsEnabled = !value;
                bDeleteGoodsTSProduct.IsEnabled = !value;
                bDeleteNomenclatureProduct.IsEnabled = !value;
                bDeleteExpressDTProduct.IsEnabled = !value;
                bDeletePurchaseInvoiceProduct.IsEnabled = !value;
                bDeletePurchaseInvoicePTProduct.IsEnabled = !value;
                bDeleteExpenseInvoiceProduct.IsEnabled = !value;
                bDeleteFSReceiptProduct.IsEnabled = !value;
                bDeleteFSExpenseProduct.IsEnabled = !value;
                bDeleteCSReceiptProduct.IsEnabled = !value;

                // Import, payments, product documents, find-and-replace and the calculated-field
                // tools all modify data, so they follow the same rule.
                bImport.IsEnabled = !value;
                bPayments.IsEnabled = !value;
                bProductDocuments.IsEnabled = !value;
                bFindAndReplace.IsEnabled = !value;

                bCalculatedFields.IsEnabled = !value;
                bCalculatedSchemas.IsEnabled = !value;
                bCalculatedSaveSchema.IsEnabled = !value;

                // isReadOnly already holds value at this point, so these lines give the same
                // result as the lines above that use !value.
                bCalculatedSaveSchemaFile.IsEnabled = !isReadOnly;
                bCalculatedOpenSchemaFile.IsEnabled = !isReadOnly;
                bExportSbuh.IsEnabled = !isReadOnly;

                bExecCostCalc.IsEnabled = !isReadOnly;
                bCalcTariffRateAttribute.IsEnabled = !isReadOnly;
                bSyncProductCatalog.IsEnabled = !isReadOnly;

                bCSExpenseLoadData.IsEnabled = !isReadOnly;
                bCSExpenseRecalc.IsEnabled = !isReadOnly;

                bAddAddExpenses.IsEnabled = !isReadOnly;
            }
        }

        /// <summary>
        /// Window-wide shortcut router. It runs in the preview (tunnelling) phase, so it sees keys
        /// before the focused control does. It picks the first branch whose key and modifier test
        /// matches. Modifiers are compared with ==, so Ctrl+Shift+N matches none of the Ctrl+N
        /// tests. Once a branch is entered, base.OnPreviewKeyDown is not called, even when
        /// e.Handled stays false.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Ctrl+N adds a product row on the selected tab by calling that tab's ribbon button
            // handler. The handlers receive null sender and args, so they must not rely on either.
            // Tab types without an entry here ignore the key.
            if (!isReadOnly && e.Key == Key.N && (e.KeyboardDevice.Modifiers == ModifierKeys.Control))
            {
                if (tabs.SelectedItem is VSpecificationTabItem)
                {
                    bAddSpecificationProduct_ItemClick_1(null, null);
                }
                else if (tabs.SelectedItem is VFormatDTTabItem)
                {
                    bAddFormatDTProduct_ItemClick_1(null, null);
                }
                else if (tabs.SelectedItem is VGoodsTSTabItem)
                {
                    bAddGoodsTSProduct_ItemClick_1(null, null);
                }
                else if (tabs.SelectedItem is VNomenclatureTabItem)
                {
                    bAddNomenclatureProduct_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VExpressDTTabItem)
                {
                    bAddExpressDTProduct_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VPurchaseInvoiceTabItem)
                {
                    bAddPurchaseInvoiceProduct_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VPurchaseInvoicePTTabItem)
                {
                    bAddPurchaseInvoicePTProduct_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VExpenseInvoiceTabItem)
                {
                    bAddExpenseInvoiceProduct_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VFSReceiptTabItem)
                {
                    bAddFSReceiptProduct_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VFSExpenseTabItem)
                {
                    bAddFSExpenseProduct_ItemClick(null, null);
                }
            }
            else if (!isReadOnly && e.Key == Key.Delete && (e.KeyboardDevice.Modifiers == ModifierKeys.Control))
            {
                if (tabs.SelectedItem is VSpecificationTabItem)
                {
                    bDeleteSpecificationProduct_ItemClick_1(null, null);
                }
                else if (tabs.SelectedItem is VFormatDTTabItem)
                {
                    bDeleteFormatDTProduct_ItemClick_1(null, null);
                }
                else if (tabs.SelectedItem is VGoodsTSTabItem)
                {
                    bDeleteGoodsTSProduct_ItemClick_1(null, null);
                }
                else if (tabs.SelectedItem is VNomenclatureTabItem)
                {
                    bDeleteNomenclatureProduct_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VExpressDTTabItem)
                {
                    bDeleteExpressDTProduct_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VPurchaseInvoiceTabItem)
                {
                    bDeletePurchaseInvoiceProduct_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VPurchaseInvoicePTTabItem)
                {
                    bDeletePurchaseInvoicePTProduct_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VExpenseInvoiceTabItem)
                {
                    bDeleteExpenseInvoiceProduct_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VFSReceiptTabItem)
                {
                    bDeleteFSReceiptProduct_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VFSExpenseTabItem)
                {
                    bDeleteFSExpenseProduct_ItemClick(null, null);
                }
            }
            else if (!isReadOnly && e.Key == Key.S && (e.KeyboardDevice.Modifiers == ModifierKeys.Control))
            {
                if (tabs.SelectedItem is VSpecificationTabItem)
                {
                    bSaveSpecification_ItemClick_1(null, null);
                }
                else if (tabs.SelectedItem is VFormatDTTabItem)
                {
                    bSaveFormatDT_ItemClick_1(null, null);
                }
                else if (tabs.SelectedItem is VGoodsTSTabItem)
                {
                    bSaveGoodsTS_ItemClick_1(null, null);
                }
                else if (tabs.SelectedItem is VNomenclatureTabItem)
                {
                    bSaveNomenclature_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VExpressDTTabItem)
                {
                    bSaveExpressDT_ItemClick(null, null);
                }
                else if (tabs.SelectedItem is VPurchaseInvoiceTabItem)
                {
                    biSavePurchaseInvoice_Click(null, null);
                }
                else if (tabs.SelectedItem is VPurchaseInvoicePTTabItem)
                {
                    biSavePurchaseInvoicePT_Click(null, null);
                }
                else if (tabs.SelectedItem is VExpenseInvoiceTabItem)
                {
                    biSaveExpenseInvoice_Click(null, null);
                }
                else if (tabs.SelectedItem is VFSReceiptTabItem)
                {
                    biSaveFSReceipt_Click(null, null);
                }
                else if (tabs.SelectedItem is VFSExpenseTabItem)
                {
                    biSaveFSExpense_Click(null, null);
                }
                else if (tabs.SelectedItem is VCSReceiptTabItem)
                {
                    biSaveCSReceipt_Click(null, null);
                }
                else if (tabs.SelectedItem is VskladGTDTabItem)
                {
                    biSaveVskladGTD_Click(null, null);
                }
            }
            else if (e.Key == Key.C && (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                     ||
                     e.Key == Key.Insert && (e.KeyboardDevice.Modifiers == ModifierKeys.Control))
            {
                // On the CS receipt tab the clipboard and cell shortcuts are skipped entirely. The
                // early return also skips the base handler.
                if (tabs.SelectedItem is VCSReceiptTabItem)
                    return;

                var editor = GetActiveProductsEditor();

                // The key is taken only when the grid holds keyboard focus and no in-place cell
                // editor is open. In that case the event is left unhandled and reaches the cell
                // editor as ordinary text editing. Copy also requires the view to be a TableView.
                if (editor != null && editor.grid.View.IsKeyboardFocusWithin && editor.grid.View.ActiveEditor == null
                    && editor.grid.View is TableView)
                {
                    // Products take priority over parameters: parameters are copied only when
                    // copying products is not allowed. If neither is allowed, e.Handled stays
                    // false.
                    if (editor.AllowCopyProducts())
                    {
                        editor.CopyProducts();
                        e.Handled = true;
                    }
                    else if (editor.AllowCopyParameters())
                    {
                        editor.CopyParameters();
                        e.Handled = true;
                    }
                }
            }
            else if (!isReadOnly && (e.Key == Key.X && (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                     ||
                     e.Key == Key.Delete && (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)))
            {
                if (tabs.SelectedItem is VCSReceiptTabItem)
                    return;

                var editor = GetActiveProductsEditor();

                if (editor != null && editor.grid.View.IsKeyboardFocusWithin && editor.grid.View.ActiveEditor == null)
                {
                    // Cut is gated by the copy permission checks, with the same priority of
                    // products over parameters. Unlike copy, it does not require a TableView.
                    if (editor.AllowCopyProducts())
                    {
                        editor.CutProducts();
                        e.Handled = true;
                    }
                    else if (editor.AllowCopyParameters())
                    {
                        editor.CutParameters();
                        e.Handled = true;
                    }
                }
            }
            else if (!isReadOnly && (e.Key == Key.V && (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                     ||
                     e.Key == Key.Insert && (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)))
            {
                if (tabs.SelectedItem is VCSReceiptTabItem)
                    return;

                var editor = GetActiveProductsEditor();

                if (editor != null && editor.grid.View.IsKeyboardFocusWithin && editor.grid.View.ActiveEditor == null)
                {
                    if (editor.AllowPasteProducts())
                    {
                        editor.PasteProducts();
                        e.Handled = true;
                    }
                    else if (editor.AllowPasteParameters())
                    {
                        editor.PasteParameters();
                        e.Handled = true;
                    }
                }
            }
            else if (!isReadOnly && e.Key == Key.Delete)
            {
                if (tabs.SelectedItem is VCSReceiptTabItem)
                    return;

                var editor = GetActiveProductsEditor();
                if (editor != null && editor.grid.View.IsKeyboardFocusWithin && editor.grid.View.ActiveEditor == null)
                {
                    // Clears cell contents rather than removing rows. Row removal is done by
                    // Ctrl+Delete.
                    editor.ClearSelectedCells();
                    e.Handled = true;
                }
            }
            else
            {
                // Reached only when no branch condition matched, for example any key while
                // read-only other than Ctrl+C or Ctrl+Insert.
                base.OnPreviewKeyDown(e);
            }
        }

        /// <summary>
        /// Rebuilds every document list shown by vDocumentsManager from Context. Each list skips
        /// documents whose header is marked deleted, and each is a new collection assigned to the
        /// manager, so bound views receive new instances rather than in-place changes.
        /// vDocumentsManager's FormatDT start and stop dates must be set before calling.
        /// </summary>
        private void RefreshDocumentsManager()
        {
            var specificDocuments = new ObservableCollection<DocumentInfoView>();
            // ToList materializes the query before rows are added to the ObservableCollection, so
            // each add does not re-run the query.
            Context
                .AllSpecifications(doc => doc.DocHeader.IsDeleted == false)
                .ToList()
                .ForEach(i => specificDocuments.Add(new DocumentInfoView(i)));

            var formatDTDocuments = new ObservableCollection<DocumentInfoView>();
            // The date range is inclusive at both ends. Documents with DocTypeInt 9 or 12 are left
            // out. DocTypeInt 12 documents appear instead in the CS expense list built below,
            // while DocTypeInt 9 documents appear in no list built here.
            Context
                .AllFormatDTs(doc => doc.DocHeader.IsDeleted == false &&
                                     doc.DocHeader.DocTypeInt != 9 &&
                                     doc.DocHeader.DocTypeInt != 12 &&
                                     doc.DocHeader.EventDate >= vDocumentsManager.StartDateFormatDT &&
                                     doc.DocHeader.EventDate <= vDocumentsManager.StopDateFormatDT)
                .ToList()
                .ForEach(i => formatDTDocuments.Add(new DocumentInfoView(i)));

            var goodsNomenclatures = new ObservableCollection<DocumentInfoView>();
            Context
                .AllNomenclatures(doc => doc.DocHeader.IsDeleted == false)
                .ToList()
                .ForEach(i => goodsNomenclatures.Add(new DocumentInfoView(i)));

            var goodsExpressDT = new ObservableCollection<DocumentInfoView>();
            // ExpressDT documents have two headers. A document is listed only if neither header is
            // marked deleted.
            Context
                .AllExpressDT(doc => doc.Header1.IsDeleted == false && doc.Header2.IsDeleted == false)
                .ToList()
                .ForEach(i => goodsExpressDT.Add(new DocumentInfoView(i)));

            var purchaseInvoiceDocuments = new ObservableCollection<DocumentInfoView>();
            Context
                .AllPurchaseInvoice(doc => doc.DocHeader.IsDeleted == false)
                .ToList()
                .ForEach(i => purchaseInvoiceDocuments.Add(new DocumentInfoView(i)));

            var purchaseInvoicePTDocuments = new ObservableCollection<DocumentInfoView>();
            Context
                .AllPurchaseInvoicePT(doc => doc.DocHeader.IsDeleted == false)
                .ToList()
                .ForEach(i => purchaseInvoicePTDocuments.Add(new DocumentInfoView(i)));

            var expenseInvoiceDocuments = new ObservableCollection<DocumentInfoView>();
            Context
                .AllExpenseInvoice(doc => doc.DocHeader.IsDeleted == false)
                .ToList()
                .ForEach(i => expenseInvoiceDocuments.Add(new DocumentInfoView(i)));

            var fsReceiptDocuments = new ObservableCollection<DocumentInfoView>();
            // FS receipts are split by ReceiptType: null or 0 go to this list, and 1 goes to the
            // next. Any other value, such as 2, lands in neither list.
            Context
                .AllFSReceipt(doc => doc.DocHeader.IsDeleted == false && (!doc.ReceiptType.HasValue || doc.ReceiptType.Value == 0))
                .ToList()
                .ForEach(i => fsReceiptDocuments.Add(new DocumentInfoView(i)));

            var fsReceipt77Documents = new ObservableCollection<DocumentInfoView>();
            Context
                .AllFSReceipt(doc => doc.DocHeader.IsDeleted == false && doc.ReceiptType.HasValue && doc.ReceiptType.Value == 1)
                .ToList()
                .ForEach(i => fsReceipt77Documents.Add(new DocumentInfoView(i)));

            var fsExpenseDocuments = new ObservableCollection<DocumentInfoView>();
            Context
                .AllFSExpense(doc => doc.DocHeader.IsDeleted == false)
                .ToList()
                .ForEach(i => fsExpenseDocuments.Add(new DocumentInfoView(i)));

            var csReceiptDocuments = new ObservableCollection<DocumentInfoView>();
            Context
                .AllCSReceipt(doc => doc.DocHeader.IsDeleted == false)
                .ToList()
                .ForEach(i => csReceiptDocuments.Add(new DocumentInfoView(i)));

            var csExpenseDocuments = new ObservableCollection<DocumentInfoView>();
            // CS expense documents are FormatDT records with DocTypeInt 12. Unlike the FormatDT
            // list, they are not filtered by the date range, so they stay visible when the range
            // changes.
            Context
                .AllFormatDTs(doc => doc.DocHeader.IsDeleted == false &&
                                     doc.DocHeader.DocTypeInt == 12)
                .ToList()
                .ForEach(i => csExpenseDocuments.Add(new DocumentInfoView(i)));

            // All documents are the base specifications and the FormatDT list above.
            var allDocuments = new ObservableCollection<DocumentInfoView>(specificDocuments.Concat(formatDTDocuments));

            // Setting each property replaces the manager's collection. The new AllDocuments list
            // holds specifications first, then FormatDT documents, in the order built above.
            vDocumentsManager.SpecificDocuments = specificDocuments;
            vDocumentsManager.FormatDTDocuments = formatDTDocuments;
            vDocumentsManager.NomenclatureDocuments = goodsNomenclatures;
            vDocumentsManager.ExpressDTDocuments = goodsExpressDT;
            vDocumentsManager.PurchaseInvoiceDocuments = purchaseInvoiceDocuments;
            vDocumentsManager.PurchaseInvoicePTDocuments = purchaseInvoicePTDocuments;
            vDocumentsManager.ExpenseInvoiceDocuments = expenseInvoiceDocuments;
            vDocumentsManager.FSReceiptDocuments = fsReceiptDocuments;
            vDocumentsManager.FSReceipt77Documents = fsReceipt77Documents;
            vDocumentsManager.FSExpenseDocuments = fsExpenseDocuments;
            vDocumentsManager.CSReceiptDocuments = csReceiptDocuments;
            vDocumentsManager.CSExpenseDocuments = csExpenseDocuments;
            vDocumentsManager.AllDocuments = allDocuments;
        }

        /// <summary>
        /// Refreshes only the FormatDT list, for cases where the date range changed but nothing
        /// else needs reloading. Its filter must match the FormatDT filter in
        /// RefreshDocumentsManager, or the two refresh paths will disagree.
        /// </summary>
        private void RefreshDocumentsFormatDT()
        {
            var formatDTDocuments = new ObservableCollection<DocumentInfoView>();
            Context
                .AllFormatDTs(doc => doc.DocHeader.IsDeleted == false &&
                                     doc.DocHeader.DocTypeInt != 9 &&
                                     doc.DocHeader.DocTypeInt != 12 &&
                                     doc.DocHeader.EventDate >= vDocumentsManager.StartDateFormatDT &&
                                     doc.DocHeader.EventDate <= vDocumentsManager.StopDateFormatDT)
                .ToList()
                .ForEach(i => formatDTDocuments.Add(new DocumentInfoView(i)));

            // Only FormatDTDocuments is replaced. AllDocuments keeps the FormatDT entries from the
            // last full refresh.
            vDocumentsManager.FormatDTDocuments = formatDTDocuments;
        }

        /// <summary>
        /// Shows the specification ribbon pages and switches the ribbon to the document page. The
        /// toolbar save button is always made visible, but it is enabled only when the license
        /// allows writing specification documents.
        /// </summary>
        public void ShowSpecificDocumentPages()
        {
            bToolbarSaveSpecification.IsVisible = true;
            bToolbarSaveSpecification.IsEnabled = Context.AllowLic(LicItem.addDocSpecification, LicOper.Write);
            pageSpecificationDocument.IsVisible = true;
            pageSpecificationService.IsVisible = true;
            pageSpecificationReports.IsVisible = true;
            bPayments.IsVisible = true;
            ribbon.SelectedPage = pageSpecificationDocument;
        }

        /// <summary>
        /// Hides the toolbar save button and the three specification pages. Other buttons that
        /// ShowSpecificDocumentPages made visible, such as bPayments, keep their visibility.
        /// </summary>
        public void HideSpecificDocumentPages()
        {
            bToolbarSaveSpecification.IsVisible = false;
            pageSpecificationDocument.IsVisible = false;
            pageSpecificationService.IsVisible = false;
            pageSpecificationReports.IsVisible = false;
        }

        /// <summary>
        /// Shows the FormatDT pages for a plain FormatDT, FS expense or CS expense document.
        /// isFSExpense picks which toolbar save button appears; both buttons are gated by the same
        /// addDocFormatDT write license.
        /// </summary>
        public void ShowFormatDTPages(bool isFSExpense = false, bool isCSExpense = false)
        {
            if (isFSExpense)
            {
                bToolbarSaveFSExpense.IsVisible = true;
                bToolbarSaveFSExpense.IsEnabled = Context.AllowLic(LicItem.addDocFormatDT, LicOper.Write);
            }
            else
            {
                bToolbarSaveFormatDT.IsVisible = true;
                bToolbarSaveFormatDT.IsEnabled = Context.AllowLic(LicItem.addDocFormatDT, LicOper.Write);
            }
            pageFormatDTDocument.IsVisible = true;
            pageFormatDTService.IsVisible = true;
            pageFormatDTReports.IsVisible = true;
            bSyncProductCatalog.IsVisible = true;
            bProductDocuments.IsVisible = true;
            bPayments.IsVisible = true;

            // When isCSExpense is true, only the load and recalc buttons are shown, and the
            // remaining CS-related buttons keep whatever visibility they already had. Otherwise
            // the whole group is hidden, so it does not carry over from a previously shown CS
            // expense.
            if (isCSExpense)
            {
                bCSExpenseLoadData.IsVisible = true;
                bCSExpenseRecalc.IsVisible = true;
            }
            else
            {
                bCSExpenseLoadData.IsVisible = false;
                bCSExpenseRecalc.IsVisible = false;
                bCSExpensePoolStack.IsVisible = false;
                bCSExpenseUnPoolStack.IsVisible = false;
                bCSExpenseAttachDt.IsVisible = false;
                bReserveExpense.IsVisible = false;
                bUnreserveExpense.IsVisible = false;
                bPickUpDT.IsVisible = false;
                bSplitDocument.IsVisible = false;
                bSyncMnrProductComplianceCatalog.IsVisible = false;
            }

            // The document page is selected last, after all visibility changes, so the selection
            // targets a page that is already visible.
            ribbon.SelectedPage = pageFormatDTDocument;
        }

        /// <summary>
        /// Hides the FormatDT save button and pages. The FS expense save button and the service
        /// buttons shown by ShowFormatDTPages are not touched here.
        /// </summary>
        public void HideFormatDTPages()
        {
            bToolbarSaveFormatDT.IsVisible = false;
            pageFormatDTDocument.IsVisible = false;
            pageFormatDTService.IsVisible = false;
            pageFormatDTReports.IsVisible = false;
        }

        /// <summary>
        /// Switches the ribbon to the marking or containers page when one of those editors is
        /// active, and returns true in that case. Otherwise it hides both pages, returns false and
        /// leaves all other pages as they were.
        /// </summary>
        public bool CheckAndApplyMarkingMode()
        {
            VMarkingEditor markingEditor = GetActiveMarkingEditor();
            VContainersEditor containersEditor = GetActiveContainersEditor();

            if (markingEditor != null || containersEditor != null)
            {
                // FormatDT and FS expense pages are hidden first, so that only the marking or
                // containers page remains among them.
                HideFormatDTPages();
                HideFSExpensePages();
                pageMarkingDocument.IsVisible = markingEditor != null;
                pageContainersDocument.IsVisible = containersEditor != null;
                // When both editors are active, both pages are shown and the marking page is
                // selected.
                ribbon.SelectedPage = markingEditor != null ? pageMarkingDocument : pageContainersDocument;
                return true;
            }
            else
            {
                pageMarkingDocument.IsVisible = false;
                pageContainersDocument.IsVisible = false;
                return false;
            }
        }
    }
}
