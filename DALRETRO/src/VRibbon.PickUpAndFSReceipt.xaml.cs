/*
 * Ribbon click handlers of VRibbon that act on the document in the selected tab of `tabs`. Each
 * handler first checks the tab type, then calls RegistryContext, CSRegistryContext or
 * AppServices.Context. Those calls are bracketed by grid BeginDataUpdate/EndDataUpdate pairs, a
 * progress window, a DXSplashScreen or the wait cursor, and each bracket is undone in a finally
 * block. A wrong tab type usually throws an Exception, while a missing warehouse or unfilled
 * fields show a warning and return. Documents that must appear in a newly added or reselected tab
 * are assigned through the dispatcher at ApplicationIdle priority, and mainMenu is closed after
 * commands that open or switch tabs.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using static DALRETRO.AppServices.Context;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Linq;
using DALRETRO.Helpers;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models;
using DALRETRO.Components.FormatDTComponents;
using DALRETRO.AppServices.Registry;
using DALRETRO.AppServices.CSRegistry;
using DALRETRO.Domain.Enum;
using DALRETRO.Controls;
using DALRETRO.Components.FreeStoreComponents;
using DevExpress.Xpf.Ribbon;
using Sector.Registry.Models;
using Microsoft.Win32;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VRibbon.xaml
    /// </summary>
    public partial class VRibbon : UserControl
    {
        #region События

        /// <summary>
        /// Handles two document kinds: an expense invoice tab always goes to
        /// RegistryContext.PickUpDT, and a CSExpense FormatDT tab goes to CSRegistryContext only
        /// when the special-procedure setting allows it; anything else ends at the throw at the
        /// bottom.
        /// </summary>
        private void bPickUpDT_ItemClick(object sender, ItemClickEventArgs e)
        {
            // `as` gives null for any other tab type, so control skips this block and tries the
            // FormatDT branch.
            var tabExpenseInvoice = tabs.SelectedItem as VExpenseInvoiceTabItem;
            if(tabExpenseInvoice != null)
            {
                var document = tabExpenseInvoice.ExpenseInvoice;
                
                // A warehouse is required before picking up; the warning returns before the
                // progress window is created, so nothing needs closing.
                if (document.FreeStore == null)
                {
                    MessageBox.Show(this.GetWindow(), "Выберите склад.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                // PickUpDT runs synchronously on the UI thread, so each ProgressChanged event
                // copies State and Percent into the window and then calls
                // ThreadUtils.ProcessMessage to let the window update between steps.
                var progress = new RegistryProgress();
                var window = new RegistryProgressWindow();
                window.Owner = this.GetWindow();
                // AllowClosing stays false while the operation runs and is set back to true in the
                // finally block just before Close.
                window.AllowClosing = false;
                window.Show();
                progress.ProgressChanged += (a, b) => {
                    window.txtState.Text = progress.State;
                    window.progressBar.Value = (double)progress.Percent;
                    ThreadUtils.ProcessMessage();                    
                };

                try
                {
                    // Grid updates are suspended while PickUpDT changes the document; the finally
                    // block ends the update and refreshes even if PickUpDT throws, so the grid is
                    // never left in the suspended state.
                    tabExpenseInvoice.VExpenseInvoiceDocument.vProductsEditor.grid.BeginDataUpdate();
                    RegistryContext.PickUpDT(document, progress);
                }
                finally
                {
                    tabExpenseInvoice.VExpenseInvoiceDocument.vProductsEditor.grid.EndDataUpdate();
                    tabExpenseInvoice.VExpenseInvoiceDocument.vProductsEditor.grid.RefreshData();
                    window.AllowClosing = true;
                    window.Close();
                }
                // Without this return, control would fall into the FormatDT check and then reach
                // the exception below.
                return;
            }
            

            // The pattern both tests the tab type and binds `tab`; with the setting off, even a
            // FormatDT tab ends at the throw.
            if (SessionManager.UserSettingsManager.SpecialProcedures.EnablePickUpDtInCSExpense && tabs.SelectedItem is VFormatDTTabItem tab)
            {
                // The null-conditional makes a FormatDT without DocHeader fail this test and fall
                // through to the throw.
                if (tab.FormatDT.DocHeader?.DocType == DocType.CSExpense)
                {
                    var formatDT = tab.FormatDT;
                    // The setting chooses which quantity every item must have: PackCount when
                    // true, QtyTransp otherwise.
                    var usePack = SessionManager.UserSettingsManager.SpecialProcedures.UsePackCountInsteadOfQtyTranspInCustomsStore;
                    // Missing and zero count the same; for example, items with PackCount 3, null
                    // and 0 give isIncomplete = true because of the second and third items.
                    var isIncomplete = usePack ? 
                        formatDT.Items.Any(a => !a.PackCount.HasValue || a.PackCount.Value == 0) 
                        : formatDT.Items.Any(a => !a.QtyTransp.HasValue || a.QtyTransp.Value == 0);
                            
                    if (isIncomplete)
                    {
                        // The field named in the message follows usePack, and each sentence begins
                        // on a new line.
                        DXMessageBox.Show($"" +
                            $"\r\nНа некоторых товарах не заполнено поле «{(usePack ? "Количество мест" : "Количество товара")}»." +
                            $"\r\nДля выполнения подбора данные поля должны быть заполнены на товарах", 
                            "Внимание!", 
                            MessageBoxButton.OK, 
                            MessageBoxImage.Exclamation);
                        return;
                    }

                    try
                    {
                        // The splash is shown only if none is active, so an outer caller's splash
                        // is reused rather than shown twice.
                        if(!DXSplashScreen.IsActive)
                        {
                            DXSplashScreen.Show<LoadingSplashScreen>();                            
                        }
                        
                        // Both the products grid and the auto grid are suspended because the
                        // merge, pick-up and recalculation below all change the items.
                        tab.VFormatDTDocument.vDTProductsEditor.grid.BeginDataUpdate();
                        tab.VFormatDTDocument.vDTAutoEditor.grid.BeginDataUpdate();

                        // The optional merge runs before PickUpDt, so the pick-up works on the
                        // merged item list.
                        if (SessionManager.UserSettingsManager.SpecialProcedures.MergeSameDimensionProductsInCSExpense)
                        {                            
                            AppServices.Context.MergeProductsCSExpense(formatDT);
                        }

                        CSRegistryContext.PickUpDt(formatDT);                        
                        // Recalculation runs after the pick-up and receives a snapshot list of all
                        // current items.
                        CSRegistryContext.RecalcCSExpense(formatDT, formatDT.Items.ToList());
                    }
                    finally
                    {
                        tab.VFormatDTDocument.vDTProductsEditor.grid.EndDataUpdate();
                        tab.VFormatDTDocument.vDTProductsEditor.grid.RefreshData();
                        tab.VFormatDTDocument.vDTAutoEditor.grid.EndDataUpdate();
                        tab.VFormatDTDocument.vDTAutoEditor.grid.RefreshData();

                        // The splash close is queued at ApplicationIdle priority, so it runs after
                        // the dispatcher has finished higher-priority work such as the grid
                        // refreshes; the IsActive check avoids closing a splash that is already
                        // gone.
                        Application.Current.Dispatcher.BeginInvoke(
                          System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                          new Action(() =>
                          {
                              if (DXSplashScreen.IsActive)
                              {
                                  DXSplashScreen.Close();
                              }
                          }));
                    }
                    
                    // The optional split runs only after pick-up and recalculation have finished,
                    // and only when the user answers Yes.
                    if (SessionManager.UserSettingsManager.SpecialProcedures.EnableSplitByConsignorAndCurrencyCSExpense)
                    {
                        var result = DXMessageBox.Show(this.GetWindow(), "Запустить разделение товаров по признаку отправителя и валюты?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if(result == MessageBoxResult.Yes)
                        {
                            // Distinct consignors over all items; merging is offered only when
                            // there are at least two.
                            var senders = formatDT.Items.Select(x => x.Consignor).Distinct();

                            if (senders.Count() > 1)
                            {
                                var window = new MergeConsignorsWindow(senders);
                                // ShowDialog returns bool?, so a null result (window closed)
                                // compares unequal to true and skips the merge.
                                var windowResult = window.ShowDialog();
                                var ok = true;
                                if (windowResult == ok)
                                {
                                    // Each entry maps a target consignor (Key) to the consignors
                                    // it absorbs (Value); for example, {A: [B, C]} sets Consignor
                                    // = A on every item whose consignor was B or C.
                                    foreach (var merge in window.MergedSendersResult)
                                    {
                                        var mergedSenders = merge.Value;
                                        foreach (var consignor in mergedSenders)
                                        {
                                            // The Where query is lazy and is enumerated inside the
                                            // BeginUpdate/EndUpdate bracket, so the reassignments
                                            // are batched per absorbed consignor.
                                            var products = formatDT.Items.Where(x => x.Consignor == consignor);
                                            formatDT.Items.BeginUpdate();
                                            try
                                            {
                                                foreach (var p in products)
                                                {
                                                    p.Consignor = merge.Key;
                                                }
                                            }
                                            finally
                                            {
                                                formatDT.Items.EndUpdate();
                                            }
                                        }
                                    }
                                }

                            }

                            // The split returns one new FormatDT per group, and the count decides
                            // what happens next: more than one opens each as a tab, exactly one
                            // means no split was needed, and zero does nothing.
                            var newFormatDTs = AppServices.Context.SplitCSExpenseByConsignorAndCurrency(formatDT.Items.ToList());

                            if (newFormatDTs.Count > 1)
                            {
                                try
                                {
                                    // The splash show and the later close are both queued with
                                    // BeginInvoke at ApplicationIdle, so they run in the order
                                    // they were queued.
                                    Application.Current.Dispatcher.BeginInvoke
                                    (
                                        System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                                          new Action(() =>
                                          {
                                              if (!DXSplashScreen.IsActive)
                                              {
                                                  DXSplashScreen.Show<LoadingSplashScreen>();
                                              }
                                          })
                                    );
                                    
                                    foreach (var newFormatDT in newFormatDTs)
                                    {
                                        // Each split document gets its own new tab; the original
                                        // tab stays open with its items unchanged.
                                        this.AddFormatDTTabItem(true, true).FormatDT = newFormatDT;
                                    }
                                    mainMenu.IsOpen = false;
                                }
                                finally
                                {
                                    Application.Current.Dispatcher.BeginInvoke
                                    (
                                        System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                                          new Action(() =>
                                          {
                                              if (DXSplashScreen.IsActive)
                                              {
                                                  DXSplashScreen.Close();
                                              }
                                          })
                                    );                                    
                                }
                            }
                            else if(newFormatDTs.Count == 1)
                            {
                                // With a single group, the new document's items are cleared and
                                // only its Consignor and currency are copied to the current
                                // document, which keeps its own items.
                                newFormatDTs[0].Items.BeginUpdate();
                                newFormatDTs[0].Items.Clear();
                                newFormatDTs[0].Items.EndUpdate();
                                formatDT.Consignor = newFormatDTs[0].Consignor;
                                formatDT.InvCostCurrencyBind = newFormatDTs[0].InvCostCurrency;
                                DXMessageBox.Show(this.GetWindow(), "Разделение документов не понадобилось, новых документов не было создано", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                        
                    }

                    
                    // This return skips the exception for a CSExpense document, whether or not the
                    // split ran.
                    return;
                }
            }

            // Reached for any other tab, when the CS setting is off, or when the FormatDT is not a
            // CSExpense.
            throw new Exception("Активная вкладка не является документом \"Расход\".");
        }

        /// <summary>
        /// Runs DetailProducts with a progress window, shows the result as a tree for confirmation,
        /// then calls ApplyDetails on OK or CancelDetails on any other outcome.
        /// </summary>
        private void bDetailProduct_ItemClick(object sender, ItemClickEventArgs e)
        {
            var tabExpenseInvoice = tabs.SelectedItem as VExpenseInvoiceTabItem;
            if(tabExpenseInvoice == null)
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }

            var document = tabExpenseInvoice.ExpenseInvoice;
            
            if(document.FreeStore == null)
            {
                MessageBox.Show(this.GetWindow(), "Выберите склад.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            var progress = new RegistryProgress();
            var window = new RegistryProgressWindow();
            window.Title = "Детализация по минусовым остаткам";
            window.Owner = this.GetWindow();
            window.AllowClosing = false;
            window.Show();
            // ProcessMessage is called twice per progress event, after both the text and the bar
            // have been set.
            progress.ProgressChanged += (a, b) => {
                window.txtState.Text = progress.State;
                window.progressBar.Value = (double)progress.Percent;
                ThreadUtils.ProcessMessage();
                ThreadUtils.ProcessMessage();
            };
            // If DetailProducts throws, the finally block still closes the window and the
            // exception propagates, so the code below runs only with a returned dictionary.
            Dictionary<Product, List<Product>> useProducts;
            try
            {
                useProducts = RegistryContext.DetailProducts(document, progress);
            }
            finally
            {
                window.AllowClosing = true;
                window.Close();
            }
            // An empty dictionary means there is nothing to detail; neither ApplyDetails nor
            // CancelDetails is called.
            if (!useProducts.Any())
            {
                MessageBox.Show(this.GetWindow(), "Детализировать товары по минусовым остаткам невозможно.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Flattens the dictionary into parent/child rows for the tree grid; for example, key K
            // with [P1, P2] gives three rows, with P1 and P2 having ParentKeyId equal to K's new
            // KeyId.
            var products = new List<Product>();
            foreach (var item in useProducts)
            {
                // The new ids are written onto the same objects that stay in useProducts, so
                // ApplyDetails and CancelDetails receive products that carry these ids.
                var newLegendId = Guid.NewGuid();
                item.Key.KeyId = newLegendId;
                products.Add(item.Key);

                foreach (var selectedProduct in item.Value)
                {
                    selectedProduct.KeyId = Guid.NewGuid();
                    selectedProduct.ParentKeyId = newLegendId;
                    products.Add(selectedProduct);
                }
            }

            var w = new DetailProductsWindow
            {
                Owner = this.GetWindow()
            };

            // All nodes are expanded so every child is visible; after the dialog, ItemsSource is
            // cleared to detach the grid from the products.
            w.grid.ItemsSource = products;
            w.view.ExpandAllNodes();
            var windowResult = w.ShowDialog();
            var ok = true;
            // A null dialog result counts as not confirmed and leads to CancelDetails.
            var isDetail = windowResult == ok;
            w.grid.ItemsSource = null;
            
            try
            {
                // Apply and cancel both run under the wait cursor with the expense invoice grid
                // suspended, and the grid is refreshed in finally even if they throw.
                BeginWaitCursor();
                tabExpenseInvoice.VExpenseInvoiceDocument.vProductsEditor.grid.BeginDataUpdate();

                if (isDetail)
                {
                    RegistryContext.ApplyDetails(document, useProducts);
                }
                else
                {
                    RegistryContext.CancelDetails(document, useProducts);
                }

            }
            finally
            {
                tabExpenseInvoice.VExpenseInvoiceDocument.vProductsEditor.grid.EndDataUpdate();
                tabExpenseInvoice.VExpenseInvoiceDocument.vProductsEditor.grid.RefreshData();
                EndWaitCursor();
            }
            
        }

        /// <summary>
        /// Loads an expense invoice from an .xd3 file, lets the user confirm or edit its
        /// registration data, saves it, then shows it in a matching open tab or a new one.
        /// </summary>
        private void vCreate_ButtonExpenseInvoiceFromDTClick(object sender, EventArgs e)
        {
            var loadWindow = new OpenFileDialog();
            // The filter shows only files with the .xd3 extension.
            loadWindow.Filter = "*.xd3|*.xd3";
            var result = loadWindow.ShowDialog(this.GetWindow());
            var ok = true;
            if (result == ok)
            {
                var path = loadWindow.FileName;
                ExpenseInvoice expenseInvoice;
                BeginWaitCursor();
                try
                {
                    // If loading throws, the finally block restores the cursor and the exception
                    // leaves the handler before any dialog appears.
                    expenseInvoice = AppServices.Context.LoadExpenseInvoiceFromXD3(path);
                }
                finally
                {
                    EndWaitCursor();
                }

                // The dialog is prefilled with the loaded values; if it is cancelled, the loaded
                // document is dropped without being saved.
                var infoWindow = new ExpenseInvoiceInfoWindow(expenseInvoice.RegNum1, expenseInvoice.RegNum2, expenseInvoice.RegNum3, expenseInvoice.NameFinishedProduct, expenseInvoice.Regime, false);
                infoWindow.Owner = this.GetWindow();
                result = infoWindow.ShowDialog();
                if(result == ok)
                {
                    expenseInvoice.RegNum1 = infoWindow.RegNumber1;
                    expenseInvoice.RegNum2 = infoWindow.RegNumber2;
                    expenseInvoice.RegNum3 = infoWindow.RegNumber3;
                    expenseInvoice.NameFinishedProduct = infoWindow.NameFinishedProduct;
                    expenseInvoice.Regime = infoWindow.Regime;

                    BeginWaitCursor();
                    try
                    {
                        // IsRewrite comes from the dialog and is passed through to the save.
                        AppServices.Context.SaveExpenseInvoice(expenseInvoice, infoWindow.IsRewrite);
                    }
                    finally
                    {
                        EndWaitCursor();
                    }                    

                    // Looks for an open expense invoice tab with the same registration number:
                    // RegNum1 and RegNum3 are compared case-insensitively (for example, "ab"
                    // matches "AB") and RegNum2 with ==.
                    foreach (DXTabItem tabItem in tabs.Items)
                    {
                        if (tabItem is VExpenseInvoiceTabItem)
                        {
                            var tab = tabItem as VExpenseInvoiceTabItem;
                            var exising = tab.ExpenseInvoice;

                            if (string.Compare(exising.RegNum1, expenseInvoice.RegNum1, true) == 0
                                && exising.RegNum2 == expenseInvoice.RegNum2
                                && string.Compare(exising.RegNum3, expenseInvoice.RegNum3, true) == 0)
                            {
                                tabs.SelectedItem = tabItem;
                                // The tab is selected first, and the saved document replaces the
                                // tab's document later at ApplicationIdle priority.
                                Application.Current.Dispatcher.BeginInvoke(
                                System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                                  new Action(() =>
                                  {
                                      (tabItem as VExpenseInvoiceTabItem).ExpenseInvoice = expenseInvoice;
                                  }));
                                mainMenu.IsOpen = false;
                                return;
                            }
                        }
                    }

                    // With no match, a new tab is added, and the document is assigned at idle
                    // priority after the tab has been inserted and selected.
                    var tabExpenseInvoice = this.AddExpenseInvoiceTabItem();
                    Application.Current.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                          new Action(() =>
                          {
                              tabExpenseInvoice.ExpenseInvoice = expenseInvoice;
                          }));
                    mainMenu.IsOpen = false;
                }
            }
        }

        private void vCreate_ButtonFindByIdentifierClick(object sender, EventArgs e)
        {
            // The window receives this ribbon and is shown non-modally, so the handler returns at
            // once.
            Window w = new FindByIdentifierWindow(this);
            w.Owner = this.GetWindow();
            w.Show();
        }

        /// <summary>
        /// For each supported DocType, an open tab with the same document ID is selected and
        /// navigated to the product; otherwise the document is loaded by DocID and opened at that
        /// product. Other DocType values match no case and do nothing.
        /// </summary>
        public void OpenBySearchResult(SearchResult searchResult)
        {
            switch (searchResult.DocType)
            {
                case DocType.PurchaseInvoice:
                    foreach (DXTabItem tabItem in tabs.Items)
                    {
                        if (tabItem is VPurchaseInvoiceTabItem
                            && ((VPurchaseInvoiceTabItem)tabItem).PurchaseInvoice.ID == searchResult.DocID)
                        {

                            tabs.SelectedItem = tabItem;
                            ((VPurchaseInvoiceTabItem)tabItem).VPurchaseInvoiceDocument.vProductsEditor.NavigateToProduct(searchResult.ProducID);
                            mainMenu.IsOpen = false;
                            return;
                        }
                    }
                    var document = AppServices.Context.LoadPurchaseInvoice(searchResult.DocID);
                    OpenPurchaseInvoice(document, searchResult.ProducID);
                    mainMenu.IsOpen = false;
                    break;
                case DocType.PurchaseInvoicePT:
                    foreach (DXTabItem tabItem in tabs.Items)
                    {
                        if (tabItem is VPurchaseInvoicePTTabItem
                            && ((VPurchaseInvoicePTTabItem)tabItem).PurchaseInvoicePT.ID == searchResult.DocID)
                        {
                            tabs.SelectedItem = tabItem;
                            ((VPurchaseInvoicePTTabItem)tabItem).VPurchaseInvoicePTDocument.vProductsEditor.NavigateToProduct(searchResult.ProducID);
                            mainMenu.IsOpen = false;
                            return;
                        }
                    }
                    var purchaseInvoicePT = AppServices.Context.LoadPurchaseInvoicePT(searchResult.DocID);
                    OpenPurchaseInvoicePT(purchaseInvoicePT, searchResult.ProducID);
                    mainMenu.IsOpen = false;
                    break;
                case DocType.ExpenseInvoice:
                    foreach (DXTabItem tabItem in tabs.Items)
                    {
                        if (tabItem is VExpenseInvoiceTabItem
                            && ((VExpenseInvoiceTabItem)tabItem).ExpenseInvoice.ID == searchResult.DocID)
                        {
                            tabs.SelectedItem = tabItem;
                            ((VExpenseInvoiceTabItem)tabItem).VExpenseInvoiceDocument.vProductsEditor.NavigateToProduct(searchResult.ProducID);
                            mainMenu.IsOpen = false;
                            return;
                        }
                    }
                    var invoice = AppServices.Context.LoadExpenseInvoice(searchResult.DocID);
                    OpenExpenseInvoice(invoice, searchResult.ProducID);
                    mainMenu.IsOpen = false;
                    break;
            }
        }

        /// <summary>
        /// Picks the source and target product lists by tab type: purchase invoices use only
        /// categorized items as the source, PT and expense invoices use all items for both, and
        /// free-store receipts switch on ReceiptType and pass true. Any other tab does nothing and
        /// throws nothing.
        /// </summary>
        private void bFillIdentifiers_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (tabs.SelectedItem is VPurchaseInvoiceTabItem)
            {
                var document = (tabs.SelectedItem as VPurchaseInvoiceTabItem).PurchaseInvoice;
                var categSourceProducts = document.Items.Where(a => a.ProductType == ProductType.Категоризированный).ToList();
                var products = document.Items.ToList();

                BeginWaitCursor();
                try
                {
                    AppServices.Context.FillIdentifiers(categSourceProducts, products);
                }
                finally
                {
                    EndWaitCursor();
                }
            }
            else if (tabs.SelectedItem is VPurchaseInvoicePTTabItem)
            {
                var products = (tabs.SelectedItem as VPurchaseInvoicePTTabItem).PurchaseInvoicePT.Items.ToList();
                BeginWaitCursor();
                try
                {
                    AppServices.Context.FillIdentifiers(products, products);
                }
                finally
                {
                    EndWaitCursor();
                }
            }
            else if (tabs.SelectedItem is VExpenseInvoiceTabItem)
            {
                var products = (tabs.SelectedItem as VExpenseInvoiceTabItem).ExpenseInvoice.Items.ToList();
                BeginWaitCursor();
                try
                {
                    AppServices.Context.FillIdentifiers(products, products);
                }
                finally
                {
                    EndWaitCursor();
                }
            }
            else if (tabs.SelectedItem is VFSReceiptTabItem)
            {
                var document = (tabs.SelectedItem as VFSReceiptTabItem).FSReceipt;
                var categSourceProducts = document.Items.Where(a => a.ProductType == ProductType.Категоризированный).ToList();
                var products = document.Items.ToList();
                BeginWaitCursor();
                try
                {
                    // ReceiptType 1 uses only categorized items as the source, like a purchase
                    // invoice; every other value, including null, uses all items.
                    if (document.ReceiptType == 1)
                    {
                        AppServices.Context.FillIdentifiers(categSourceProducts, products, true);
                    }
                    else
                    {
                        AppServices.Context.FillIdentifiers(products, products, true);
                    }
                }
                finally
                {
                    EndWaitCursor();
                }
            }
        }
        #endregion

        #region Свободный склад

        private void VCreate_ButtonReceiptBalanceNewClick(object sender, EventArgs e)
        {
            // Both creation buttons leave receiptType null; only the PT button sets isPT.
            CreateFSReceipt();
        }
        
        private void vCreate_ButtonReceiptBalanceFromPTClick(object sender, EventArgs e)
        {
            CreateFSReceipt(isPT:true);
        }

        //Создание документа свободного хранения остатков
        private void CreateFSReceipt(int? receiptType = null, bool isPT = false)
        {
            BeginWaitCursor();
            try
            {
                // The new document is created with the name "Новый" and the given receiptType,
                // which is null from both buttons in this file.
                var document = AppServices.Context.CreateFSReceipt("Новый", receiptType);
                if (isPT)
                {
                    document.IsPT = true;
                }
                // One empty item is added so the new document opens with a row ready to edit.
                document.Items.Add();
                // The tab is added and selected before the document is assigned to it.
                AddFSReceiptTabItem().FSReceipt = document;
                mainMenu.IsOpen = false;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        //добавление вкладки
        private VFSReceiptTabItem AddFSReceiptTabItem()
        {
            // The new tab is appended, made the selected tab, and the quick-access toolbar is
            // reset to its default show mode.
            var result = new VFSReceiptTabItem(tabs, this);
            tabs.Items.Add(result);
            tabs.SelectedItem = result;
            ribbon.ToolbarShowMode = RibbonQuickAccessToolbarShowMode.Default;
            return result;
        }

        #endregion

        #region FSReceipt

        private void bDeleteFSReceipt_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Pending edits are committed before the tab type check and the confirmation.
            SaveFocusedElement();

            var tab = tabs.SelectedItem as VFSReceiptTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }

            if (DXMessageBox.Show(this.GetWindow(), "Вы действительно хотите удалить документ?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The document is marked deleted first; the tab is then closed through
                // CloseFSReceiptPTTabItem, which checks the selected tab again.
                AppServices.Context.MarkDocumentDelete(tab.FSReceipt);
                CloseFSReceiptPTTabItem();
            }
        }

        /// <summary>
        /// Public entry point that closes the selected free-store receipt tab, or throws if another
        /// kind of tab is selected.
        /// </summary>
        public void CloseFSReceiptPTTabItem()
        {
            var tab = tabs.SelectedItem as VFSReceiptTabItem;
            if (tab == null)
            {
                throw new Exception("Аткивная вкладка не является документом \"Приход\".");
            }
            tab.CloseTab();
        }

        private void bSaveFSReceipt_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Commits the focused editor so its value is in the document before saving.
            SaveFocusedElement();
            SaveFSReceipt();
        }

        /// <summary>
        /// Saves the selected receipt with false as the second argument; editors stay disabled
        /// during the save and are re-enabled in finally even if the save throws.
        /// </summary>
        public void SaveFSReceipt()
        {
            var tab = tabs.SelectedItem as VFSReceiptTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }

            BeginWaitCursor();
            tab.VFSReceipt.DisableEditors();

            try
            {
                AppServices.Context.SaveFSReceipt(tab.FSReceipt, false);
            }
            finally
            {
                tab.VFSReceipt.EnableEditors();
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Commits the focused element, then saves the document to a file.
        /// </summary>
        private void bSavePFSReceipt_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            biSaveFile_Click(null, null);
        }

        void bAddFSReceiptProduct_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Commits pending edits, checks that a receipt tab is selected, then asks its view to
            // add a product.
            SaveFocusedElement();

            var tab = tabs.SelectedItem as VFSReceiptTabItem;
            if (tab == null)
            {
                throw new Exception("Активная вкладка не является документом \"Приход\".");
            }

            tab.VFSReceipt.AddProduct();
        }

        #endregion

    }
}
