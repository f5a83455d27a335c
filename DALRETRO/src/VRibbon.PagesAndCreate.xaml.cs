/*
 * Shows and hides groups of ribbon pages and buttons for each document kind, and creates new
 * documents or copies of them in new tabs of the shared `tabs` control. Each Show method makes
 * that kind's pages visible, enables its save button from a `Context.AllowLic` check and selects
 * its main ribbon page. Each Add…TabItem method builds a tab bound to `tabs` and this ribbon, adds
 * it, selects it and hides the quick access toolbar. Create methods get a document from `Context`,
 * seed its item list, open a tab and assign the document to it. Copy methods load the source, open
 * the tab at once, then build the copy, unlock the source and fill the tab in a dispatcher
 * callback queued at ApplicationIdle priority. Close methods act only on the selected tab and
 * throw when it is not of the expected type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Bars;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using System.Windows.Threading;
using DALRETRO.Helpers;

namespace DALRETRO
{
    public partial class VRibbon : UserControl
    {
        /// <summary>
        /// Makes the GoodsTS save button and its Document, Service and Reports pages visible, then
        /// selects the Document page. The save button is enabled only when `Context.AllowLic`
        /// grants Update on `LicItem.PurchaseInvoice`. Every Show method in this part uses this
        /// same license check. `bSyncProductCatalog` and `bProductDocuments` are also shown here.
        /// </summary>
        public void ShowGoodsTSPages()
        {
            bToolbarSaveGoodsTS.IsVisible = true;
            bToolbarSaveGoodsTS.IsEnabled = Context.AllowLic(LicItem.PurchaseInvoice, LicOper.Update);
            pageGoodsTSDocument.IsVisible = true;
            pageGoodsTSService.IsVisible = true;
            pageGoodsTSReports.IsVisible = true;
            bSyncProductCatalog.IsVisible = true;
            bProductDocuments.IsVisible = true;
            ribbon.SelectedPage = pageGoodsTSDocument;
        }

        /// <summary>
        /// Hides the save button and the three GoodsTS pages. It leaves `bSyncProductCatalog` and
        /// `bProductDocuments` as they are, because the Nomenclature and ExpressDT Show methods
        /// also set those buttons.
        /// </summary>
        public void HideGoodsTSPages()
        {
            bToolbarSaveGoodsTS.IsVisible = false;
            pageGoodsTSDocument.IsVisible = false;
            pageGoodsTSService.IsVisible = false;
            pageGoodsTSReports.IsVisible = false;
        }
        /// <summary>
        /// Same steps as ShowGoodsTSPages, applied to the Nomenclature save button and pages, and
        /// it sets the same two shared catalog buttons visible.
        /// </summary>
        public void ShowNomenclaturePages()
        {
            bToolbarSaveNomenclature.IsVisible = true;
            bToolbarSaveNomenclature.IsEnabled = Context.AllowLic(LicItem.PurchaseInvoice, LicOper.Update);
            pageNomenclatureDocument.IsVisible = true;
            pageNomenclatureService.IsVisible = true;
            pageNomenclatureReports.IsVisible = true;
            bSyncProductCatalog.IsVisible = true;
            bProductDocuments.IsVisible = true;
            ribbon.SelectedPage = pageNomenclatureDocument;
        }

        /// <summary>
        /// Hides only the Nomenclature save button and its three pages. The shared catalog buttons
        /// keep their visibility.
        /// </summary>
        public void HideNomenclaturePages()
        {
            bToolbarSaveNomenclature.IsVisible = false;
            pageNomenclatureDocument.IsVisible = false;
            pageNomenclatureService.IsVisible = false;
            pageNomenclatureReports.IsVisible = false;
        }

        /// <summary>
        /// Same steps for ExpressDT, which has a Document and a Reports page but no Service page.
        /// It also sets the two shared catalog buttons visible.
        /// </summary>
        public void ShowExpressDTPages()
        {
            bToolbarSaveExpressDT.IsVisible = true;
            bToolbarSaveExpressDT.IsEnabled = Context.AllowLic(LicItem.PurchaseInvoice, LicOper.Update);
            pageExpressDTDocument.IsVisible = true;
            pageExpressDTReports.IsVisible = true;
            bSyncProductCatalog.IsVisible = true;
            bProductDocuments.IsVisible = true;
            ribbon.SelectedPage = pageExpressDTDocument;
        }

        public void HideExpressDTPages()
        {
            bToolbarSaveExpressDT.IsVisible = false;
            pageExpressDTDocument.IsVisible = false;
            pageExpressDTReports.IsVisible = false;
        }

        /// <summary>
        /// Shows the PurchaseInvoice save button, its Document and Reports pages and
        /// `bFillIdentifiers`, then selects the Document page. `bFillIdentifiers` is also shown by
        /// the PurchaseInvoicePT and ExpenseInvoice Show methods.
        /// </summary>
        public void ShowPurchaseInvoicePages()
        {
            bToolbarSavePurchaseInvoice.IsVisible = true;
            bToolbarSavePurchaseInvoice.IsEnabled = Context.AllowLic(LicItem.PurchaseInvoice, LicOper.Update);
            pagePurchaseInvoiceDocument.IsVisible = true;
            pagePurchaseInvoiceReports.IsVisible = true;
            bFillIdentifiers.IsVisible = true;
            ribbon.SelectedPage = pagePurchaseInvoiceDocument;
        }

        /// <summary>
        /// Hides the PurchaseInvoice save button and its two pages. Hide methods here never reset
        /// `bFillIdentifiers`.
        /// </summary>
        public void HidePurchaseInvoicePages()
        {
            bToolbarSavePurchaseInvoice.IsVisible = false;
            pagePurchaseInvoiceDocument.IsVisible = false;
            pagePurchaseInvoiceReports.IsVisible = false;
        }

        /// <summary>
        /// Same steps as ShowPurchaseInvoicePages, applied to the PurchaseInvoicePT save button and
        /// pages.
        /// </summary>
        public void ShowPurchaseInvoicePTPages()
        {
            bToolbarSavePurchaseInvoicePT.IsVisible = true;
            bToolbarSavePurchaseInvoicePT.IsEnabled = Context.AllowLic(LicItem.PurchaseInvoice, LicOper.Update);
            pagePurchaseInvoicePTDocument.IsVisible = true;
            pagePurchaseInvoicePTReports.IsVisible = true;
            bFillIdentifiers.IsVisible = true;
            ribbon.SelectedPage = pagePurchaseInvoicePTDocument;
        }

        public void HidePurchaseInvoicePTPages()
        {
            bToolbarSavePurchaseInvoicePT.IsVisible = false;
            pagePurchaseInvoicePTDocument.IsVisible = false;
            pagePurchaseInvoicePTReports.IsVisible = false;
        }

        /// <summary>
        /// Besides the save button, the two pages and `bFillIdentifiers`, this also shows
        /// `bPickUpDT`, which no other Show method here touches.
        /// </summary>
        public void ShowExpenseInvoicePages()
        {
            bToolbarSaveExpenseInvoice.IsVisible = true;
            bToolbarSaveExpenseInvoice.IsEnabled = Context.AllowLic(LicItem.PurchaseInvoice, LicOper.Update);
            pageExpenseInvoiceDocument.IsVisible = true;
            pageExpenseInvoiceReports.IsVisible = true;
            bPickUpDT.IsVisible = true;
            bFillIdentifiers.IsVisible = true;
            ribbon.SelectedPage = pageExpenseInvoiceDocument;
        }

        public void HideExpenseInvoicePages()
        {
            bToolbarSaveExpenseInvoice.IsVisible = false;
            pageExpenseInvoiceDocument.IsVisible = false;
            pageExpenseInvoiceReports.IsVisible = false;
        }

        /// <summary>
        /// Shows the FSReceipt save button, its Document and Reports pages, and selects the
        /// Document page. It changes no shared buttons.
        /// </summary>
        public void ShowFSReceiptPages()
        {
            bToolbarSaveFSReceipt.IsVisible = true;
            bToolbarSaveFSReceipt.IsEnabled = Context.AllowLic(LicItem.PurchaseInvoice, LicOper.Update);
            pageFSReceiptDocument.IsVisible = true;
            pageFSReceiptReports.IsVisible = true;
            ribbon.SelectedPage = pageFSReceiptDocument;
        }

        public void HideFSReceiptPages()
        {
            bToolbarSaveFSReceipt.IsVisible = false;
            pageFSReceiptDocument.IsVisible = false;
            pageFSReceiptReports.IsVisible = false;
        }

        /// <summary>
        /// Same steps for the FSExpense save button and its two pages.
        /// </summary>
        public void ShowFSExpensePages()
        {
            bToolbarSaveFSExpense.IsVisible = true;
            bToolbarSaveFSExpense.IsEnabled = Context.AllowLic(LicItem.PurchaseInvoice, LicOper.Update);
            pageFSExpenseDocument.IsVisible = true;
            pageFSExpenseReports.IsVisible = true;
            ribbon.SelectedPage = pageFSExpenseDocument;
        }

        public void HideFSExpensePages()
        {
            bToolbarSaveFSExpense.IsVisible = false;
            pageFSExpenseDocument.IsVisible = false;
            pageFSExpenseReports.IsVisible = false;
        }

        /// <summary>
        /// Same steps for the CSReceipt save button and its two pages.
        /// </summary>
        public void ShowCSReceiptPages()
        {
            bToolbarSaveCSReceipt.IsVisible = true;
            bToolbarSaveCSReceipt.IsEnabled = Context.AllowLic(LicItem.PurchaseInvoice, LicOper.Update);
            pageCSReceiptDocument.IsVisible = true;
            pageCSReceiptReports.IsVisible = true;
            ribbon.SelectedPage = pageCSReceiptDocument;
        }

        public void HideCSReceiptPages()
        {
            bToolbarSaveCSReceipt.IsVisible = false;
            pageCSReceiptDocument.IsVisible = false;
            pageCSReceiptReports.IsVisible = false;
        }

        /// <summary>
        /// Creates a specification tab that holds a reference to `tabs` and this ribbon, then adds
        /// it and selects it. Adding comes before selecting so that the tab is already among
        /// `tabs.Items` when it becomes `SelectedItem`. Every Add…TabItem method ends by hiding the
        /// quick access toolbar. None of them restores it.
        /// </summary>
        VSpecificationTabItem AddSpecificationTabItem()
        {
            VSpecificationTabItem tab = new VSpecificationTabItem(tabs, this);
            tabs.Items.Add(tab);
            tabs.SelectedItem = tab;
            ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Hide;
            return tab;
        }

        /// <summary>
        /// Shows the VskladGTD save button, the Main, Service and Reports pages and
        /// `bApplyQuantityKG`, then selects the Main page. The Hide counterpart leaves
        /// `bApplyQuantityKG` as it is.
        /// </summary>
        public void ShowVskladGTDPages()
        {
            bToolbarSaveVskladGTD.IsVisible = true;
            bToolbarSaveVskladGTD.IsEnabled = Context.AllowLic(LicItem.PurchaseInvoice, LicOper.Update);
            pageVskladMain.IsVisible = true;
            pageVskladService.IsVisible = true;
            pageVskladReports.IsVisible = true;
            bApplyQuantityKG.IsVisible = true;
            ribbon.SelectedPage = pageVskladMain;
        }

        public void HideVskladGTDPages()
        {
            bToolbarSaveVskladGTD.IsVisible = false;
            pageVskladMain.IsVisible = false;
            pageVskladService.IsVisible = false;
            pageVskladReports.IsVisible = false;
        }

        /// <summary>
        /// Closes the selected tab only when it is a VSpecificationTabItem. If any other tab is
        /// selected, or none is, the `as` cast gives null and the method throws. Callers therefore
        /// have to run it while the specification tab is active. The other Close methods below
        /// follow the same rule for their own tab types.
        /// </summary>
        public void CloseSpecification()
        {
            VSpecificationTabItem tab = tabs.SelectedItem as VSpecificationTabItem;
            if (tab == null)
                throw new Exception("Активная вкладка не является спецификацией.");
            tab.CloseTab();
        }

        /// <summary>
        /// Passes both flags straight to the VFormatDTTabItem constructor. CreateFormatDT uses the
        /// defaults (false, false). CreateFormatDTCopy sets `isCSExpense` from the source
        /// document's type.
        /// </summary>
        Components.FormatDTComponents.VFormatDTTabItem AddFormatDTTabItem(bool isCSExpense = false, bool isWithoutLoadingIndicator = false)
        {
            Components.FormatDTComponents.VFormatDTTabItem tab = new Components.FormatDTComponents.VFormatDTTabItem(tabs, this, isCSExpense, isWithoutLoadingIndicator);
            tabs.Items.Add(tab);
            tabs.SelectedItem = tab;
            ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Hide;
            return tab;
        }

        /// <summary>
        /// Throws unless the selected tab is a VFormatDTTabItem.
        /// </summary>
        public void CloseFormatDT()
        {
            Components.FormatDTComponents.VFormatDTTabItem tab = tabs.SelectedItem as Components.FormatDTComponents.VFormatDTTabItem;
            if (tab == null)
                throw new Exception("Аткивная вкладка не является спецификацией \"Экспорт в ДТ\".");
            tab.CloseTab();
        }

        /// <summary>
        /// Same add, select and hide-toolbar sequence as the other Add methods, for a purchase
        /// invoice tab.
        /// </summary>
        VPurchaseInvoiceTabItem AddPurchaseInvoiceTabItem()
        {
            VPurchaseInvoiceTabItem tab = new VPurchaseInvoiceTabItem(tabs, this);
            tabs.Items.Add(tab);
            tabs.SelectedItem = tab;
            ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Hide;
            return tab;
        }

        /// <summary>
        /// Throws unless the selected tab is a VPurchaseInvoiceTabItem.
        /// </summary>
        public void ClosePurchaseInvoiceTabItem()
        {
            VPurchaseInvoiceTabItem tab = tabs.SelectedItem as VPurchaseInvoiceTabItem;
            if (tab == null)
                throw new Exception("Аткивная вкладка не является документом \"Приход\".");
            tab.CloseTab();
        }

        VPurchaseInvoicePTTabItem AddPurchaseInvoicePTTabItem()
        {
            VPurchaseInvoicePTTabItem tab = new VPurchaseInvoicePTTabItem(tabs, this);
            tabs.Items.Add(tab);
            tabs.SelectedItem = tab;
            ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Hide;
            return tab;
        }

        /// <summary>
        /// Throws unless the selected tab is a VPurchaseInvoicePTTabItem.
        /// </summary>
        public void ClosePurchaseInvoicePTTabItem()
        {
            VPurchaseInvoicePTTabItem tab = tabs.SelectedItem as VPurchaseInvoicePTTabItem;
            if (tab == null)
                throw new Exception("Аткивная вкладка не является документом \"Приход\".");
            tab.CloseTab();
        }

        /// <summary>
        /// Same add, select and hide-toolbar sequence, for an expense invoice tab.
        /// </summary>
        VExpenseInvoiceTabItem AddExpenseInvoiceTabItem()
        {
            VExpenseInvoiceTabItem tab = new VExpenseInvoiceTabItem(tabs, this);
            tabs.Items.Add(tab);
            tabs.SelectedItem = tab;
            ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Hide;
            return tab;
        }

        /// <summary>
        /// Throws unless the selected tab is a VExpenseInvoiceTabItem.
        /// </summary>
        public void CloseExpenseInvoiceTabItem()
        {
            VExpenseInvoiceTabItem tab = tabs.SelectedItem as VExpenseInvoiceTabItem;
            if (tab == null)
                throw new Exception("Аткивная вкладка не является документом \"Расход\".");
            tab.CloseTab();
        }

        /// <summary>
        /// Same sequence for GoodsTS. The Nomenclature and ExpressDT variants below differ only in
        /// the tab type.
        /// </summary>
        VGoodsTSTabItem AddGoodsTSTabItem()
        {
            VGoodsTSTabItem tab = new VGoodsTSTabItem(tabs, this);
            tabs.Items.Add(tab);
            tabs.SelectedItem = tab;
            ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Hide;
            return tab;
        }
        VNomenclatureTabItem AddNomenclatureTabItem()
        {
            VNomenclatureTabItem tab = new VNomenclatureTabItem(tabs, this);
            tabs.Items.Add(tab);
            tabs.SelectedItem = tab;
            ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Hide;
            return tab;
        }

        VExpressDTTabItem AddExpressDTTabItem()
        {
            VExpressDTTabItem tab = new VExpressDTTabItem(tabs, this);
            tabs.Items.Add(tab);
            tabs.SelectedItem = tab;
            ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Hide;
            return tab;
        }

        /// <summary>
        /// Each of these Close methods checks the type of `tabs.SelectedItem` before calling
        /// CloseTab, so they cannot close a tab that is not selected.
        /// </summary>
        public void CloseGoodsTS()
        {
            VGoodsTSTabItem tab = tabs.SelectedItem as VGoodsTSTabItem;
            if (tab == null)
                throw new Exception("Аткивная вкладка не является спецификацией \"Товары ТС\".");
            tab.CloseTab();
        }
        public void CloseNomenclature()
        {
            VNomenclatureTabItem tab = tabs.SelectedItem as VNomenclatureTabItem;
            if (tab == null)
                throw new Exception("Аткивная вкладка не является спецификацией \"Товары ТС\".");
            tab.CloseTab();
        }
        public void CloseExpressDT()
        {
            VExpressDTTabItem tab = tabs.SelectedItem as VExpressDTTabItem;
            if (tab == null)
                throw new Exception("Аткивная вкладка не является спецификацией \"Товары ТС\".");
            tab.CloseTab();
        }
        /// <summary>
        /// Throws unless the selected tab is a VskladGTDTabItem.
        /// </summary>
        public void CloseVskladGTD()
        {
            VskladGTDTabItem tab = tabs.SelectedItem as VskladGTDTabItem;
            if (tab == null)
                throw new Exception("Аткивная вкладка не является \"VskladGTDTabItem\".");
            tab.CloseTab();
        }

        /// <summary>
        /// Creates a new specification with one empty item row, opens a tab for it and closes the
        /// main menu. The wait cursor is ended in `finally`, so an exception from Context or from
        /// building the tab still restores the cursor. No tab stays open unless
        /// AddSpecificationTabItem succeeded. The document is not saved here.
        /// </summary>
        void CreateSpecification()
        {
            BeginWaitCursor();
            try
            {
                Specification doc = Context.CreateSpecification("Новый");
                doc.Items.Add();
                VSpecificationTabItem tab = AddSpecificationTabItem();
                tab.Specification = doc;
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Same steps as CreateSpecification for a FormatDt: one empty row, a default
        /// VFormatDTTabItem, no save.
        /// </summary>
        void CreateFormatDT()
        {
            BeginWaitCursor();
            try
            {
                FormatDt doc = Context.CreateFormatDt("Новый");
                doc.Items.Add();
                Components.FormatDTComponents.VFormatDTTabItem tab = AddFormatDTTabItem();
                tab.FormatDT = doc;
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// The registry fields and the `isRewrite` flag go to `Context.CreatePurchaseInvoice`.
        /// Unlike the specification and FormatDt paths, the new invoice is saved before its tab
        /// opens. If `SavePurchaseInvoice` throws, no tab is added, and the `finally` block still
        /// ends the wait cursor.
        /// </summary>
        void CreatePurchaseInvoice(string regNum1, DateTime regNum2, string regNum3, bool isRewrite)
        {
            BeginWaitCursor();
            try
            {
                PurchaseInvoice doc = Context.CreatePurchaseInvoice(regNum1, regNum2, regNum3, isRewrite, "Новый");
                // The single starting row gets a fresh Guid as its KeyId. This is the only Create
                // method here that assigns a KeyId.
                doc.Items.Add().KeyId = Guid.NewGuid();
                // The same `isRewrite` value passed to CreatePurchaseInvoice is passed again to
                // the save call.
                Context.SavePurchaseInvoice(doc, isRewrite);
                VPurchaseInvoiceTabItem tab = AddPurchaseInvoiceTabItem();
                tab.PurchaseInvoice = doc;
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        void CreatePurchaseInvoicePT()
        {
            BeginWaitCursor();
            try
            {
                PurchaseInvoicePT doc = Context.CreatePurchaseInvoicePT("Новый");
                doc.Items.Add();
                VPurchaseInvoicePTTabItem tab = AddPurchaseInvoicePTTabItem();
                tab.PurchaseInvoicePT = doc;
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Same flow as CreatePurchaseInvoice, with extra fields: the finished product name and
        /// GtdRegime go to `Context.CreateExpenseInvoice`, and the document is saved with
        /// `isRewrite` before its tab opens. Here the starting row gets no KeyId.
        /// </summary>
        void CreateExpenseInvoice(string regNum1, DateTime regNum2, string regNum3, string nameFinishedProduct, GtdRegime regime, bool isRewrite)
        {
            BeginWaitCursor();
            try
            {
                ExpenseInvoice doc = Context.CreateExpenseInvoice(regNum1, regNum2, regNum3, nameFinishedProduct, regime, isRewrite, "Новый");
                doc.Items.Add();
                Context.SaveExpenseInvoice(doc, isRewrite);
                VExpenseInvoiceTabItem tab = AddExpenseInvoiceTabItem();
                tab.ExpenseInvoice = doc;
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Creates a GoodsTS with one empty row and opens its tab without saving.
        /// CreateNomenclature follows the same pattern.
        /// </summary>
        void CreateGoodsTS()
        {
            BeginWaitCursor();
            try
            {
                GoodsTS doc = Context.CreateGoodsTS("Новый");
                doc.Items.Add();
                VGoodsTSTabItem tab = AddGoodsTSTabItem();
                tab.GoodsTS = doc;
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }
        void CreateNomenclature()
        {
            BeginWaitCursor();
            try
            {
                Nomenclature doc = Context.CreateNomenclature("Новый");
                doc.Items.Add();
                VNomenclatureTabItem tab = AddNomenclatureTabItem();
                tab.Nomenclature = doc;
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }
        /// <summary>
        /// An ExpressDT has two item lists, so one empty row is added to each before the tab
        /// receives the document.
        /// </summary>
        void CreateExpressDT()
        {
            BeginWaitCursor();
            try
            {
                ExpressDT doc = Context.CreateExpressDT("Новый");
                doc.Items1.Add();
                doc.Items2.Add();
                VExpressDTTabItem tab = AddExpressDTTabItem();
                tab.ExpressDT = doc;
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Loads the full source specification, opens an empty tab at once, then queues the copy
        /// work. `BeginInvoke` at ApplicationIdle returns right away, so the `finally` block ends
        /// the wait cursor and the menu closes before the copy exists. An exception inside the
        /// delegate is raised on the dispatcher later, outside this try block. Unlike the other
        /// copy methods, this one does not change or restore the header's EventDate or State.
        /// </summary>
        void CreateSpecificationCopy(Specification doc)
        {
            BeginWaitCursor();
            try
            {
                doc = Context.LoadSpecification(doc);
                VSpecificationTabItem tab = AddSpecificationTabItem();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                  delegate
                  {
                      // The copy is made before the source is unlocked, and the tab receives the
                      // copy only after the unlock.
                      Specification newDoc = Context.CreateDocumentCopy(doc);
                      Context.UnlockDocument(doc.DocHeader);
                      tab.Specification = newDoc;
                  }));
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Saves the source header's State and EventDate, then sets EventDate to today's date
        /// before loading. The deferred delegate writes the saved values back and unlocks the
        /// source. The lambda captures the variable `doc`, which by then holds the object returned
        /// by `LoadFormatDt`. The restore therefore applies to that object's header, not
        /// necessarily to the instance that was passed in.
        /// </summary>
        void CreateFormatDTCopy(FormatDt doc)
        {
            BeginWaitCursor();
            try
            {
                PersistentState state = doc.DocHeader.State;
                DateTime eventDate = doc.DocHeader.EventDate;
                doc.DocHeader.EventDate = DateTime.Today;

                doc = Context.LoadFormatDt(doc);
                // The tab is opened in CSExpense mode exactly when the loaded document's DocType
                // is CSExpense. Otherwise both constructor flags stay false.
                Components.FormatDTComponents.VFormatDTTabItem tab = AddFormatDTTabItem(doc.DocHeader.DocType == DocType.CSExpense);
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                  delegate
                  {
                      // Order inside the callback: copy first, then restore the source's date and
                      // state, then unlock, then show the copy in the tab.
                      FormatDt newDoc = Context.CreateDocumentCopy(doc);
                      doc.DocHeader.EventDate = eventDate;
                      doc.DocHeader.State = state;
                      Context.UnlockDocument(doc.DocHeader);
                      tab.FormatDT = newDoc;
                  }));
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Same date and state save, load, deferred copy, restore and unlock sequence as
        /// CreateFormatDTCopy, for GoodsTS, with no tab mode flags.
        /// </summary>
        void CreateGoodsTSCopy(GoodsTS doc)
        {
            BeginWaitCursor();
            try
            {
                PersistentState state = doc.DocHeader.State;
                DateTime eventDate = doc.DocHeader.EventDate;
                doc.DocHeader.EventDate = DateTime.Today;

                doc = Context.LoadGoodsTS(doc);
                VGoodsTSTabItem tab = AddGoodsTSTabItem();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                  delegate
                  {
                      GoodsTS newDoc = Context.CreateDocumentCopy(doc);
                      doc.DocHeader.EventDate = eventDate;
                      doc.DocHeader.State = state;
                      Context.UnlockDocument(doc.DocHeader);
                      tab.GoodsTS = newDoc;
                  }));
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }
        /// <summary>
        /// Same sequence as CreateGoodsTSCopy for a Nomenclature document.
        /// </summary>
        void CreateNomenclatureCopy(Nomenclature doc)
        {
            BeginWaitCursor();
            try
            {
                PersistentState state = doc.DocHeader.State;
                DateTime eventDate = doc.DocHeader.EventDate;
                doc.DocHeader.EventDate = DateTime.Today;

                doc = Context.LoadNomenclature(doc);
                VNomenclatureTabItem tab = AddNomenclatureTabItem();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                  delegate
                  {
                      Nomenclature newDoc = Context.CreateDocumentCopy(doc);
                      doc.DocHeader.EventDate = eventDate;
                      doc.DocHeader.State = state;
                      Context.UnlockDocument(doc.DocHeader);
                      tab.Nomenclature = newDoc;
                  }));
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }
        /// <summary>
        /// An ExpressDT copy saves State and EventDate only from Header1, and only Header1's
        /// EventDate is set to today before loading.
        /// </summary>
        void CreateExpressDTCopy(ExpressDT doc)
        {
            BeginWaitCursor();
            try
            {
                PersistentState state = doc.Header1.State;
                DateTime eventDate = doc.Header1.EventDate;
                doc.Header1.EventDate = DateTime.Today;
                doc = Context.LoadExpressDT(doc);
                VExpressDTTabItem tab = AddExpressDTTabItem();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                  delegate
                  {
                      ExpressDT newDoc = Context.CreateDocumentCopy(doc);
                      // Both headers receive Header1's saved date and state. Header2 thus ends
                      // with Header1's values whatever it held before. Both headers are unlocked
                      // before the tab receives the copy.
                      doc.Header1.EventDate = eventDate;
                      doc.Header1.State = state;
                      doc.Header2.EventDate = eventDate;
                      doc.Header2.State = state;
                      Context.UnlockDocument(doc.Header1);
                      Context.UnlockDocument(doc.Header2);
                      tab.ExpressDT = newDoc;
                  }));
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Asks for registry data first in a modal dialog owned by this control's window. Loading,
        /// tab creation and the copy happen only when the dialog returns true. If it returns false
        /// or null, the method does nothing else and the wait cursor is never started.
        /// </summary>
        void CreatePurchaseInvoiceCopy(PurchaseInvoice doc)
        {
            InputRegistryNumberWindow inputRegistryNumberWindow = new InputRegistryNumberWindow(DocType.PurchaseInvoice, "", DateTime.MinValue, "", false);
            inputRegistryNumberWindow.Owner = WindowHelper.GetWindow(this);
            bool? dialogResult = inputRegistryNumberWindow.ShowDialog();
            if (dialogResult == true)
            {
                // The dialog's values are read into locals before the wait cursor starts. The
                // deferred delegate uses these captured locals, not the window.
                string regNum1 = inputRegistryNumberWindow.RegNumber1;
                DateTime regNum2 = inputRegistryNumberWindow.RegNumber2;
                string regNum3 = inputRegistryNumberWindow.RegNumber3;
                bool isRewrite = inputRegistryNumberWindow.IsRewrite;
                BeginWaitCursor();
                try
                {
                    PersistentState state = doc.DocHeader.State;
                    DateTime eventDate = doc.DocHeader.EventDate;
                    doc.DocHeader.EventDate = DateTime.Today;

                    doc = Context.LoadPurchaseInvoice(doc);
                    VPurchaseInvoiceTabItem tab = AddPurchaseInvoiceTabItem();

                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                      delegate
                      {
                          // The copy receives the three registry fields from the dialog. The
                          // source's date and state are restored and the source is unlocked, and
                          // only then is the copy saved with `isRewrite` and shown in the tab. If
                          // the save throws, the tab stays open but empty, because the assignment
                          // comes after the save.
                          PurchaseInvoice newDoc = Context.CreateDocumentCopy(doc);
                          newDoc.RegNum1 = regNum1;
                          newDoc.RegNum2 = regNum2;
                          newDoc.RegNum3 = regNum3;
                          doc.DocHeader.EventDate = eventDate;
                          doc.DocHeader.State = state;
                          Context.UnlockDocument(doc.DocHeader);
                          Context.SavePurchaseInvoice(newDoc, isRewrite);
                          tab.PurchaseInvoice = newDoc;
                      }));
                    mainMenu.IsOpen = false;
                }
                finally
                {
                    EndWaitCursor();
                }
            }
        }

        /// <summary>
        /// Copies a PurchaseInvoicePT with the same sequence as GoodsTS. There is no registry
        /// dialog, and the copy is not saved here.
        /// </summary>
        void CreatePurchaseInvoicePTCopy(PurchaseInvoicePT doc)
        {
            BeginWaitCursor();
            try
            {
                PersistentState state = doc.DocHeader.State;
                DateTime eventDate = doc.DocHeader.EventDate;
                doc.DocHeader.EventDate = DateTime.Today;

                doc = Context.LoadPurchaseInvoicePT(doc);
                VPurchaseInvoicePTTabItem tab = AddPurchaseInvoicePTTabItem();
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                  delegate
                  {
                      PurchaseInvoicePT newDoc = Context.CreateDocumentCopy(doc);
                      doc.DocHeader.EventDate = eventDate;
                      doc.DocHeader.State = state;
                      Context.UnlockDocument(doc.DocHeader);
                      tab.PurchaseInvoicePT = newDoc;
                  }));
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Like CreatePurchaseInvoiceCopy, but the dialog also collects the finished product name
        /// and GtdRegime. The method goes on only when `ShowDialog` returns true.
        /// </summary>
        void CreateExpenseInvoiceCopy(ExpenseInvoice doc)
        {
            ExpenseInvoiceInfoWindow expenseInvoiceInfoWindow = new ExpenseInvoiceInfoWindow("", DateTime.MinValue, "", "", null, false);
            expenseInvoiceInfoWindow.Owner = WindowHelper.GetWindow(this);
            bool? dialogResult = expenseInvoiceInfoWindow.ShowDialog();
            if (dialogResult == true)
            {
                string regNum1 = expenseInvoiceInfoWindow.RegNumber1;
                DateTime regNum2 = expenseInvoiceInfoWindow.RegNumber2;
                string regNum3 = expenseInvoiceInfoWindow.RegNumber3;
                string nameFinishedProduct = expenseInvoiceInfoWindow.NameFinishedProduct;
                GtdRegime regime = expenseInvoiceInfoWindow.Regime;
                bool isRewrite = expenseInvoiceInfoWindow.IsRewrite;
                BeginWaitCursor();
                try
                {
                    PersistentState state = doc.DocHeader.State;
                    DateTime eventDate = doc.DocHeader.EventDate;
                    doc.DocHeader.EventDate = DateTime.Today;

                    doc = Context.LoadExpenseInvoice(doc);
                    VExpenseInvoiceTabItem tab = AddExpenseInvoiceTabItem();

                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                      delegate
                      {
                          // All five dialog values are written onto the copy before the source is
                          // restored and unlocked.
                          ExpenseInvoice newDoc = Context.CreateDocumentCopy(doc);
                          newDoc.RegNum1 = regNum1;
                          newDoc.RegNum2 = regNum2;
                          newDoc.RegNum3 = regNum3;
                          newDoc.NameFinishedProduct = nameFinishedProduct;
                          newDoc.Regime = regime;
                          doc.DocHeader.EventDate = eventDate;
                          doc.DocHeader.State = state;
                          Context.UnlockDocument(doc.DocHeader);
                          // The copy is saved with the `isRewrite` flag from the dialog before the
                          // tab receives it. An exception here leaves the already opened tab
                          // without a document.
                          Context.SaveExpenseInvoice(newDoc, isRewrite);
                          tab.ExpenseInvoice = newDoc;
                      }));
                    mainMenu.IsOpen = false;
                }
                finally
                {
                    EndWaitCursor();
                }
            }
        }
    }
}
