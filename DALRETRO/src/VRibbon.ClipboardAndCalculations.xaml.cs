/*
 * Handles the ribbon and main-menu commands of the VRibbon control: it opens or copies documents
 * picked in the documents manager window, saves, deletes or closes the active document, routes
 * clipboard commands to the products editor of the active tab, runs the product catalog sync
 * dialog, starts DT generation and cost calculation, and shows the product information window.
 * Nearly every handler first works out what the selected item of tabs is, because the same button
 * acts on different document editors depending on the tab type. The handlers share the fields
 * tabs, mainMenu, vDocumentsManager and documentsManagerWindow. documentsManagerWindow is set to
 * null when the manager is closed, while the picked document is still read from vDocumentsManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Components.FreeStoreComponents;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.ProductCatalog;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Grouping;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Spr;
using System.Linq.Expressions;
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using DALRETRO.Domain.Catalog;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Catalog.Internal;
using System.Runtime.ConstrainedExecution;
using static DALRETRO.AppServices.Context;
using DALRETRO.AppServices.ErrorsNavigator.ErrorsInfo;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for VRibbon.xaml
    /// </summary>
    public partial class VRibbon : UserControl
    {
        #region Закрытие документов

        /// <summary>
        /// Closes the manager, then looks for an already open VFSReceiptTabItem whose FSReceipt.ID
        /// equals the picked document's ID. If one is found, that tab is activated and no second
        /// tab is opened. Otherwise OpenFSReceipt creates a new one. The cast of SelectedDocument
        /// to FSReceipt throws if the picked document is of another type. Inside the loop this cast
        /// runs only once a receipt tab is found.
        /// </summary>
        private void VDocumentsManager_ButtonOpenFSReceiptClick(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            foreach (DXTabItem tabItem in tabs.Items)
            {
                if (tabItem is DALRETRO.Components.FreeStoreComponents.VFSReceiptTabItem)
                {
                    if (((DALRETRO.Components.FreeStoreComponents.VFSReceiptTabItem)tabItem)
                        .FSReceipt.ID.Equals(((DALRETRO.Domain.Models.Documents.FSReceipt)vDocumentsManager.SelectedDocument).ID))
                    {
                        tabs.SelectedItem = tabItem;
                        mainMenu.IsOpen = false;
                        return;
                    }
                }
            }

            OpenFSReceipt((DALRETRO.Domain.Models.Documents.FSReceipt)vDocumentsManager.SelectedDocument);
            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Has the same body as the FSReceipt handler above: it searches VFSReceiptTabItem tabs by
        /// FSReceipt ID and opens the document through OpenFSReceipt.
        /// </summary>
        private void VDocumentsManager_ButtonOpenFSReceipt77Click(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            foreach (DXTabItem tabItem in tabs.Items)
            {
                if (tabItem is DALRETRO.Components.FreeStoreComponents.VFSReceiptTabItem)
                {
                    if (((DALRETRO.Components.FreeStoreComponents.VFSReceiptTabItem)tabItem)
                        .FSReceipt.ID.Equals(((DALRETRO.Domain.Models.Documents.FSReceipt)vDocumentsManager.SelectedDocument).ID))
                    {
                        tabs.SelectedItem = tabItem;
                        mainMenu.IsOpen = false;
                        return;
                    }
                }
            }

            OpenFSReceipt((DALRETRO.Domain.Models.Documents.FSReceipt)vDocumentsManager.SelectedDocument);
            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Follows the same find-or-open pattern for FSExpense documents. It matches
        /// VFSExpenseTabItem tabs by FSExpense.ID and falls back to OpenFSExpense.
        /// </summary>
        private void VDocumentsManager_ButtonOpenFSExpenseClick(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            foreach (DXTabItem tabItem in tabs.Items)
            {
                if (tabItem is DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)
                {
                    if (((DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)tabItem)
                        .FSExpense.ID.Equals(((DALRETRO.Domain.Models.Documents.FSExpense)vDocumentsManager.SelectedDocument).ID))
                    {
                        tabs.SelectedItem = tabItem;
                        mainMenu.IsOpen = false;
                        return;
                    }
                }
            }

            OpenFSExpense((DALRETRO.Domain.Models.Documents.FSExpense)vDocumentsManager.SelectedDocument);
            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Follows the same find-or-open pattern for CSReceipt documents. It matches
        /// VCSReceiptTabItem tabs by CSReceipt.ID.
        /// </summary>
        private void VDocumentsManager_ButtonOpenCSReceiptClick(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            foreach (DXTabItem tabItem in tabs.Items)
            {
                if (tabItem is VCSReceiptTabItem)
                {
                    if (((VCSReceiptTabItem)tabItem)
                        .CSReceipt.ID.Equals(((DALRETRO.Domain.Models.Documents.CSReceipt)vDocumentsManager.SelectedDocument).ID))
                    {
                        tabs.SelectedItem = tabItem;
                        mainMenu.IsOpen = false;
                        return;
                    }
                }
            }

            OpenCSReceipt((DALRETRO.Domain.Models.Documents.CSReceipt)vDocumentsManager.SelectedDocument);
            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Although the handler is named for CS expenses, it treats the picked document as a
        /// FormatDt. It matches VFormatDTTabItem tabs by FormatDT.ID and opens the document through
        /// OpenFormatDT, so the cast throws for any other document type.
        /// </summary>
        private void VDocumentsManager_ButtonOpenCSExpenseClick(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            foreach (DXTabItem tabItem in tabs.Items)
            {
                if (tabItem is VFormatDTTabItem)
                {
                    if (((VFormatDTTabItem)tabItem)
                        .FormatDT.ID.Equals(((DALRETRO.Domain.Models.Documents.FormatDt)vDocumentsManager.SelectedDocument).ID))
                    {
                        tabs.SelectedItem = tabItem;
                        mainMenu.IsOpen = false;
                        return;
                    }
                }
            }

            OpenFormatDT((DALRETRO.Domain.Models.Documents.FormatDt)vDocumentsManager.SelectedDocument);
            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// The copy is made from the picked document before the manager window is closed. Unlike
        /// the open handlers, mainMenu is not closed here.
        /// </summary>
        private void VDocumentsManager_ButtonCreateCopyPurchaseInvoiceClick(object sender, EventArgs e)
        {
            CreatePurchaseInvoiceCopy((PurchaseInvoice)vDocumentsManager.SelectedDocument);
            CloseDocumentsManager();
        }
        /// <summary>
        /// Copies a PurchaseInvoicePT in the same order: the copy is created first, then the
        /// manager window is closed.
        /// </summary>
        private void VDocumentsManager_ButtonCreateCopyPurchaseInvoicePTClick(object sender, EventArgs e)
        {
            CreatePurchaseInvoicePTCopy((PurchaseInvoicePT)vDocumentsManager.SelectedDocument);
            CloseDocumentsManager();
        }

        /// <summary>
        /// Follows the find-or-open pattern for ExpenseInvoice documents. It matches
        /// VExpenseInvoiceTabItem tabs by ExpenseInvoice.ID.
        /// </summary>
        private void VDocumentsManager_ButtonOpenExpenseInvoiceClick(object sender, EventArgs e)
        {
            CloseDocumentsManager();

            foreach (DXTabItem tabItem in tabs.Items)
            {
                if (tabItem is VExpenseInvoiceTabItem)
                {
                    if (((VExpenseInvoiceTabItem)tabItem)
                        .ExpenseInvoice.ID.Equals(((DALRETRO.Domain.Models.Documents.ExpenseInvoice)vDocumentsManager.SelectedDocument).ID))
                    {
                        tabs.SelectedItem = tabItem;
                        mainMenu.IsOpen = false;
                        return;
                    }
                }
            }

            OpenExpenseInvoice((DALRETRO.Domain.Models.Documents.ExpenseInvoice)vDocumentsManager.SelectedDocument);
            mainMenu.IsOpen = false;
        }

        /// <summary>
        /// Copies the picked FSReceipt and then closes the manager window.
        /// </summary>
        private void VDocumentsManager_ButtonCreateCopyFSReceiptClick(object sender, EventArgs e)
        {
            CreateFSReceiptCopy((DALRETRO.Domain.Models.Documents.FSReceipt)vDocumentsManager.SelectedDocument);
            CloseDocumentsManager();
        }

        /// <summary>
        /// Does the same as the FSReceipt copy handler above, through CreateFSReceiptCopy.
        /// </summary>
        private void VDocumentsManager_ButtonCreateCopyFSReceipt77Click(object sender, EventArgs e)
        {
            CreateFSReceiptCopy((DALRETRO.Domain.Models.Documents.FSReceipt)vDocumentsManager.SelectedDocument);
            CloseDocumentsManager();
        }

        private void VDocumentsManager_ButtonCreateCopyFSExpenseClick(object sender, EventArgs e)
        {
            CreateFSExpenseCopy((DALRETRO.Domain.Models.Documents.FSExpense)vDocumentsManager.SelectedDocument);
            CloseDocumentsManager();
        }

        private void VDocumentsManager_ButtonCreateCopyExpenseInvoiceClick(object sender, EventArgs e)
        {
            CreateExpenseInvoiceCopy((DALRETRO.Domain.Models.Documents.ExpenseInvoice)vDocumentsManager.SelectedDocument);
            CloseDocumentsManager();
        }

        private void VDocumentsManager_ButtonCreateCopyCSReceiptClick(object sender, EventArgs e)
        {
            CreateCSReceiptCopy((DALRETRO.Domain.Models.Documents.CSReceipt)vDocumentsManager.SelectedDocument);
            CloseDocumentsManager();
        }

        /// <summary>
        /// Here the window is closed before the copy. That works because the selection is read from
        /// the vDocumentsManager field, not from documentsManagerWindow, which is already null at
        /// that point.
        /// </summary>
        private void VDocumentsManager_ButtonCreateCopyCSExpenseClick(object sender, EventArgs e)
        {
            CloseDocumentsManager();
            CreateFormatDTCopy((FormatDt)vDocumentsManager.SelectedDocument);
        }

        /// <summary>
        /// Must be called only while the manager window exists. After the first call the field is
        /// null, so a second call would fail on Close.
        /// </summary>
        private void CloseDocumentsManager()
        {
            documentsManagerWindow.Close();
            documentsManagerWindow = null;
        }

        #endregion

        #region Главная - Сохранить и Удалить документы

        /// <summary>
        /// Every save handler closes the main menu and calls SaveFocusedElement before the
        /// document-specific save.
        /// </summary>
        private void bSaveSpec_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            SaveFocusedElement();
            SaveSpecification();
        }

        private void biSaveFormatDT_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            SaveFocusedElement();
            SaveFormatDT();
        }

        private void biSaveGoodsTS_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            SaveFocusedElement();
            SaveGoodsTS();
        }

        private void biSaveNomenclature_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            SaveFocusedElement();
            SaveNomenclature();
        }

        private void biSaveExpressDT_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            SaveFocusedElement();
            SaveExpressDT();
        }

        /// <summary>
        /// Delete commands reuse the ribbon button handlers and pass null for both sender and event
        /// args.
        /// </summary>
        private void biDeleteSpec_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            bDeleteSpecification_ItemClick_1(null, null);
        }

        private void biDeleteFormatDT_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            bDeleteFormatDT_ItemClick_1(null, null);
        }

        private void biDeleteGoodsTS_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            bDeleteGoodsTS_ItemClick_1(null, null);
        }

        private void biDeleteNomenclature_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            bDeleteNomenclature_ItemClick(null, null);
        }

        private void biDeleteExpressDT_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;
            bDeleteExpressDT_ItemClick(null, null);
        }

        /// <summary>
        /// Only tabs derived from VBaseTabItem are closed. If the selected item is of another type,
        /// or nothing is selected, the command does nothing.
        /// </summary>
        private void biClose_Click(object sender, EventArgs e)
        {
            mainMenu.IsOpen = false;

            VBaseTabItem tabItem = tabs.SelectedItem as VBaseTabItem;
            if (tabItem != null)
                tabItem.CloseTab();
        }

        #endregion

        #region Работа с буфером обмена

        /// <summary>
        /// Возвращает ProductEditor той вкладки, которая сейчас находится на переднем плане
        /// </summary>
        private VProductsEditor GetActiveProductsEditor()
        {
            // The tab type is tested first. Tabs that hold several editors then pick one by which
            // inner tab is shown.
            if (tabs.SelectedItem is VSpecificationTabItem)
                return ((VSpecificationTabItem)tabs.SelectedItem).VSpecificationDocument.VProductsEditor;
            else
            if (tabs.SelectedItem is VFormatDTTabItem)
            {
                // For a FormatDT tab, inner tab index 0 gives the products editor and index 1
                // gives the auto editor. Any other index drops through to the final return null.
                if (((VFormatDTTabItem)tabs.SelectedItem).VFormatDTDocument.tabControl.SelectedIndex == 0)
                    return ((VFormatDTTabItem)tabs.SelectedItem).VFormatDTDocument.vDTProductsEditor;
                else
                if (((VFormatDTTabItem)tabs.SelectedItem).VFormatDTDocument.tabControl.SelectedIndex == 1)
                    return ((VFormatDTTabItem)tabs.SelectedItem).VFormatDTDocument.vDTAutoEditor;
            }
            else
            if (tabs.SelectedItem is VGoodsTSTabItem)
                return ((VGoodsTSTabItem)tabs.SelectedItem).VGoodsTSDocument.vProductsEditor;
            else
            if (tabs.SelectedItem is VNomenclatureTabItem)
                return ((VNomenclatureTabItem)tabs.SelectedItem).VNomenclatureDocument.vProductsEditor;
            else
            if (tabs.SelectedItem is VExpressDTTabItem)
            {
                // For an ExpressDT tab the first editor is used when tabGeneral is selected, and
                // vProductsEditor2 is used for any other inner tab.
                if (((VExpressDTTabItem)tabs.SelectedItem).VExpressDTDocument.tabGeneral.IsSelected)
                    return ((VExpressDTTabItem)tabs.SelectedItem).VExpressDTDocument.vProductsEditor;
                return ((VExpressDTTabItem)tabs.SelectedItem).VExpressDTDocument.vProductsEditor2;
            }
            else if (tabs.SelectedItem is VPurchaseInvoiceTabItem)
            {
                return ((VPurchaseInvoiceTabItem)tabs.SelectedItem).VPurchaseInvoiceDocument.vProductsEditor;
            }
            else if (tabs.SelectedItem is VPurchaseInvoicePTTabItem)
            {
                return ((VPurchaseInvoicePTTabItem)tabs.SelectedItem).VPurchaseInvoicePTDocument.vProductsEditor;
            }
            else if (tabs.SelectedItem is VExpenseInvoiceTabItem)
            {
                return ((VExpenseInvoiceTabItem)tabs.SelectedItem).VExpenseInvoiceDocument.vProductsEditor;
            }
            else if (tabs.SelectedItem is VFSReceiptTabItem)
                return ((VFSReceiptTabItem)tabs.SelectedItem).VFSReceipt.vProductsEditor;
            else if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                // An FSExpense tab either hosts a FormatDT view, chosen by IsFormatDT and handled
                // like a FormatDT tab, or its own expense view.
                VFSExpenseTabItem vs = (VFSExpenseTabItem)tabs.SelectedItem;

                if (vs.IsFormatDT)
                {
                    if (vs.VFormatDT.tabControl.SelectedIndex == 0)
                        return vs.VFormatDT.vDTProductsEditor;
                    else
                       if (vs.VFormatDT.tabControl.SelectedIndex == 1)
                        return vs.VFormatDT.vDTAutoEditor;
                }
                else
                    if (vs.VFSExpense.tabExpenseNotProcessed.IsSelected && vs.VFSExpense.vProductsEditorNotProcessed != null)
                    return vs.VFSExpense.vProductsEditorNotProcessed;
                else
                    return vs.VFSExpense.vProductsEditor;
            }
            else if (tabs.SelectedItem is VCSReceiptTabItem)
                return ((VCSReceiptTabItem)tabs.SelectedItem).VCSReceipt.vProductsEditor;

            // Unknown tab types, no selection, and unmatched inner tab indexes all end here.
            // Callers treat null as "nothing to act on".
            return null;
        }

        /// <summary>
        /// Copy, cut and paste quietly do nothing when the active tab has no products editor.
        /// </summary>
        private void bCopyProducts_ItemClick(object sender, ItemClickEventArgs e)
        {
            VProductsEditor productsEditor = GetActiveProductsEditor();
            if (productsEditor != null)
                productsEditor.CopyProducts();
        }

        private void bCutProducts_ItemClick(object sender, ItemClickEventArgs e)
        {
            VProductsEditor productsEditor = GetActiveProductsEditor();
            if (productsEditor != null)
                productsEditor.CutProducts();
        }

        private void bPasteProducts_ItemClick(object sender, ItemClickEventArgs e)
        {
            VProductsEditor productsEditor = GetActiveProductsEditor();
            if (productsEditor != null)
                productsEditor.PasteProducts();
        }

        #endregion

        #region Каталог наименований

        /// <summary>
        /// SaveFocusedElement runs before the document header is taken from the tab and handed to
        /// the catalog window.
        /// </summary>
        private void bSyncProductCatalog_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            DocHeader document;
            ProductCatalogMode catalogMode;
            ErrorsNavigator errorsNavigator;

            // Picks the document header, errors navigator and catalog mode from the tab type. An
            // FSExpense tab uses its embedded FormatDt header, its ErrorsNavigatorDT and the
            // FormatDT mode. Any other tab type, including an ExpressDT tab, throws before the
            // window is built.
            if (tabs.SelectedItem is VFormatDTTabItem)
            {
                document = ((VFormatDTTabItem)tabs.SelectedItem).FormatDT.DocHeader;
                errorsNavigator = ((VFormatDTTabItem) tabs.SelectedItem).ErrorsNavigator;
                catalogMode = ProductCatalogMode.FormatDT;
            }
            else
                if (tabs.SelectedItem is VGoodsTSTabItem)
            {
                document = ((VGoodsTSTabItem)tabs.SelectedItem).GoodsTS.DocHeader;
                errorsNavigator = ((VGoodsTSTabItem) tabs.SelectedItem).ErrorsNavigator;
                catalogMode = ProductCatalogMode.GoodsTS;
            }
            else
                if (tabs.SelectedItem is VNomenclatureTabItem)
            {
                document = ((VNomenclatureTabItem)tabs.SelectedItem).Nomenclature.DocHeader;
                errorsNavigator = ((VNomenclatureTabItem)tabs.SelectedItem).ErrorsNavigator;
                catalogMode = ProductCatalogMode.Nomenclature;
            }
            else
                if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                document = ((VFSExpenseTabItem)tabs.SelectedItem).FSExpense.FormatDt.DocHeader;
                errorsNavigator = ((VFSExpenseTabItem) tabs.SelectedItem).ErrorsNavigatorDT;
                catalogMode = ProductCatalogMode.FormatDT;
            }
            else
                throw new Exception("Неопределен тип вкладки.");

            // The wait cursor covers only the construction of the window. The finally block
            // restores the cursor even if the constructor throws, and before the modal dialog
            // opens.
            BeginWaitCursor();

            ProductCatalogWindow productCatalogWindow;
            try
            {
                productCatalogWindow = new ProductCatalogWindow(document, catalogMode, errorsNavigator);
            }
            finally
            {
                EndWaitCursor();
            }

            // The owner is the window hosting this control. ShowDialog blocks until the catalog
            // window closes, so the steps below run afterwards.
            productCatalogWindow.Owner = this.GetWindow();
            productCatalogWindow.ShowDialog();

            // The sync metric is counted only when the catalog view reports that a sync was
            // detected.
            if (productCatalogWindow.VProductsCatalog.IsSyncDetected)
                DALRETRO.AppServices.Metrics.Inc("dalretro_sync_nomenclature");

            // After the dialog the grids of the selected tab are refreshed, with the tab type
            // checked again. FormatDT-based views refresh both the products grid and the auto
            // grid. An ExpressDT tab is listed here but never reaches this point, because the
            // first check already threw for it. An unmatched tab type throws.
            if (tabs.SelectedItem is VFormatDTTabItem)
            {
                VFormatDTTabItem vtm = (VFormatDTTabItem)tabs.SelectedItem;
                vtm.VFormatDTDocument.vDTProductsEditor.grid.RefreshData();
                vtm.VFormatDTDocument.vDTAutoEditor.grid.RefreshData();
            }
            else
                if (tabs.SelectedItem is VGoodsTSTabItem)
                ((VGoodsTSTabItem)tabs.SelectedItem).VGoodsTSDocument.vProductsEditor.grid.RefreshData();
            else
                if (tabs.SelectedItem is VNomenclatureTabItem)
                ((VNomenclatureTabItem)tabs.SelectedItem).VNomenclatureDocument.vProductsEditor.grid.RefreshData();
            else
                if (tabs.SelectedItem is VExpressDTTabItem)
                ((VExpressDTTabItem)tabs.SelectedItem).VExpressDTDocument.vProductsEditor.grid.RefreshData();
            else
            if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                VFSExpenseTabItem vtm = (VFSExpenseTabItem)tabs.SelectedItem;
                vtm.VFormatDT.vDTProductsEditor.grid.RefreshData();
                vtm.VFormatDT.vDTAutoEditor.grid.RefreshData();
            }
            else
                throw new Exception("Неопределен тип вкладки.");
        }

        #endregion

        #region Вычисления

        /// <summary>
        /// Starts DT generation for a FormatDT tab, an FSExpense tab (through its embedded
        /// FormatDt) or an ExpressDT tab. Any other tab throws.
        /// </summary>
        private void bExecDT_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            // vFormatDTDocument and formatDT are always set together, so vFormatDTDocument is
            // non-null whenever formatDT is. expressDT is set only for the ExpressDT tab.
            VFormatDTDocument vFormatDTDocument = null;
            FormatDt formatDT = null;
            ErrorsNavigator errorsNavigator = null;
            FSExpense fsExpense = null;
            ExpressDT expressDT = null;
            ExportDocType exportDocType;

            if (tabs.SelectedItem is VFormatDTTabItem)
            {
                VFormatDTTabItem formatSpecification = (VFormatDTTabItem)tabs.SelectedItem;
                vFormatDTDocument = formatSpecification.VFormatDTDocument;
                formatDT = formatSpecification.FormatDT;
                errorsNavigator = formatSpecification.ErrorsNavigator;
                exportDocType = ExportDocType.FormatDT;
            }
            else
                if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                VFSExpenseTabItem freeExpense = (VFSExpenseTabItem)tabs.SelectedItem;
                vFormatDTDocument = freeExpense.VFormatDT;
                formatDT = freeExpense.FSExpense.FormatDt;
                errorsNavigator = freeExpense.ErrorsNavigatorDT;
                fsExpense = freeExpense.FSExpense;
                // Only the FSExpense branch sets fsExpense, so for a plain FormatDT tab ExecDT
                // receives null for it.
                exportDocType = ExportDocType.ExpenseDT;
            }
            else
                    if (tabs.SelectedItem is VExpressDTTabItem)
            {
                VExpressDTTabItem expressSpecification = (VExpressDTTabItem)tabs.SelectedItem;
                expressDT = expressSpecification.ExpressDT;
                errorsNavigator = expressSpecification.ErrorsNavigator;
                exportDocType = ExportDocType.ExpressDT;
            }
            else
                throw new Exception("Активная вкладка не является спецификацией \"Экспорт в ДТ\".");

            // Number 0 marks a document that has not been saved. If DocHeader or Header1 is null,
            // the lifted comparison null == 0 is false, so no prompt appears. The trailing else
            // belongs to the message-box if: answering No aborts the whole command. Answering Yes
            // saves according to exportDocType and then goes on without checking Number again.
            if ((formatDT != null && (formatDT.DocHeader?.Number == 0))
                || (expressDT != null && (expressDT.Header1?.Number == 0)))
                if (DXMessageBox.Show(this.GetWindow(), "Для создания ДТ, необходимо сохранить документ. Сохранить документ?", "Внимание!",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    switch (exportDocType)
                    {
                        case ExportDocType.FormatDT: SaveFormatDT(); break;
                        case ExportDocType.ExpenseDT: SaveFSExpense(); break;
                        case ExportDocType.ExpressDT: SaveExpressDT(); break;
                    }
                else
                    return;

            if (formatDT != null)
            {
                // The products come from whichever grid is active in the FormatDT view, as sorted
                // parent products. They are passed to ExecDT as they are.
                List<Product> products = vFormatDTDocument.GetActiveGridControl().GetSortedParentProducts();

                // More than 999 products triggers a confirmation. For example, 1000 products asks
                // the user, while 999 does not. Any answer other than Yes cancels.
                if (products.Count > 999)
                    if (DXMessageBox.Show(this.GetWindow(), "В списке более 999 товаров. " +
                        "Для корректного формирования ДТ необходимо сгруппировать товары или разделить их на несколько спецификаций. Продолжить?",
                        "Внимание!",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;

                // UseFLKCSExpense is cleared before OpenFLK runs. OpenFLK receives the navigator's
                // warning count, and a false result stops the command before any processing.
                formatDT.UseFLKCSExpense = false;
                if (!OpenFLK(formatDT, errorsNavigator.WarningsCount))
                    return;

                BeginWaitCursor();
                try
                {
                    // The voided-documents resolution is tied to the host window. Postprocessing
                    // runs on the document before ExecDT.
                    VoidedDocumentsResolution voidedDocumentsResolution = new VoidedDocumentsResolution(this.GetWindow());
                    Postprocessing(formatDT);
                    Context.ExecDT(formatDT, voidedDocumentsResolution, products, fsExpense);
                    // The metrics are counted only when ExecDT returns normally. If it throws,
                    // they are skipped, while the finally block still restores the cursor.
                    Metrics.Inc("dalretro_formatdt_exec_dt");
                    DoPrcessedDocsMetrics();
                }
                finally
                {
                    EndWaitCursor();
                }
            }
            else
                        if (expressDT != null)
            {
                // The ExpressDT path has no product limit and no postprocessing step. It only runs
                // OpenFLK and then ExecDT.
                if (!OpenFLK(expressDT, errorsNavigator.WarningsCount))
                    return;

                BeginWaitCursor();
                try
                {
                    Context.ExecDT(expressDT);
                    Metrics.Inc("dalretro_expressdt_exec_dt");
                    DoPrcessedDocsMetrics();
                }
                finally
                {
                    EndWaitCursor();
                }
            }
        }

        /// <summary>
        /// Works only on a GoodsTS tab and throws for any other. The checks run in order: launcher
        /// version, unsaved document, then OpenFLK. Any of them can end the command early.
        /// </summary>
        private void bExecCostCalc_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();

            VGoodsTSTabItem vGoodsTSTabItem = tabs.SelectedItem as VGoodsTSTabItem;
            if (vGoodsTSTabItem == null)
                throw new Exception("Активная вкладка не является спецификацией \"Товары ТС\".");

            // If the Context check reports that the launcher must be updated, the user sees a
            // warning and nothing further runs.
            if (Context.NeedUpdateLauncherForRunCostCalc())
            {
                DXMessageBox.Show(this.GetWindow(), "Для выполнения данной функции необходимо обновить Диспетчер программ до версии 2.0.21 или более поздней.",
                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // An unsaved GoodsTS (Number 0) is saved if the user agrees, otherwise the command is
            // cancelled.
            if (vGoodsTSTabItem.GoodsTS.DocHeader.Number == 0)
            {
                if (DXMessageBox.Show(this.GetWindow(), "Для продолжения, необходимо сохранить документ. Сохранить документ?", "Внимание!",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    SaveGoodsTS();
                else
                    return;
            }

            if (!OpenFLK(vGoodsTSTabItem.GoodsTS, vGoodsTSTabItem.ErrorsNavigator.WarningsCount))
                return;

            GoodsTS goodsTS = vGoodsTSTabItem.GoodsTS;
            // The currency rate is read from the editor before the wait cursor starts, and may be
            // null. It is then passed with the document to ExecCostCalc.
            decimal? currencyRate = vGoodsTSTabItem.VGoodsTSDocument.GetCurrencyRate();
            BeginWaitCursor();
            try
            {
                App.DoEvents();
                Context.ExecCostCalc(goodsTS, currencyRate);
                Metrics.Inc("dalretro_goodsts_open_calccost");
                DoPrcessedDocsMetrics();
            }
            finally
            {
                EndWaitCursor();
            }
        }

        #endregion

        #region Информация о товаре

        /// <summary>
        /// Loads three TnvedTree lists from the session catalog: the fully ordered list, the
        /// GetAll10Ordered list and the GetAll10Before list for today's date. Each list is wrapped
        /// in an ObservableCollection for the window.
        /// </summary>
        private void vCreate_ButtonProductInformationClick(object sender, EventArgs e)
        {
            TnvedTreeCatalog tnvedTreeCatalog = Context.SessionManager.Catalogs.TnvedTree;
            ObservableCollection<TnvedTree> tnvedAllOrdered = new ObservableCollection<TnvedTree>(tnvedTreeCatalog.GetAllOrdered());
            ObservableCollection<TnvedTree> tnvedAll10Ordered = new ObservableCollection<TnvedTree>(tnvedTreeCatalog.GetAll10Ordered());
            ObservableCollection<TnvedTree> tnvedAll10Before = new ObservableCollection<TnvedTree>(tnvedTreeCatalog.GetAll10Before(DateTime.Today));
            // The window gets its button grid collapsed, today's date, empty product strings and
            // both show flags set to false. It is then shown modally with the host window as
            // owner.
            TnvedWindow t = new TnvedWindow(tnvedAllOrdered, tnvedAll10Ordered, tnvedAll10Before)
            {
                Owner = this.GetWindow(),
                gridButtons = {Visibility = System.Windows.Visibility.Collapsed},
                Date = DateTime.Today,
                TnvedForProductInfo = "",
                ProductNameForProductInfo = "",
                IsShowProductInfo = false,
                IsShowTnvedTree = false
            };
            t.ShowDialog();
        }

        #endregion
    }
}
