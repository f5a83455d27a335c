/*
 * Handles ribbon commands for opening document files, switching tabs, building reports, stepping
 * through warnings and opening the expression tools, all acting on the shared tabs control.
 * Opening a file works one of two ways: broker-extension files go to the Vsklad path, and all
 * other files are parsed as XML, classified by document type and shown in a matching new tab. For
 * most types the tab is added at once and the document is loaded and assigned later, at
 * ApplicationIdle priority. Invoice files are loaded at once, edited through a registry-number
 * dialog and saved, then matched against open tabs so that a second tab is not created. Reports,
 * warning navigation and the errors navigator all pick their action from the runtime class of
 * tabs.SelectedItem, so a new tab class must be added to each of these chains to take part.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Linq;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using GongSolutions.Wpf.DragDrop;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Reports;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Components;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.Components.FreeStoreComponents;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.ExpressionEditors;
using DALRETRO.Helpers;
using DALRETRO.Report;
using DALRETRO.Search;
using DALRETRO.Spr;
using DALRETRO.Vsklad;
using Microsoft.Win32;
using FormatDT = DALRETRO.Domain.Models.Documents.FormatDt;

namespace DALRETRO
{
    public partial class VRibbon
    {
        #region Элементы

        /// <summary>
        /// Tracks the one open nomenclature window. The Closed handler set in
        /// bNomenclature_ItemClick resets it to null, so the next click creates a new window
        /// instead of activating a closed one.
        /// </summary>
        private DALRETRO.Spr.NomenclatureWindow nomenclatureWindow;
        /// <summary>
        /// Assigned outside this part of the class. When set, it is closed and cleared on each tab
        /// change that gets past the marking-mode check in Tabs_OnSelectionChanged.
        /// </summary>
        private DALRETRO.Vsklad.SearchReplaceWindow searchVskladReplaceWindow;
        /// <summary>
        /// Filled in by tbWarningsCount_Loaded from the sender of the Loaded event. It stays null
        /// until that event has fired, so code that reads it earlier must allow for null.
        /// </summary>
        public TextBlock tbWarningsCount
        { get; set; }

        #endregion

        #region Обработчики событий

        /// <summary>
        /// Opens one file chosen by the user and routes it by kind. A cancelled dialog returns
        /// before any parsing, metrics or cursor work.
        /// </summary>
        private void biOpenFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog   dlg     = new OpenFileDialog();
            // The description and the pattern are the same list, so the dialog offers a single
            // filter that covers all five extensions at once.
            dlg.Filter = "*.spec;*.xc3;*.sbuh;*.xd3;*.xml|*.spec;*.xc3;*.sbuh;*.xd3;*.xml";
            
            if (dlg.ShowDialog() != true)
                return;

            string fileName = dlg.FileName;

            // Broker-format files skip XML parsing entirely and return before the try block. The
            // invalid-format message and the EndWaitCursor call in finally therefore never apply
            // to them.
            if (VskladContext.GetBrokerFileExtension(fileName) != BrokerFileExtension.None)
            {
                    this.vCreate_ButtonCreateVskladGTDFromFileClick(fileName, null);
                return;
            }

            try
            {
                // A failure from loading the XML or detecting its type falls to the catch below
                // and shows the invalid-format message; nothing is added to the tabs in that case.
                XDocument doc = XDocument.Load(fileName);
                // The loaders in the cases below get the file path again, not this XDocument; the
                // document is used only to choose the case.
                DocType   type = Context.GetDocTypeByXml(doc);

                // Incremented once for each file that parsed as XML, before the switch. Files
                // whose detected type has no case below are counted too, while files that fail to
                // parse are not.
                Metrics.Inc("dalretro_open_spec_file");

                // Most cases share one pattern: start the wait cursor, add an empty tab at once,
                // then queue the file load and its assignment to the tab at ApplicationIdle. The
                // queued work runs only after this handler has returned, so after the finally
                // block, and exceptions it throws do not reach this catch.
                switch (type)
                {
                    case DocType.SpecificDocument:

                        BeginWaitCursor();
                        // The tab is added empty. Until the queued callback runs, this handler has
                        // not assigned a specification to it.
                        VSpecificationTabItem tabSP = AddSpecificationTabItem();
                        Application.Current.Dispatcher.
                            BeginInvoke(DispatcherPriority.ApplicationIdle, new Action (
                                                                            () =>
                                                                                {
                                                                                    // Uses dlg.FileName, the same path as fileName, and
                                                                                    // is read inside the deferred callback instead of
                                                                                    // now.
                                                                                    Specification specification = Context.LoadSpecificationFile(dlg.FileName);
                                                                                    tabSP.Specification = specification;
                                                                                }));
                        // The main menu is closed once the tab exists, while the load is still
                        // queued.
                        mainMenu.IsOpen = false;
                        break;

                    case DocType.FormatDTDocument:
                    case DocType.CSExpense:

                        BeginWaitCursor();
                        // The first argument is true only for CSExpense, so both document types
                        // open the same tab class and differ only by that flag.
                        VFormatDTTabItem tabDT = AddFormatDTTabItem(type == DocType.CSExpense, false);
                        Application.Current.Dispatcher.
                            BeginInvoke(DispatcherPriority.ApplicationIdle, new Action (
                                                                            () =>
                                                                                {
                                                                                    FormatDT formatDt = Context.LoadFormatDtFile(dlg.FileName);
                                                                                    tabDT.FormatDT = formatDt;
                                                                                }));
                        mainMenu.IsOpen = false;
                        break;

                    // From here on, goods TS, nomenclature, express DT, purchase invoice PT, FS
                    // receipt, FS expense and CS receipt files use the same deferred-load pattern,
                    // each with its own Add...TabItem method and loader.
                    case DocType.GoodsTS:

                        BeginWaitCursor();
                        VGoodsTSTabItem tabGoodsTS = AddGoodsTSTabItem();
                        Application.Current.Dispatcher.
                            BeginInvoke(DispatcherPriority.ApplicationIdle, new Action (
                                                                            () =>
                                                                                {
                                                                                    GoodsTS goodsTs = Context.LoadGoodsTSFile(dlg.FileName);
                                                                                    tabGoodsTS.GoodsTS = goodsTs;
                                                                                }));
                        mainMenu.IsOpen = false;
                        break;

                    case DocType.Nomenclature:

                        BeginWaitCursor();
                        VNomenclatureTabItem tabNomenclature = AddNomenclatureTabItem();
                        Application.Current.Dispatcher.
                            BeginInvoke(DispatcherPriority.ApplicationIdle, new Action (
                                                                            () =>
                                                                                {
                                                                                    Nomenclature nomenclature = Context.LoadNomenclatureFile(dlg.FileName);
                                                                                    tabNomenclature.Nomenclature = nomenclature;
                                                                                }));
                        mainMenu.IsOpen = false;
                        break;

					case DocType.ExpressDT:

						BeginWaitCursor();
						VExpressDTTabItem tabExpressDT = AddExpressDTTabItem();
						Application.Current.Dispatcher.
							BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
																			() =>
																			{
																				ExpressDT expressDt = Context.LoadExpressDTFile(dlg.FileName);
																				tabExpressDT.ExpressDT = expressDt;
																			}));
						mainMenu.IsOpen = false;
						break;

					// The invoice is loaded right away inside the try block, because the dialog is
					// prefilled from its three registry numbers. A load error here reaches the
					// catch below.
					case DocType.PurchaseInvoice:
                        {
                            PurchaseInvoice purchaseInvoice = Context.LoadPurchaseInvoiceFile(dlg.FileName);

                            InputRegistryNumberWindow inputRegistryNumberWindow = new InputRegistryNumberWindow(DocType.PurchaseInvoice, purchaseInvoice.RegNum1, purchaseInvoice.RegNum2, purchaseInvoice.RegNum3, false);
                            inputRegistryNumberWindow.Owner = WindowHelper.GetWindow(this);
                            // Cancelling the dialog opens nothing and saves nothing, and the wait
                            // cursor is not started.
                            if (inputRegistryNumberWindow.ShowDialog() == true)
                            {
                                BeginWaitCursor();
                                // The edited numbers are written back before saving, so both the
                                // save and the search for an open tab below use the dialog's
                                // values and not the file's.
                                purchaseInvoice.RegNum1 = inputRegistryNumberWindow.RegNumber1;
                                purchaseInvoice.RegNum2 = inputRegistryNumberWindow.RegNumber2;
                                purchaseInvoice.RegNum3 = inputRegistryNumberWindow.RegNumber3;

                                // The dialog's IsRewrite choice is passed through unchanged to the
                                // save.
                                Context.SavePurchaseInvoice(purchaseInvoice, inputRegistryNumberWindow.IsRewrite);

                                // Looks for an already open purchase invoice with the same
                                // numbers. RegNum1 and RegNum3 are compared ignoring case and
                                // RegNum2 with ==, so an open tab with RegNum1 "ab" matches a
                                // saved RegNum1 "AB". The first match is selected, and the method
                                // returns without adding a tab.
                                foreach (DXTabItem tabItem in tabs.Items)
                                {
                                    if (tabItem is VPurchaseInvoiceTabItem)
                                    {
                                        PurchaseInvoice pi = ((VPurchaseInvoiceTabItem)tabItem).PurchaseInvoice;
                                        if (String.Compare(pi.RegNum1, purchaseInvoice.RegNum1, true) == 0 &&
                                            pi.RegNum2 == purchaseInvoice.RegNum2 &&
                                            String.Compare(pi.RegNum3, purchaseInvoice.RegNum3, true) == 0)
                                        {
                                            this.tabs.SelectedItem = tabItem;
                                            mainMenu.IsOpen = false;

                                            // Selection is applied again at ApplicationIdle, after
                                            // the dispatcher's pending higher-priority work, so
                                            // the matched tab ends up selected.
                                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                                                  new Action(() => { tabItem.IsSelected = true; }));

                                            mainMenu.IsOpen = false;
                                            // Returning from inside the try block still runs the
                                            // finally block, so EndWaitCursor is called here as
                                            // well.
                                            return;
                                        }
                                    }
                                }

                                // With no matching tab, a new tab is added and the already saved
                                // invoice is assigned at idle priority. Unlike the other cases,
                                // nothing is loaded inside the callback.
                                VPurchaseInvoiceTabItem tabPurchaseInvoice = AddPurchaseInvoiceTabItem();
                                Application.Current.Dispatcher.
                                    BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                                                                                    () =>
                                                                                    {
                                                                                        tabPurchaseInvoice.PurchaseInvoice = purchaseInvoice;
                                                                                    }));
                                mainMenu.IsOpen = false;
                            }
                        }
                        break;

                    // Purchase invoice PT files skip the registry-number dialog and open straight
                    // into a new tab, like the plain document types.
                    case DocType.PurchaseInvoicePT:

                        BeginWaitCursor();
                        VPurchaseInvoicePTTabItem tabPurchaseInvoicePT = AddPurchaseInvoicePTTabItem();
                        Application.Current.Dispatcher.
                            BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                                                                            () =>
                                                                            {
                                                                                PurchaseInvoicePT purchaseInvoicePT = Context.LoadPurchaseInvoicePTFile(dlg.FileName);
                                                                                tabPurchaseInvoicePT.PurchaseInvoicePT = purchaseInvoicePT;
                                                                            }));
                        mainMenu.IsOpen = false;
                        break;

                    // Follows the same flow as the purchase invoice, but the finished-product name
                    // and the regime are also edited in the dialog before saving.
                    case DocType.ExpenseInvoice:
                        {
                            ExpenseInvoice expenseInvoice = Context.LoadExpenseInvoiceFile(dlg.FileName);

                            ExpenseInvoiceInfoWindow expenseInvoiceInfoWindow = new ExpenseInvoiceInfoWindow(expenseInvoice.RegNum1, expenseInvoice.RegNum2, expenseInvoice.RegNum3, expenseInvoice.NameFinishedProduct, expenseInvoice.Regime, false);
                            expenseInvoiceInfoWindow.Owner = WindowHelper.GetWindow(this);
                            if (expenseInvoiceInfoWindow.ShowDialog() == true)
                            {
                                BeginWaitCursor();
                                expenseInvoice.RegNum1 = expenseInvoiceInfoWindow.RegNumber1;
                                expenseInvoice.RegNum2 = expenseInvoiceInfoWindow.RegNumber2;
                                expenseInvoice.RegNum3 = expenseInvoiceInfoWindow.RegNumber3;
                                expenseInvoice.NameFinishedProduct = expenseInvoiceInfoWindow.NameFinishedProduct;
                                expenseInvoice.Regime = expenseInvoiceInfoWindow.Regime;

                                Context.SaveExpenseInvoice(expenseInvoice, expenseInvoiceInfoWindow.IsRewrite);

                                // A match also requires NameFinishedProduct to be equal, ignoring
                                // case. Regime is not compared, so an open tab with the same
                                // numbers and name is selected even if its regime differs from the
                                // one just saved.
                                foreach (DXTabItem tabItem in tabs.Items)
                                {
                                    if (tabItem is VExpenseInvoiceTabItem)
                                    {
                                        ExpenseInvoice ei = ((VExpenseInvoiceTabItem)tabItem).ExpenseInvoice;
                                        if (String.Compare(ei.RegNum1, expenseInvoice.RegNum1, true) == 0 &&
                                            ei.RegNum2 == expenseInvoice.RegNum2 &&
                                            String.Compare(ei.RegNum3, expenseInvoice.RegNum3, true) == 0 &&
                                            String.Compare(ei.NameFinishedProduct, expenseInvoice.NameFinishedProduct, true) == 0)
                                        {
                                            this.tabs.SelectedItem = tabItem;
                                            mainMenu.IsOpen = false;

                                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                                                  new Action(() => { tabItem.IsSelected = true; }));

                                            mainMenu.IsOpen = false;
                                            return;
                                        }
                                    }
                                }

                                VExpenseInvoiceTabItem tabExpenseInvoice = AddExpenseInvoiceTabItem();
                                Application.Current.Dispatcher.
                                    BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                                                                                    () =>
                                                                                    {
                                                                                        tabExpenseInvoice.ExpenseInvoice = expenseInvoice;
                                                                                    }));
                                mainMenu.IsOpen = false;
                            }
                        }
                        break;

                    case DocType.FSReceipt:

                        BeginWaitCursor();
                        VFSReceiptTabItem tabFSReceipt = AddFSReceiptTabItem();
                        Application.Current.Dispatcher.
                            BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                                                                            () =>
                                                                            {
                                                                                FSReceipt fsReceipt = Context.LoadFSReceiptFile(dlg.FileName);
                                                                                tabFSReceipt.FSReceipt = fsReceipt;
                                                                            }));
                        mainMenu.IsOpen = false;
                        break;

                    case DocType.FSExpense:

                        BeginWaitCursor();
                        VFSExpenseTabItem tabFSExpense = AddFSExpenseTabItem();
                        Application.Current.Dispatcher.
                            BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                                                                            () =>
                                                                            {
                                                                                FSExpense fsExpense = Context.LoadFSExpenseFile(dlg.FileName);
                                                                                tabFSExpense.FSExpense = fsExpense;
                                                                            }));
                        mainMenu.IsOpen = false;
                        break;

                    case DocType.CSReceipt:
                        BeginWaitCursor();
                        VCSReceiptTabItem tabCSReceipt = AddCSReceiptTabItem();
                        Application.Current.Dispatcher.
                            BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                                                                            () =>
                                                                            {
                                                                                CSReceipt csReceipt = Context.LoadCSReceiptFile(dlg.FileName);
                                                                                tabCSReceipt.CSReceipt = csReceipt;
                                                                            }));
                        mainMenu.IsOpen = false;
                        break;

                    // Any detected type without a case above gets the same message as a file that
                    // failed to parse.
                    default:
                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Неверный формат файла.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                }
            }
            catch
            {
                // Catches every exception from the synchronous part of the switch, including
                // invoice loads, saves and dialogs, and reports each one as an invalid file
                // format.
                DXMessageBox.Show(WindowHelper.GetWindow(this), "Неверный формат файла.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every exit from the try block, including the early returns after an
                // existing invoice tab is selected.
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Keeps the ribbon's status bars and search state in step with the selected tab. When
        /// CheckAndApplyMarkingMode returns true, everything below is skipped, including closing
        /// the Vsklad search window.
        /// </summary>
        private void Tabs_OnSelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            if (CheckAndApplyMarkingMode())
                return;

            VProductsEditor ve = GetActiveProductsEditor();
            // The shared search window's grid changes only when the new tab has a products editor;
            // otherwise it keeps the previous grid.
            if (ve != null) DALRETRO.Search.SearchReplaceWindow.SearchGrid = ve.grid;

            statusCloud.IsVisible = e.NewSelectedItem is VGoodsTSTabItem;

            // Vsklad tabs get their own status bar, and its error and product counts are refreshed
            // on every switch to such a tab. All other tabs, and a null selection, show the
            // standard bar.
            if (e.NewSelectedItem is VskladGTDTabItem)
            {
                this.dalretroStatusBar.Visibility = Visibility.Collapsed;
                this.vskladStatusBar.Visibility = Visibility.Visible;
                RefreshVskladCountErrors();
                RefreshVskladCountProducts();
            }
            else
            {
                this.vskladStatusBar.Visibility = Visibility.Collapsed;
                this.dalretroStatusBar.Visibility = Visibility.Visible;

            }

			// Closed and cleared on each tab change that reaches this point, whatever the new tab
			// is.
			if (searchVskladReplaceWindow != null)
			{
				searchVskladReplaceWindow.Close();
				searchVskladReplaceWindow = null;
			}
		}

        /// <summary>
        /// Chooses a report type and a builder for the document in the selected tab, then shows the
        /// templates window modally. Any tab class not listed here, such as a specification or
        /// Vsklad tab, makes the method throw before a window opens.
        /// </summary>
        private void bReports_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Both start unset. Every branch below sets both of them or throws, so the templates
            // window never gets None with a null builder.
            ReportType type = ReportType.None;
            ReportBuilder builder = null;

            if (tabs.SelectedItem is VFormatDTTabItem)
            {
                type = ReportType.FormatDT;
                builder = new FormatDTReportBuilder(((VFormatDTTabItem)tabs.SelectedItem).FormatDT);
            }
            else if (tabs.SelectedItem is VGoodsTSTabItem)
            {
                type = ReportType.GoodsTS;
                builder = new GoodsTSReportBuilder(((VGoodsTSTabItem)tabs.SelectedItem).GoodsTS);
            }
            else if (tabs.SelectedItem is VNomenclatureTabItem)
            {
                type = ReportType.Nomenclature;
                builder = new NomenclatureDocumentReportBuilder(((VNomenclatureTabItem)tabs.SelectedItem).Nomenclature);
            }
            else if (tabs.SelectedItem is VExpressDTTabItem)
            {
                // Express DT has two report kinds, and the choice depends on whether the
                // document's tabGeneral item is currently selected.
                if (((VExpressDTTabItem)tabs.SelectedItem).VExpressDTDocument.tabGeneral.IsSelected)
                {
                    type = ReportType.ExpressDT1;
                    builder = new ExpressDTDocumentReportBuilder(((VExpressDTTabItem)tabs.SelectedItem).ExpressDT);
                }
                else
                {
                    type = ReportType.ExpressDT2;
                    builder = new ExpressDT2DocumentReportBuilder(((VExpressDTTabItem)tabs.SelectedItem).ExpressDT);
                }
            }
            else if (tabs.SelectedItem is VPurchaseInvoiceTabItem)
            {
                type = ReportType.PurchaseInvoice;
                builder = new PurchaseInvoiceReportBuilder(((VPurchaseInvoiceTabItem)tabs.SelectedItem).PurchaseInvoice);
            }
            else if (tabs.SelectedItem is VPurchaseInvoicePTTabItem)
            {
                type = ReportType.PurchaseInvoicePT;
                builder = new PurchaseInvoicePTReportBuilder(((VPurchaseInvoicePTTabItem)tabs.SelectedItem).PurchaseInvoicePT);
            }
            else if (tabs.SelectedItem is VExpenseInvoiceTabItem)
            {
                type = ReportType.ExpenseInvoice;
                builder = new ExpenseInvoiceReportBuilder(((VExpenseInvoiceTabItem)tabs.SelectedItem).ExpenseInvoice);
            }
            else if (tabs.SelectedItem is VFSReceiptTabItem)
            {
                type = ReportType.FSReceipt;
                builder = new FSReceiptReportBuilder(((VFSReceiptTabItem)tabs.SelectedItem).FSReceipt);
            }
            else if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                VFSExpenseTabItem tab = (VFSExpenseTabItem)tabs.SelectedItem;

                // An FS expense tab in FormatDT mode reports its embedded FormatDt with the
                // FormatDT builder, exactly as a FormatDT tab would.
                if (tab.IsFormatDT)
                {
                    type = ReportType.FormatDT;
                    builder = new FormatDTReportBuilder(tab.FSExpense.FormatDt);
                }
                else
                {
                    type = ReportType.FSExpense;
                    builder = new FSExpenseReportBuilder(((VFSExpenseTabItem)tabs.SelectedItem).FSExpense);
                }
            }
            else if (tabs.SelectedItem is VCSReceiptTabItem)
            {
                type = ReportType.FSReceipt;
                builder = new CSReceiptReportBuilder(((VCSReceiptTabItem)tabs.SelectedItem).CSReceipt);
            }

            else
                throw new Exception("Не определен тип вкладки.");


            // The window is owned by the ribbon's host window and shown modally, so this handler
            // waits until it closes.
            Window win = new ReportTemplatesWindow (type, builder);
            win.Owner = WindowHelper.GetWindow(this);
            win.ShowDialog();
        }

        private void tbWarningsCount_Loaded(object sender, RoutedEventArgs e)
        {
            // The sender is cast directly, so this handler must only be attached to a TextBlock;
            // anything else throws an InvalidCastException.
            this.tbWarningsCount = (TextBlock)sender;
        }

        /// <summary>
        /// Forwards the call to the selected tab's document, testing each tab class in turn and
        /// stopping at the first match. A selection of any other class, or no selection, does
        /// nothing.
        /// </summary>
        private void bMovePrevWarning_Click(object sender, RoutedEventArgs e)
        {
            VFormatDTTabItem formatDTTab = this.tabs.SelectedItem as VFormatDTTabItem;
            if (formatDTTab != null)
            {
                formatDTTab.VFormatDTDocument.MovePrevWarning();
                return;
            }

            VGoodsTSTabItem goodsTSTab = this.tabs.SelectedItem as VGoodsTSTabItem;
            if (goodsTSTab != null)
            {
                goodsTSTab.VGoodsTSDocument.MovePrevWarning();
                return;
            }

            VNomenclatureTabItem nomenclatureTab = this.tabs.SelectedItem as VNomenclatureTabItem;
            if (nomenclatureTab != null)
            {
                nomenclatureTab.VNomenclatureDocument.MovePrevWarning();
                return;
            }

            VExpressDTTabItem expressDT = this.tabs.SelectedItem as VExpressDTTabItem;
            if (expressDT != null)
            {
                expressDT.VExpressDTDocument.MovePrevWarning();
                return;
            }

            VPurchaseInvoiceTabItem purchaseInvoiceTab = this.tabs.SelectedItem as VPurchaseInvoiceTabItem;
            if (purchaseInvoiceTab != null)
            {
                purchaseInvoiceTab.VPurchaseInvoiceDocument.MovePrevWarning();
                return;
            }

            VPurchaseInvoicePTTabItem purchaseInvoicePTTab = this.tabs.SelectedItem as VPurchaseInvoicePTTabItem;
            if (purchaseInvoicePTTab != null)
            {
                purchaseInvoicePTTab.VPurchaseInvoicePTDocument.MovePrevWarning();
                return;
            }

            VExpenseInvoiceTabItem expenseInvoiceTab = this.tabs.SelectedItem as VExpenseInvoiceTabItem;
            if (expenseInvoiceTab != null)
            {
                expenseInvoiceTab.VExpenseInvoiceDocument.MovePrevWarning();
                return;
            }

            VFSReceiptTabItem fsReceiptTab = this.tabs.SelectedItem as VFSReceiptTabItem;
            if (fsReceiptTab != null)
            {
                fsReceiptTab.VFSReceipt.MovePrevWarning();
                return;
            }

            VFSExpenseTabItem fsExpenseTab = this.tabs.SelectedItem as VFSExpenseTabItem;
            if (fsExpenseTab != null)
            {
                fsExpenseTab.VFSExpense.MovePrevWarning();
                return;
            }

            // Specification tabs take part in warning navigation here, although GetErrorsNavigator
            // has no case for them.
            VSpecificationTabItem specificationTab = this.tabs.SelectedItem as VSpecificationTabItem;
            if (specificationTab != null)
            {
                specificationTab.VSpecificationDocument.MovePrevWarning();
                return;
            }

            VCSReceiptTabItem csReceiptTab = this.tabs.SelectedItem as VCSReceiptTabItem;
            if (csReceiptTab != null)
            {
                csReceiptTab.VCSReceipt.MovePrevWarning();
                return;
            }
        }

        /// <summary>
        /// Mirrors bMovePrevWarning_Click with the same tab order and the same no-op for tabs it
        /// does not match; a new tab class must be added to both handlers.
        /// </summary>
        private void bMoveNextWarning_Click(object sender, RoutedEventArgs e)
        {
            VFormatDTTabItem formatDTTab = this.tabs.SelectedItem as VFormatDTTabItem;
            if (formatDTTab != null)
            {
                formatDTTab.VFormatDTDocument.MoveNextWarning();
                return;
            }

            VGoodsTSTabItem goodsTSTab = this.tabs.SelectedItem as VGoodsTSTabItem;
            if (goodsTSTab != null)
            {
                goodsTSTab.VGoodsTSDocument.MoveNextWarning();
                return;
            }

            VNomenclatureTabItem nomenclatureTab = this.tabs.SelectedItem as VNomenclatureTabItem;
            if (nomenclatureTab != null)
            {
                nomenclatureTab.VNomenclatureDocument.MoveNextWarning();
                return;
            }

            VExpressDTTabItem expressDT = this.tabs.SelectedItem as VExpressDTTabItem;
            if (expressDT != null)
            {
                expressDT.VExpressDTDocument.MoveNextWarning();
                return;
            }

            VPurchaseInvoiceTabItem purchaseInvoiceTab = this.tabs.SelectedItem as VPurchaseInvoiceTabItem;
            if (purchaseInvoiceTab != null)
            {
                purchaseInvoiceTab.VPurchaseInvoiceDocument.MoveNextWarning();
                return;
            }

            VPurchaseInvoicePTTabItem purchaseInvoicePTTab = this.tabs.SelectedItem as VPurchaseInvoicePTTabItem;
            if (purchaseInvoicePTTab != null)
            {
                purchaseInvoicePTTab.VPurchaseInvoicePTDocument.MoveNextWarning();
                return;
            }

            VExpenseInvoiceTabItem expenseInvoiceTab = this.tabs.SelectedItem as VExpenseInvoiceTabItem;
            if (expenseInvoiceTab != null)
            {
                expenseInvoiceTab.VExpenseInvoiceDocument.MoveNextWarning();
                return;
            }

            VFSReceiptTabItem fsReceiptTab = this.tabs.SelectedItem as VFSReceiptTabItem;
            if (fsReceiptTab != null)
            {
                fsReceiptTab.VFSReceipt.MoveNextWarning();
                return;
            }

            VFSExpenseTabItem fsExpenseTab = this.tabs.SelectedItem as VFSExpenseTabItem;
            if (fsExpenseTab != null)
            {
                fsExpenseTab.VFSExpense.MoveNextWarning();
                return;
            }

            VSpecificationTabItem specificationTab = this.tabs.SelectedItem as VSpecificationTabItem;
            if (specificationTab != null)
            {
                specificationTab.VSpecificationDocument.MoveNextWarning();
                return;
            }

            VCSReceiptTabItem csReceiptTab = this.tabs.SelectedItem as VCSReceiptTabItem;
            if (csReceiptTab != null)
            {
                csReceiptTab.VCSReceipt.MoveNextWarning();
                return;
            }
        }

        #endregion

        #region Помощники

        /// <summary>
        /// Returns the errors navigator of the selected tab, or null when the selection is none of
        /// these classes. Specification and Vsklad tabs also get null, so callers must check for
        /// it.
        /// </summary>
        private DALRETRO.AppServices.ErrorsNavigator.ErrorsNavigator GetErrorsNavigator ()
        {
            VFormatDTTabItem formatDTTab = this.tabs.SelectedItem as VFormatDTTabItem;
            if (formatDTTab != null)
            {
                return formatDTTab.ErrorsNavigator;
            }

            VGoodsTSTabItem goodsTSTab = this.tabs.SelectedItem as VGoodsTSTabItem;
            if (goodsTSTab != null)
            {
                return goodsTSTab.ErrorsNavigator;
            }

            VNomenclatureTabItem nomenclatureTab = this.tabs.SelectedItem as VNomenclatureTabItem;
            if (nomenclatureTab != null)
            {
                return nomenclatureTab.ErrorsNavigator;
            }

            VExpressDTTabItem expressDT = this.tabs.SelectedItem as VExpressDTTabItem;
            if (expressDT != null)
            {
                return expressDT.ErrorsNavigator;
            }

            VPurchaseInvoiceTabItem purchaseInvoiceTab = this.tabs.SelectedItem as VPurchaseInvoiceTabItem;
            if (purchaseInvoiceTab != null)
            {
                return purchaseInvoiceTab.ErrorsNavigator;
            }

            VPurchaseInvoicePTTabItem purchaseInvoicePTTab = this.tabs.SelectedItem as VPurchaseInvoicePTTabItem;
            if (purchaseInvoicePTTab != null)
            {
                return purchaseInvoicePTTab.ErrorsNavigator;
            }

            VExpenseInvoiceTabItem expenseInvoiceTab = this.tabs.SelectedItem as VExpenseInvoiceTabItem;
            if (expenseInvoiceTab != null)
            {
                return expenseInvoiceTab.ErrorsNavigator;
            }

            VFSReceiptTabItem fsReceiptTab = this.tabs.SelectedItem as VFSReceiptTabItem;
            if (fsReceiptTab != null)
            {
                return fsReceiptTab.ErrorsNavigator;
            }

            VFSExpenseTabItem fsExpenseTab = this.tabs.SelectedItem as VFSExpenseTabItem;
            if (fsExpenseTab != null)
            {
                // An FS expense tab holds two navigators, and the one returned follows its
                // IsFormatDT mode, in line with the report choice in bReports_ItemClick.
                if (!fsExpenseTab.IsFormatDT)
                    return fsExpenseTab.ErrorsNavigator;
                else
                    return fsExpenseTab.ErrorsNavigatorDT;
            }

            VCSReceiptTabItem csReceiptTab = this.tabs.SelectedItem as VCSReceiptTabItem;
            if (csReceiptTab != null)
            {
                return csReceiptTab.ErrorsNavigator;
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Keeps a single modeless nomenclature window: the first click creates and shows it, and
        /// later clicks only activate it until it is closed.
        /// </summary>
        private void bNomenclature_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (nomenclatureWindow == null)
            {
                nomenclatureWindow = new DALRETRO.Spr.NomenclatureWindow();
                nomenclatureWindow.Owner = WindowHelper.GetWindow(this);
                // Clearing the field on close is what lets the next click build a new window
                // instead of reusing a closed one.
                nomenclatureWindow.Closed += (s, a) =>
                {
                    nomenclatureWindow = null;
                };

                nomenclatureWindow.Show();
            }
            else
                nomenclatureWindow.Activate();
        }

        /// <summary>
        /// Opens the calculated-fields editor for the selected document. Only four tab kinds are
        /// supported, and any other throws before the editor is created.
        /// </summary>
        private void bCalculatedFields_ItemClick (object sender, ItemClickEventArgs e)
        {
            DALRETRO.Domain.Expressions.IExpressionDocument doc;
            ExpressionEditorMode mode;

            // Each supported tab supplies an IExpressionDocument together with the editor mode
            // that matches it.
            if (tabs.SelectedItem is VFormatDTTabItem)
            {
                doc  = ((VFormatDTTabItem)tabs.SelectedItem).FormatDT;
                mode = ExpressionEditorMode.FormatDT;
            }
            else if (tabs.SelectedItem is VGoodsTSTabItem)
            {
                doc  = ((VGoodsTSTabItem)tabs.SelectedItem).GoodsTS;
                mode = ExpressionEditorMode.GoodsTS;
            }
            else if (tabs.SelectedItem is VNomenclatureTabItem)
            {
                doc  = ((VNomenclatureTabItem)tabs.SelectedItem).Nomenclature;
                mode = ExpressionEditorMode.Nomenclature;
            }
            else if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                // An FS expense tab is edited through its embedded FormatDt, so it uses FormatDT
                // mode rather than a mode of its own.
                doc  = ((VFSExpenseTabItem)tabs.SelectedItem).FSExpense.FormatDt;
                mode = ExpressionEditorMode.FormatDT;
            }
            else
                throw new Exception("Не определен тип вкладки.");

            ExpressionEditorWindow editor = new ExpressionEditorWindow();
            editor.Owner = WindowHelper.GetWindow(this);
            editor.SetData(doc, mode, null);
            editor.ShowDialog();
        }

        /// <summary>
        /// Uses the same tab selection as bCalculatedFields_ItemClick, without an editor mode, and
        /// throws for the same unsupported tabs.
        /// </summary>
        private void bCalculatedSchemas_ItemClick(object sender, ItemClickEventArgs e)
        {
            DALRETRO.Domain.Expressions.IExpressionDocument doc;

            if (tabs.SelectedItem is VFormatDTTabItem)
            {
                doc = ((VFormatDTTabItem)tabs.SelectedItem).FormatDT;
            }
            else if (tabs.SelectedItem is VGoodsTSTabItem)
            {
                doc = ((VGoodsTSTabItem)tabs.SelectedItem).GoodsTS;
            }
            else if (tabs.SelectedItem is VNomenclatureTabItem)
            {
                doc = ((VNomenclatureTabItem)tabs.SelectedItem).Nomenclature;
            }
            else if (tabs.SelectedItem is VFSExpenseTabItem)
            {
                doc = (((VFSExpenseTabItem)tabs.SelectedItem).FSExpense.FormatDt);
            }
            else
                throw new Exception("Не определен тип вкладки.");

            ExpressionSchemas schemas = new ExpressionSchemas(doc);
            schemas.Owner = WindowHelper.GetWindow(this);
            // A cancelled dialog shows nothing. After a confirmed dialog, IsValid chooses between
            // a success notice and the dialog's own Msg, which is shown as a warning.
            if (schemas.ShowDialog() == true)
            {
                if (schemas.IsValid == true)
                    DXMessageBox.Show(this, "Выбранная схема успешно применена.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                else
                    DXMessageBox.Show(this, schemas.Msg, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
