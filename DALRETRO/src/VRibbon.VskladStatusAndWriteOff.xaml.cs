/*
 * Ribbon and status-bar handlers for the Vsklad specification tabs and the Free Store expense
 * tabs, plus a reserve path for FormatDT expenses. Each handler starts by casting
 * tabs.SelectedItem to the tab type it needs. On a mismatch, some handlers throw and the
 * navigation and counter helpers just return. Slow work runs between BeginWaitCursor/EndWaitCursor
 * or a Cursor switch, with the reset in a finally block. The status-bar TextBlocks and progress
 * bar are cached into fields by their Loaded events, and the refresh methods write into them.
 * Domain work is handed to FSRegistryContext, CSRegistryContext, Context or the documents manager,
 * and the open view is refreshed afterwards.
 */
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.CSRegistry;
using DALRETRO.AppServices.FLK;
using DALRETRO.AppServices.FSRegistry;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.AppServices.Vsklad.DocumentsManager;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Helpers;
using DALRETRO.Info;
using DALRETRO.Report;
using DALRETRO.Vsklad;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Product = DALRETRO.Domain.Models.Documents.Product;

namespace DALRETRO
{
    public partial class VRibbon : UserControl, IComponentConnector
    {
        /// <summary>
        /// Replaces the open Vsklad specification with a revision chosen in RevisionsWindow, loaded
        /// from cloud storage. Nothing changes unless the dialog returns true and the cloud load
        /// reports no error.
        /// </summary>
        private void bVskladVersions_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            // Unlike the error and warning navigation handlers below, this one throws when the
            // active tab is not a Vsklad specification.
            VskladGTDTabItem vskladGTDTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (vskladGTDTabItem == null)
            {
                throw new Exception("Активная вкладка не является спецификацией \"VskladGTDTabItem\".");
            }
            Vsklad.RevisionsWindow revisionsWindow = new Vsklad.RevisionsWindow(vskladGTDTabItem.VskladGTD.ID);
            revisionsWindow.Owner = WindowHelper.GetWindow(this);
            if (revisionsWindow.ShowDialog() == true)
            {
                Cursor = Cursors.Wait;
                ThreadUtils.ProcessMessage();
                // The load does not throw on cloud failures. It fills this object, which is
                // checked after the cursor has been restored.
                CloudErrorInfo cloudErrorInfo = new CloudErrorInfo();
                Document document;
                try
                {
                    document = DocumentsManagerContext.SaveDocumentFromCloudByRev(revisionsWindow.Revision, cloudErrorInfo);
                }
                finally
                {
                    Cursor = Cursors.Arrow;
                }
                // With IsResponseError set, the short "could not load" text is shown. Any other
                // failure gets the text about the Internet connection or service availability.
                // Both cases return and leave the current tab untouched.
                if (cloudErrorInfo.IsError)
                {
                    string error = cloudErrorInfo.IsResponseError ? "Невозможно загрузить документ из облачного хранилища. Произошла ошибка." : "Во время загрузки документа из облачного хранилища произошла ошибка. Возможно, нет соединения с Интернетом, либо сервис временно не доступен. Попробуйте позже.";
                    Window window = WindowHelper.GetWindow(this);
                    CloudErrorWindow.Show(window, error, cloudErrorInfo.Message, cloudErrorInfo.IsResponseError);
                    return;
                }
                // The current specification is marked unchanged and then closed. A fresh tab is
                // added, and it receives the downloaded document only after the main menu has been
                // closed.
                try
                {
                    vskladGTDTabItem.VskladGTD.IsChanged = false;
                    CloseVskladGTD();
                    VskladGTDTabItem vskladGTDTabItem2 = AddVskladGTDTabItem();
                    if (mainMenu.IsOpen)
                    {
                        mainMenu.IsOpen = false;
                    }
                    vskladGTDTabItem2.VskladGTD = document;
                }
                finally
                {
                    Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// The counter TextBlocks are reached only through their Loaded events, so each one is
        /// stored in a field here. Both Loaded handlers call the same refresh, so whichever
        /// TextBlock loads second also gets its text filled.
        /// </summary>
        private void tbVskladErrors_Loaded(object sender, RoutedEventArgs e)
        {
            tbVskladErrors = (TextBlock)sender;
            RefreshVskladCountErrors();
        }

        /// <summary>
        /// Copies the error and warning totals of the active specification's errorsCounter into the
        /// two status TextBlocks. If there is no Vsklad tab or no counter yet, the previous text
        /// stays as it is. The null checks on each TextBlock let this run before one or both have
        /// loaded.
        /// </summary>
        public void RefreshVskladCountErrors()
        {
            VskladGTDTabItem vskladGTDTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (vskladGTDTabItem == null)
            {
                return;
            }
            if (vskladGTDTabItem.VskladGTDDocument.errorsCounter == null)
            {
                return;
            }
            if (tbVskladErrors != null)
            {
                tbVskladErrors.Text = vskladGTDTabItem.VskladGTDDocument.errorsCounter.ErrorsCount.ToString();
            }
            if (tbVskladWarnings != null)
            {
                tbVskladWarnings.Text = vskladGTDTabItem.VskladGTDDocument.errorsCounter.WarningCount.ToString();
            }
        }

        /// <summary>
        /// Both counts come from the same Products collection, counted by two different
        /// VskladContext rules. The result is shown as two labelled status-bar captions. The method
        /// returns without touching the captions when no specification is open.
        /// </summary>
        public void RefreshVskladCountProducts()
        {
            VskladGTDTabItem vskladGTDTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (vskladGTDTabItem == null || vskladGTDTabItem.VskladGTD == null)
            {
                return;
            }
            vskladStatusCountDTProducts.Content = string.Format("Кол-во товаров ДТ: {0}", VskladContext.GetDTProductCount(vskladGTDTabItem.VskladGTD.Products));
            vskladStatusCountSpecificationProducts.Content = string.Format("Кол-во товаров спецификации: {0}", VskladContext.GetSpecificationProductCount(vskladGTDTabItem.VskladGTD.Products));
        }

        /// <summary>
        /// The four navigation handlers differ only in direction (Prev/Next) and in the status
        /// searched (Error/Warning). Each asks the products tree of the active specification to
        /// move to the matching node and does nothing when no Vsklad tab is selected.
        /// </summary>
        private void bVskladMovePrevError_Click(object sender, RoutedEventArgs e)
        {
            VskladGTDTabItem vskladGTDTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (vskladGTDTabItem == null)
            {
                return;
            }
            vskladGTDTabItem.VskladGTDDocument.vProductsTree.MovePrevStatus(0, VskladParameterStatus.Error);
        }

        private void bVskladMoveNextError_Click(object sender, RoutedEventArgs e)
        {
            VskladGTDTabItem vskladGTDTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (vskladGTDTabItem == null)
            {
                return;
            }
            vskladGTDTabItem.VskladGTDDocument.vProductsTree.MoveNextStatus(0, VskladParameterStatus.Error);
        }

        private void tbVskladWarnings_Loaded(object sender, RoutedEventArgs e)
        {
            tbVskladWarnings = (TextBlock)sender;
            RefreshVskladCountErrors();
        }

        /// <summary>
        /// Keeps the progress bar editor in a field when it loads, the same way the counter
        /// TextBlocks are cached.
        /// </summary>
        private void VksklaProgressBarEdit_Loaded(object sender, RoutedEventArgs e)
        {
            vskladProgressBar = (ProgressBarEdit)sender;
        }

        private void bVskladMovePrevWarning_Click(object sender, RoutedEventArgs e)
        {
            VskladGTDTabItem vskladGTDTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (vskladGTDTabItem == null)
            {
                return;
            }
            vskladGTDTabItem.VskladGTDDocument.vProductsTree.MovePrevStatus(0, VskladParameterStatus.Warning);
        }

        private void bVskladMoveNextWarning_Click(object sender, RoutedEventArgs e)
        {
            VskladGTDTabItem vskladGTDTabItem = tabs.SelectedItem as VskladGTDTabItem;
            if (vskladGTDTabItem == null)
            {
                return;
            }
            vskladGTDTabItem.VskladGTDDocument.vProductsTree.MoveNextStatus(0, VskladParameterStatus.Warning);
        }

        /// <summary>
        /// Reuses the ribbon's nomenclature handler and passes null sender and args, so that
        /// handler must not read either of them.
        /// </summary>
        private void vCreate_ButtonNomenclatureBookClick(object sender, EventArgs e)
        {
            bNomenclature_ItemClick(null, null);
        }

        /// <summary>
        /// Handles products whose remains go negative after the write-off. Each such product is
        /// paired with candidate incoming products; the user confirms the pairing in
        /// FSProductsDetailsWindow, and the expense is then rewritten through
        /// FSRegistryContext.DetailMinusRemainsProducts.
        /// </summary>
        private void bFSMinusProductsDetails_ItemClick(object sender, ItemClickEventArgs e)
        {
            DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem vFSExpenseTabItem = tabs.SelectedItem as DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem;
            if (vFSExpenseTabItem == null)
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            FSExpense currentFSExpsense = vFSExpenseTabItem.FSExpense;
            Guid uid = currentFSExpsense.DocHeader.ID;
            // The store code is trimmed and upper-cased for the registry lookup. With no FreeStore
            // set, an empty code is passed.
            string code = (currentFSExpsense.FreeStore == null) ? "" : currentFSExpsense.FreeStore.Code.Trim().ToUpper();
            DateTime date = FSRegistryContext.GetDate(currentFSExpsense.DocHeader.EventDate.Date);
            List<Product> registeredProducts = currentFSExpsense.Items.ToList();
            // All expense rows are passed as "registered", and the rows still not recorded in the
            // registry for this document ID are filtered out of them. Only the second list is
            // checked for negative remains.
            List<Product> notRegisteredProducts = FSRegistryContext.GetNotRegisteredProducts(uid, registeredProducts);
            if (!FSRegistryContext.IsExistsMinusRemains(notRegisteredProducts))
            {
                MessageBox.Show(WindowHelper.GetWindow(this), "Товары с минусовыми остатками после списания не найдены. Детализация не требуется.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            BeginWaitCursor();
            Dictionary<Product, List<Product>> dictDetailsMinusRemainsProducts;
            try
            {
                dictDetailsMinusRemainsProducts = FSRegistryContext.GetDictDetailsMinusRemainsProducts(code, date, registeredProducts, notRegisteredProducts);
            }
            finally
            {
                EndWaitCursor();
            }
            // Every key is either detailable (AllowFSDetailProduct) or not, so the last two counts
            // add up to the first. For example, 5 keys with 3 allowed give the window the values
            // 5, 3 and 2.
            int minusRemainsProductCount = dictDetailsMinusRemainsProducts.Count;
            int allowDetailedMinusRemainsProductCount = dictDetailsMinusRemainsProducts.Keys.Count((Product a) => a.AllowFSDetailProduct);
            int notDetailedMinusRemainsProductCount = dictDetailsMinusRemainsProducts.Keys.Count((Product a) => !a.AllowFSDetailProduct);
            // When no key can be detailed, the user only sees the total count of products with
            // negative remains and the window is not opened.
            if (allowDetailedMinusRemainsProductCount == 0)
            {
                MessageBox.Show(WindowHelper.GetWindow(this), $"Невозможно выполнить детализацию товаров с минусовыми остатками после списания.\r\nНе найдены подходящие товары по приходу с идентичным идентификатором.\r\nКоличество товаров с минусовыми остатками после списания: {minusRemainsProductCount} шт.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            Window window = new FSProductsDetailsWindow(dictDetailsMinusRemainsProducts, minusRemainsProductCount, allowDetailedMinusRemainsProductCount, notDetailedMinusRemainsProductCount);
            window.Owner = WindowHelper.GetWindow(this);
            if (window.ShowDialog() == true)
            {
                // The items collection, the grid and the errors navigator are all put into update
                // mode before the expense is rewritten. The finally block ends every one of them
                // and reloads the grid data, even when detailing throws.
                BeginWaitCursor();
                try
                {
                    currentFSExpsense.Items.BeginUpdate();
                    vFSExpenseTabItem.VFSExpense.vProductsEditor.grid.BeginDataUpdate();
                    vFSExpenseTabItem.ErrorsNavigator.BeginUpdate();
                    FSRegistryContext.DetailMinusRemainsProducts(dictDetailsMinusRemainsProducts, currentFSExpsense);
                    vFSExpenseTabItem.VFSExpense.RefreshView();
                }
                finally
                {
                    currentFSExpsense.Items.EndUpdate();
                    vFSExpenseTabItem.VFSExpense.vProductsEditor.grid.EndDataUpdate();
                    vFSExpenseTabItem.VFSExpense.vProductsEditor.grid.RefreshData();
                    vFSExpenseTabItem.ErrorsNavigator.EndUpdate();
                    EndWaitCursor();
                }
            }
        }

        /// <summary>
        /// Creates Free Store expenses from declaration files. With one file selected, the expense
        /// is loaded, its registry number is confirmed, it is saved and shown in a tab. With
        /// several files, all tabs must be closed first, and the batch is handed to
        /// ImportPurchaseInvoicesWindow.
        /// </summary>
        private void vCreate_ButtonFSExpenseFromDTClick(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "Все файлы ДТ (*.xd3;*.cc)|*.xd3;*.cc|Файл ДТ (*.xd3)|*.xd3|Отчет для Свободного склада(*.cc)|*.cc|XML формата КЕДЕН (*.xml)|*.xml";
            if (openFileDialog.ShowDialog(WindowHelper.GetWindow(this)) == true)
            {
                if (openFileDialog.FileNames.Length == 1)
                {
                    string fileName = openFileDialog.FileName;
                    FSExpense fSExpense;
                    BeginWaitCursor();
                    try
                    {
                        // The comparison is exact, so only a lower-case ".xml" extension takes the
                        // KEDEN branch. Every other selected file, including .cc, goes to the XD3
                        // loader.
                        if (Path.GetExtension(fileName) == ".xml")
                        {
                            if (MessageBox.Show(WindowHelper.GetWindow(this), "Вы собираетесь загрузить XML формата КЕДЕН, вместо XD3.\nВ данном файле могут содержаться не все исходные данные в отличие от формата XD3. Продолжить загрузку?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                            {
                                // Declining the KEDEN warning returns from inside the try block,
                                // and the finally block still ends the wait cursor.
                                return;
                            }
                            fSExpense = Context.LoadFSExpenseFromXmlKeden(fileName);
                        }
                        else
                        {
                            fSExpense = Context.LoadFSExpenseFromXD3(fileName);
                        }
                    }
                    finally
                    {
                        EndWaitCursor();
                    }
                    InputRegistryNumberWindow inputRegistryNumberWindow = new InputRegistryNumberWindow(DocType.FSExpense, fSExpense.RegNum1, fSExpense.DocHeader.EventDate, fSExpense.RegNum3);
                    inputRegistryNumberWindow.Owner = WindowHelper.GetWindow(this);
                    // The registry number parts edited in the dialog are written back before
                    // saving. The date part is stored both in the expense header and in its
                    // FormatDt header. IsRewrite from the dialog is passed on to SaveFSExpense.
                    if (inputRegistryNumberWindow.ShowDialog() == true)
                    {
                        fSExpense.RegNum1 = inputRegistryNumberWindow.RegNumber1;
                        fSExpense.DocHeader.EventDate = inputRegistryNumberWindow.RegNumber2;
                        fSExpense.FormatDt.DocHeader.EventDate = inputRegistryNumberWindow.RegNumber2;
                        fSExpense.RegNum3 = inputRegistryNumberWindow.RegNumber3;
                        BeginWaitCursor();
                        try
                        {
                            Context.SaveFSExpense(fSExpense, inputRegistryNumberWindow.IsRewrite, false);
                        }
                        finally
                        {
                            EndWaitCursor();
                        }
                        // If a tab already shows an expense with the same RegNum1 and RegNum3,
                        // matched case-insensitively with the date part not compared, that tab is
                        // reused instead of adding a new one.
                        foreach (DXTabItem item in tabs.Items)
                        {
                            if (item is DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)
                            {
                                FSExpense fSExpense2 = ((DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)item).FSExpense;
                                if (string.Equals(fSExpense2.RegNum1, fSExpense.RegNum1, StringComparison.OrdinalIgnoreCase) && string.Equals(fSExpense2.RegNum3, fSExpense.RegNum3, StringComparison.OrdinalIgnoreCase))
                                {
                                    tabs.SelectedItem = item;
                                    // The document is assigned at ApplicationIdle priority. It
                                    // therefore runs after the tab selection, or the new tab, has
                                    // been processed by the dispatcher, not inside this handler.
                                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)delegate
                                    {
                                        ((DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem)item).FSExpense = fSExpense;
                                    });
                                    mainMenu.IsOpen = false;
                                    return;
                                }
                            }
                        }
                        DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem tabFSExpense = AddFSExpenseTabItem();
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)delegate
                        {
                            tabFSExpense.FSExpense = fSExpense;
                        });
                        mainMenu.IsOpen = false;
                    }
                }
                else
                {
                    // Batch loading is refused while any tab is open. The import window is shown
                    // modelessly, and DoImportFSExpenses is started right after Show.
                    if (tabs.Items.Count > 0)
                    {
                        DXMessageBox.Show(WindowHelper.GetWindow(this), "Для выполнения массовой загрузки необходимо закрыть все документы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else if (DXMessageBox.Show(WindowHelper.GetWindow(this), "Выполнить массовую загрузку выбранных деклараций?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        ImportPurchaseInvoicesWindow importPurchaseInvoicesWindow = new ImportPurchaseInvoicesWindow(openFileDialog.FileNames, true)
                        {
                            Owner = WindowHelper.GetWindow(this)
                        };
                        importPurchaseInvoicesWindow.Show();
                        importPurchaseInvoicesWindow.DoImportFSExpenses();
                    }
                }
            }
        }

        /// <summary>
        /// Fills empty FSIdentifier values of expense rows not yet registered, using the incoming
        /// declarations for the same store code and date.
        /// </summary>
        private void bLookupIdentifiersFSExpense_ItemClick(object sender, ItemClickEventArgs e)
        {
            DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem vFSExpenseTabItem = tabs.SelectedItem as DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem;
            if (vFSExpenseTabItem == null)
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            FSExpense currentFSExpsense = vFSExpenseTabItem.FSExpense;
            // A held expense is only allowed through when it is also a partial reserve. An expense
            // that is not held, or has a null IsHeld, goes on to the lookup.
            bool? isHeld = currentFSExpsense.IsHeld;
            if (isHeld == true)
            {
                isHeld = currentFSExpsense.IsPartReserve;
                if (isHeld != true)
                {
                    DXMessageBox.Show(this, "Подбор идентификаторов недоступен на проведенных документах.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }
            Guid uid = currentFSExpsense.DocHeader.ID;
            string code = currentFSExpsense.FreeStore == null ? "" : currentFSExpsense.FreeStore.Code.Trim().ToUpper();
            DateTime date = FSRegistryContext.GetDate(currentFSExpsense.DocHeader.EventDate.Date);
            List<Product> registeredProducts = currentFSExpsense.Items.ToList();
            List<Product> notRegisteredProducts = FSRegistryContext.GetNotRegisteredProducts(uid, registeredProducts);
            // The lookup is offered only if at least one unregistered row has a null or empty
            // FSIdentifier. Otherwise the user is told none is needed.
            if (!notRegisteredProducts.Any((Product a) => string.IsNullOrEmpty(a.FSIdentifier)))
            {
                DXMessageBox.Show(this, "Подбор идентификаторов не требуется.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (DXMessageBox.Show(this, "Вы действительно хотите подобрать идентификаторы и наименования на основе приходных деклараций?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                BeginWaitCursor();
                try
                {
                    // A false result means some rows got no identifier. The wait cursor is ended
                    // before each message box so the dialog shows a normal cursor, and the finally
                    // block ends it again.
                    if (!FSRegistryContext.LookupIdentifiersFSExpense(code, date, notRegisteredProducts))
                    {
                        EndWaitCursor();
                        DXMessageBox.Show(this, "Для некоторых товаров не удалось подобрать идентификаторы.\r\n\r\n1. Приходная декларация на товар отсутствует или не проведена;\r\n2. Сгруппированные товары в приходе не поддерживаются.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        EndWaitCursor();
                        DXMessageBox.Show(this, "Идентификаторы успешно подобраны.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                finally
                {
                    EndWaitCursor();
                }
            }
        }

        private void bIdentificationStatement_ItemClick(object sender, ItemClickEventArgs e)
        {
            DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem vFSExpenseTabItem = tabs.SelectedItem as DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem;
            if (vFSExpenseTabItem == null)
            {
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
            CreateIdentificationStatementReport(vFSExpenseTabItem.FSExpense, false, false);
        }

        /// <summary>
        /// Reserves remains for the active expense. A Free Store expense is recalculated and
        /// checked by FLK before FSRegistryContext reserves it. A FormatDT expense is handled only
        /// when EnableReserveInCSExpense is on, and goes through CSRegistryContext. Any other tab
        /// throws.
        /// </summary>
        private void bReserveExpense_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveFocusedElement();
            if (tabs.SelectedItem is DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem vFSExpenseTabItem)
            {
                RecalcFSExpense(vFSExpenseTabItem);
                FSExpense currentFSExpsense = vFSExpenseTabItem.FSExpense;
                BeginWaitCursor();
                List<FLKResult> fLKResults;
                try
                {
                    // For reservation, FLK runs with the RegNum3 check switched off. The current
                    // warning count from the errors navigator is passed in alongside the expense.
                    FLKConfig config = new FLKConfig
                    {
                        CheckRegNum3 = false
                    };
                    fLKResults = Context.GetFLKContext().ExecuteFSExpense(currentFSExpsense, vFSExpenseTabItem.ErrorsNavigator.WarningsCount, Context.SessionManager.Connection, config);
                }
                finally
                {
                    EndWaitCursor();
                }
                // Rows named in any FLK2 result are left out of the reserve, and the mode switches
                // to AllowReserve. For example, with 4 rows and 1 named in an FLK2 result, 3 rows
                // remain and the mode is AllowReserve.
                ReserveMode reserveMode = ReserveMode.None;
                List<Product> list = new List<Product>();
                foreach (Product item in currentFSExpsense.Items.ToList())
                {
                    bool isReservable = true;
                    foreach (FLKResult flkResult in fLKResults)
                    {
                        if (flkResult.Area == FLKArea.FLK2 && flkResult.Products != null && flkResult.Products.Contains(item))
                        {
                            isReservable = false;
                            reserveMode = ReserveMode.AllowReserve;
                            break;
                        }
                    }
                    if (isReservable)
                    {
                        list.Add(item);
                    }
                }
                // The remaining rows are narrowed to those not yet registered for this document.
                // If none are left, the mode becomes NotAllowReserve, overriding AllowReserve set
                // by the loop.
                list = FSRegistryContext.GetNotRegisteredProducts(currentFSExpsense.DocHeader.ID, list);
                if (list.Count == 0)
                {
                    reserveMode = ReserveMode.NotAllowReserve;
                }
                // The FLK window opens only when there are results. Its first argument is true
                // only if every result allows continuing, and closing it without confirmation
                // aborts the reserve.
                if (fLKResults.Count > 0)
                {
                    FLKWindow2 fLKWindow = new FLKWindow2(fLKResults.All((FLKResult a) => a.AllowContinue), reserveMode)
                    {
                        Owner = WindowHelper.GetWindow(this),
                        DataContext = fLKResults
                    };
                    if (fLKWindow.ShowDialog() != true)
                    {
                        return;
                    }
                }
                if (DXMessageBox.Show(this, "Вы действительно хотите зарезервировать расход?", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    BeginWaitCursor();
                    try
                    {
                        // The flag passed here is true only in AllowReserve mode, that is, when
                        // FLK2 excluded some rows and unregistered rows still remain.
                        FSRegistryContext.ReserveFSExpense(currentFSExpsense, list, reserveMode == ReserveMode.AllowReserve);
                        vFSExpenseTabItem.VFSExpense.RefreshView();
                    }
                    finally
                    {
                        EndWaitCursor();
                    }
                }
            }
            else
            {
                if (Context.SessionManager.UserSettingsManager.SpecialProcedures.EnableReserveInCSExpense && tabs.SelectedItem is DALRETRO.Components.FormatDTComponents.VFormatDTTabItem vFormatDTTabItem)
                {
                    FormatDt formatDT = vFormatDTTabItem.FormatDT;
                    // The FormatDT path recalculates the expense with checkProductExists on and
                    // sets UseFLKCSExpense before OpenFLK. A false result from OpenFLK stops here
                    // without asking the user.
                    CSRegistryContext.RecalcCSExpense(formatDT, formatDT.Items.ToList(), checkProductExists: true);
                    FLKConfig config2 = new FLKConfig
                    {
                        CheckRegNum3 = false
                    };
                    formatDT.UseFLKCSExpense = true;
                    if (!OpenFLK(formatDT, vFormatDTTabItem.ErrorsNavigator.WarningsCount, true, false, config2))
                    {
                        return;
                    }
                    if (DXMessageBox.Show(this, "Вы действительно хотите зарезервировать расход?", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        BeginWaitCursor();
                        try
                        {
                            CSRegistryContext.ReserveCSExpense(formatDT);
                        }
                        finally
                        {
                            EndWaitCursor();
                        }
                    }
                    return;
                }
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
        }

        /// <summary>
        /// Cancels the reserve for the same two kinds of tab as the reserve handler, with no FLK
        /// check. Only a user confirmation is needed, and the FormatDT branch again depends on
        /// EnableReserveInCSExpense.
        /// </summary>
        private void bUnreserveExpense_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (tabs.SelectedItem is DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem vFSExpenseTabItem)
            {
                FSExpense currentFSExpsense = vFSExpenseTabItem.FSExpense;
                if (DXMessageBox.Show(this, "Вы действительно хотите отменить резерв остатков?", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    BeginWaitCursor();
                    try
                    {
                        FSRegistryContext.UnreserveFSExpense(currentFSExpsense);
                        vFSExpenseTabItem.VFSExpense.RefreshView();
                    }
                    finally
                    {
                        EndWaitCursor();
                    }
                }
            }
            else
            {
                if (Context.SessionManager.UserSettingsManager.SpecialProcedures.EnableReserveInCSExpense && tabs.SelectedItem is DALRETRO.Components.FormatDTComponents.VFormatDTTabItem vFormatDTTabItem)
                {
                    FormatDt formatDT = vFormatDTTabItem.FormatDT;
                    if (DXMessageBox.Show(this, "Вы действительно хотите отменить резерв остатков?", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        BeginWaitCursor();
                        try
                        {
                            CSRegistryContext.UnreserveCSExpense(formatDT);
                        }
                        finally
                        {
                            EndWaitCursor();
                        }
                    }
                    return;
                }
                throw new Exception("Активная вкладка не является документом \"Расход\".");
            }
        }

        /// <summary>
        /// Generates write-off documents for a Free Store expense. An expense with no rows is
        /// rejected with a message.
        /// </summary>
        private void bWriteOffFromStore_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (tabs.SelectedItem is DALRETRO.Components.FreeStoreComponents.VFSExpenseTabItem vFSExpenseTabItem)
            {
                FSExpense currentFSExpsense = vFSExpenseTabItem.FSExpense;
                if (currentFSExpsense.Items.Count == 0)
                {
                    DXMessageBox.Show(this, "Расход не содержит ни одной строки", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                BeginWaitCursor();
                try
                {
                    FSExpenseWriteOffService fSExpenseWriteOffService = new FSExpenseWriteOffService();
                    // PrepareProducts groups the expense rows by currency. More than one group
                    // goes to the multi-currency path; otherwise the first group is passed to
                    // WriteOffFromStoreUnit.
                    WriteOffCheckResult writeOffCheckResult = fSExpenseWriteOffService.PrepareProducts(currentFSExpsense);
                    if (writeOffCheckResult.GroupedByCurrencyProducts.Count > 1)
                    {
                        WriteOffFromStoreMany(fSExpenseWriteOffService, currentFSExpsense, writeOffCheckResult.GroupedByCurrencyProducts);
                    }
                    else
                    {
                        WriteOffFromStoreUnit(fSExpenseWriteOffService, currentFSExpsense, writeOffCheckResult.GroupedByCurrencyProducts.First());
                    }
                }
                finally
                {
                    EndWaitCursor();
                }
            }
            else
            {
                throw new Exception("Активная вкладка не является документом \"Расход Свободного Склада\".");
            }
        }

        /// <summary>
        /// Handles the single-currency case. After the user confirms, the whole group, keyed by its
        /// Currency, is passed to GenerateByOneGroup, and declining leaves the expense unchanged.
        /// </summary>
        private void WriteOffFromStoreUnit(FSExpenseWriteOffService service, FSExpense currentFSExpsense, IGrouping<Currency, Product> result)
        {
            if (DXMessageBox.Show(this, "Вы действительно хотите сгенерировать документы списания?", "Внимание.", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            service.GenerateByOneGroup(currentFSExpsense, result);
        }
    }
}
