/*
 * Builds a tab that edits one ExpressDT document with its two headers and two item lists. The
 * constructor builds the content view, the tab header and the error navigator, and leaves the edit
 * buttons disabled. The ExpressDT setter then binds the document, subscribes to its state, header
 * and item events, and to tab switches. Every refresh method exits early unless this tab is the
 * selected one, so tabs that are not in view leave the shared ribbon and window title alone.
 * CloseTab may save, then unlocks both headers, and DeleteTab removes every subscription before
 * removing the tab.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices;
using DALRETRO.Controls;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.Info;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using GongSolutions.Wpf.DragDrop;

namespace DALRETRO
{
    public class VExpressDTTabItem : VBaseTabItem
    {
        /// <summary>
        /// Stays null until the ExpressDT setter runs, and the constructor disables the buttons for
        /// that reason.
        /// </summary>
        private ExpressDT expressDT;
        private readonly DXTabControl tabs;
        private readonly VRibbon ribbon;
        private readonly VExpressDTDocument vExpressDTDocument;
        private readonly AppServices.ErrorsNavigator.ErrorsNavigator errorsNavigator;
        private readonly Grid gridHeader;
        private readonly TextBlock tbHeader;
        /// <summary>
        /// Holds the comment returned by the lock check on Header1. RefreshWindowHeader overwrites
        /// it each time it runs while this tab is selected.
        /// </summary>
        public string LockUser = null;
        /// <summary>
        /// Both arguments are required because the ribbon and the tab control are shared with other
        /// tabs. The ribbon is switched to the ExpressDT pages and the edit buttons stay disabled
        /// until a document is assigned.
        /// </summary>
        public VExpressDTTabItem(DXTabControl tabs, VRibbon ribbon)
        {
            if (tabs == null)
                throw new ArgumentNullException("tabs", "tabs is null.");
            if (ribbon == null)
                throw new ArgumentNullException("ribbon", "ribbon is null.");

            this.tabs = tabs;
            this.ribbon = ribbon;

            errorsNavigator = new AppServices.ErrorsNavigator.ErrorsNavigator();
            errorsNavigator.PropertyChanged += errorsNavigator_PropertyChanged;
            vExpressDTDocument = new VExpressDTDocument(ribbon, errorsNavigator);
            this.Content = vExpressDTDocument;

            // Relative pack URIs that point at images built into the DALRETRO assembly.
            BitmapImage imageSource = new BitmapImage(new Uri(@"/DALRETRO;component/Images/express_dt2_16x16.png", UriKind.Relative));
            this.Icon = new Image() { Source = imageSource };

            BitmapImage imageCloseTab = new BitmapImage(new Uri(@"/DALRETRO;component/Images/close_tab_18x18.png", UriKind.Relative));

            // The header has two columns: a stretching column for the title text and a fixed
            // 22-pixel column for the 18-pixel close image.
            gridHeader = new Grid() { Width = 165 };
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition());
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(22) });

            tbHeader = new TextBlock();
            gridHeader.Children.Add(tbHeader);

            Image imgCloseTab = new Image() { Source = imageCloseTab, Width = 18, Height = 18 };
            gridHeader.Children.Add(imgCloseTab);
            imgCloseTab.SetValue(Grid.ColumnProperty, 1);

            // The shadow only highlights the close image on hover. The tab closes on button
            // release, not on press.
            imgCloseTab.MouseEnter += (s, a) => { imgCloseTab.Effect = new DropShadowEffect() { BlurRadius = 12 }; };
            imgCloseTab.MouseLeave += (s, a) => { imgCloseTab.Effect = null; };
            imgCloseTab.MouseLeftButtonUp += imgCloseTab_MouseLeftButtonUp;

            this.Header = gridHeader;

            ribbon.HideSpecificDocumentPages();
            ribbon.HideFormatDTPages();
            ribbon.HideGoodsTSPages();
            ribbon.HidePurchaseInvoicePages();
            ribbon.HideExpenseInvoicePages();
            ribbon.HidePurchaseInvoicePTPages();
            ribbon.HideFSReceiptPages();
            ribbon.HideFSExpensePages();
            ribbon.HideCSReceiptPages();
            ribbon.HideNomenclaturePages();
            ribbon.HideVskladGTDPages();
            ribbon.ShowExpressDTPages();

            SetEnabledButtons(false);

            // Buffer is static and shared, so DeleteTab must remove this handler, or the closed
            // tab would keep reacting to clipboard changes.
            Buffer.BufferChanged += Buffer_BufferChanged;
            vExpressDTDocument.vProductsEditor.SelectionChanged += vDTProductsEditor_SelectionChanged;
            vExpressDTDocument.vProductsEditor2.SelectionChanged += vDTProductsEditor_SelectionChanged;
        }
        /// <summary>
        /// Only changes to the warnings count update the ribbon counter. Other navigator properties
        /// are ignored.
        /// </summary>
        private void errorsNavigator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WarningsCount")
            {
                RefreshWarnings();
            }
        }

        private void RefreshWarnings()
        {
            if (ribbon != null && ribbon.tbWarningsCount != null)
            {
                ribbon.tbWarningsCount.Text = errorsNavigator.WarningsCount.ToString();
            }
        }

        private void tabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            RefreshRibbonStateButtons();
        }

        private void vDTProductsEditor_SelectionChanged(object sender, EventArgs e)
        {
            RefreshRibbonStateButtons();
        }

        private void Buffer_BufferChanged(object sender, EventArgs e)
        {
            RefreshRibbonStateButtons();
        }

        /// <summary>
        /// Each button first takes the given value. Import, tariff calculation and catalog sync are
        /// then turned off again when the license denies editing. With value true but no edit
        /// license, those three stay disabled while add and delete product follow value.
        /// </summary>
        private void SetEnabledButtons(bool value)
        {
            ribbon.bAddExpressDTProduct.IsEnabled = value;
            ribbon.bDeleteExpressDTProduct.IsEnabled = value;

            //import
            ribbon.bImport.IsEnabled = value;
            if (ribbon.bImport.IsEnabled)
                ribbon.bImport.IsEnabled = Context.AllowLic(LicItem.ExpressDT, LicOper.EditDocument);
            //import

            //Рассчитать признак и ставку
            ribbon.bCalcTariffRateAttribute.IsEnabled = value;
            if (ribbon.bCalcTariffRateAttribute.IsEnabled)
                ribbon.bCalcTariffRateAttribute.IsEnabled = Context.AllowLic(LicItem.ExpressDT, LicOper.EditDocument);
            //Рассчитать признак и ставку

            //Синхронизовать справочник ВЭД
            ribbon.bSyncProductCatalog.IsEnabled = value;
            if (ribbon.bSyncProductCatalog.IsEnabled)
                ribbon.bSyncProductCatalog.IsEnabled = Context.AllowLic(LicItem.ExpressDT, LicOper.EditDocument);
            //Синхронизовать справочник ВЭД
        }

        /// <summary>
        /// Buttons are enabled only once a document has been assigned.
        /// </summary>
        public void RefreshLicButtons()
        {
            SetEnabledButtons(expressDT != null);
        }

        public AppServices.ErrorsNavigator.ErrorsNavigator ErrorsNavigator
        {
            get
            {
                return errorsNavigator;
            }
        }

        /// <summary>
        /// The order matters: the view is bound first, and then the Header2 products go to the
        /// error navigator. The "as" cast passes null if that list is not an ObservableCollection
        /// of Product. Without the view license, the document view becomes read-only after the
        /// buttons are enabled.
        /// </summary>
        public ExpressDT ExpressDT
        {
            get
            {
                return expressDT;
            }
            set
            {
                expressDT = value;

                vExpressDTDocument.Document = value;

                errorsNavigator.SetProducts(ExpressDT.Header2.Products as ObservableCollection<Product>);

                SetEnabledButtons(true);
                if (!Context.AllowLic(LicItem.ExpressDT, LicOper.ViewDocument))
                {
                    vExpressDTDocument.IsReadOnly = true;
                }

                expressDT.StateChanged += expressDT_StateChanged;

                expressDT.Header1.PropertyChanged += Header_PropertyChanged;
                expressDT.Items1.CollectionChanged += Items_CollectionChanged;

                expressDT.Header2.PropertyChanged += Header_PropertyChanged;
                expressDT.Items2.CollectionChanged += Items_CollectionChanged;

                tabs.SelectionChanged += tabs_SelectionChanged;

                RefreshWarnings();
                RefreshHeader();
                RefreshWindowHeader();
                RefreshRibbonStateButtons();
                RefreshStatusBar();
                RefreshRibbonPages();

                // Queued at ApplicationIdle so the splash screen closes only after the dispatcher
                // has finished the pending work of showing the document.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    if (DXSplashScreen.IsActive)
                    {
                        DXSplashScreen.Close();
                    }
                }));
            }
        }

        public VExpressDTDocument VExpressDTDocument
        {
            get
            {
                return vExpressDTDocument;
            }
        }

        private void expressDT_StateChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshHeader();
            RefreshWindowHeader();
        }

        private void imgCloseTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseTab();
        }

        /// <summary>
        /// Returns false only when the user cancels the save prompt, and the tab then stays open.
        /// The prompt appears only with the view license, unsaved changes and a ribbon that is not
        /// read-only. Answering No skips the save but still unlocks and closes.
        /// </summary>
        public override bool CloseTab()
        {
            // Clears the auto filter row of the products editor before closing.
            vExpressDTDocument.vProductsEditor.ClearAutoiFilterRow();
            if (Context.AllowLic(LicItem.ExpressDT, LicOper.ViewDocument))
            {
                bool needAsk = expressDT.State != PersistentState.Unchanged;
                if (needAsk && ribbon.IsReadOnly)
                {
                    needAsk = false;
                }
                if (needAsk)
                {
                    MessageBoxResult mbResult = DXMessageBox.Show(this, "Сохранить изменения?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    switch (mbResult)
                    {
                        case MessageBoxResult.Yes:
                            // Editors are disabled during the save and re-enabled in finally. If
                            // the save throws, the exception leaves the method before the unlock
                            // and DeleteTab, so the tab stays open and usable.
                            ribbon.BeginWaitCursor();
                            vExpressDTDocument.DisableEditors();
                            try
                            {
                                Context.SaveExpressDT(expressDT);
                            }
                            finally
                            {
                                vExpressDTDocument.EnableEditors();
                                ribbon.EndWaitCursor();
                            }
                            break;
                        case MessageBoxResult.Cancel:
                            return false;
                    }
                }
            }
            //снимаем блокировку при закрытии, иначе документ будет в статусе Изменен при последующем чтении до перезапуска программы
            Context.UnlockDocument(expressDT.Header1);
            Context.UnlockDocument(expressDT.Header2);
            //снимаем блокировку при закрытии, иначе документ будет в статусе Изменен при последующем чтении до перезапуска программы
            DeleteTab();
            // Once the last tab is gone, the main window gets its default title back, because
            // RefreshWindowHeader of this tab no longer runs.
            if (tabs.Items.Count == 0)
            {
                var mw = (MainWindow)WindowHelper.GetWindow(ribbon);
                if (mw != null)
                {
                    mw.SetDefaultTitle();
                }
            }
            return true;
        }

        /// <summary>
        /// Removes exactly the handlers attached in the constructor and the ExpressDT setter, so
        /// the document, the shared tab control and the buffer stop calling into a removed tab. It
        /// then detaches the document from the catalogs manager.
        /// </summary>
        private void DeleteTab()
        {
            ribbon.SaveFocusedElement();
            ribbon.statusWarinings.IsVisible = false;

            expressDT.StateChanged -= expressDT_StateChanged;

            expressDT.Header1.PropertyChanged -= Header_PropertyChanged;
            expressDT.Items1.CollectionChanged -= Items_CollectionChanged;

            expressDT.Header2.PropertyChanged -= Header_PropertyChanged;
            expressDT.Items2.CollectionChanged -= Items_CollectionChanged;

            tabs.SelectionChanged -= tabs_SelectionChanged;

            Buffer.BufferChanged -= Buffer_BufferChanged;
            vExpressDTDocument.vProductsEditor.SelectionChanged -= vDTProductsEditor_SelectionChanged;
            vExpressDTDocument.vProductsEditor2.SelectionChanged -= vDTProductsEditor_SelectionChanged;

            vExpressDTDocument.formatDTCatalogsManager.UnBindingDocument(expressDT);

            tabs.Items.Remove(this);

            // Selecting index 0 raises SelectionChanged, so the remaining tab refreshes the shared
            // ribbon for itself.
            if (tabs.Items.Count > 0)
            {
                tabs.SelectedIndex = 0;
            }
            else
            {
                // With no tabs left, the main menu is closed and reopened and the ExpressDT ribbon
                // pages are hidden.
                ribbon.ribbon.ToolbarShowMode = RibbonQuickAccessToolbarShowMode.ShowBelow;
                ribbon.mainMenu.IsOpen = false;
                ribbon.mainMenu.IsOpen = true;
                ribbon.HideExpressDTPages();
            }
        }

        /// <summary>
        /// Passes the read-only state on to the document view, so the editors follow the tab.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                return base.IsReadOnly;
            }
            set
            {
                base.IsReadOnly = value;
                vExpressDTDocument.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Every open tab receives this event. The refresh methods check the selected item
        /// themselves, so only the newly selected tab writes to the ribbon and the title.
        /// </summary>
        private void tabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            RefreshWindowHeader();
            RefreshRibbonStateButtons();
            RefreshRibbonPages();
            RefreshStatusBar();
        }

        /// <summary>
        /// Shared by Items1 and Items2. The status bar counts only Items2, but a change to either
        /// list can change what is selected and enabled.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshStatusBar();
            RefreshRibbonStateButtons();
        }

        /// <summary>
        /// Shared by Header1 and Header2. Without the view license, header changes do not refresh
        /// anything.
        /// </summary>
        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Context.AllowLic(LicItem.ExpressDT, LicOper.ViewDocument))
            {
                return;
            }
            if (e.PropertyName == "Number" || e.PropertyName == "EventDate")
            {
                RefreshHeader();
                RefreshWindowHeader();
                RefreshRibbonStateButtons();
            }
            //обновляем панель инструментов для новой накладной после её сохранения
            else if (e.PropertyName == "ID")
            {
                RefreshRibbonStateButtons();
            }
        }

        /// <summary>
        /// Example: Number 0 with unsaved changes and comment "abc" gives "Новая* abc". A saved
        /// document shows its NumberView in brackets. A null comment still adds the trailing space.
        /// The tooltip repeats the text in case the 165-pixel header cuts it off.
        /// </summary>
        private void RefreshHeader()
        {
            tbHeader.Text = expressDT.Header1.Number == 0 ? "Новая" : string.Format("[{0}]", expressDT.Header1.NumberView);
            if (expressDT.State != PersistentState.Unchanged)
            {
                tbHeader.Text += "*";
            }
            tbHeader.Text += ' ' + expressDT.Header1.Comment;
            tbHeader.ToolTip = tbHeader.Text;
        }

        /// <summary>
        /// Unlike RefreshRibbonStateButtons, only Header1 is checked for a lock here. The lock type
        /// is appended in parentheses when the document is locked or the license disallows
        /// ExpressDT. A star marks unsaved changes, and a comment is appended only when it is not
        /// blank.
        /// </summary>
        private void RefreshWindowHeader()
        {
            if (tabs.SelectedItem != this)
                return;
            var mainWindow = (MainWindow)WindowHelper.GetWindow(ribbon);
            if (mainWindow != null)
            {
                string lockType, comment;
                bool isLocked = Context.CheckIsLockingDocumet(expressDT.Header1, out lockType, out comment);
                LockUser = comment;
                if (!isLocked)
                {
                    isLocked = !LicContext.LicenseData.IsAllowExpressDT;
                }
                mainWindow.Title = string.Format("[Обработка ДТЭГ]-{0} от {1} {2}", expressDT.Header1.Number == 0 ? "Новая" : expressDT.Header1.NumberView, expressDT.Header1.EventDate.ToString("dd.MM.yyyy"), (isLocked ? "(" + lockType + ")" : string.Empty));
                if (expressDT.State != PersistentState.Unchanged)
                {
                    mainWindow.Title += '*';
                }
                if (expressDT.Header1.Comment != null && expressDT.Header1.Comment.Trim().Length > 0)
                {
                    mainWindow.Title += " - " + expressDT.Header1.Comment;
                }
            }
        }

        /// <summary>
        /// Counts only the Items2 products.
        /// </summary>
        public void RefreshStatusBar()
        {
            if (object.Equals(tabs.SelectedItem, this))
            {
                ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}", expressDT.Items2.Count);
            }
        }

        /// <summary>
        /// The document counts as locked when either header is locked or the license disallows
        /// ExpressDT. That flag drives ribbon read-only mode and every edit button below.
        /// </summary>
        private void RefreshRibbonStateButtons()
        {
            if (object.Equals(tabs.SelectedItem, this))
            {
                string lockType, comment;
                bool isLocked = Context.CheckIsLockingDocumet(expressDT.Header1, out lockType, out comment) || Context.CheckIsLockingDocumet(expressDT.Header2, out lockType, out comment);
                if (!isLocked)
                {
                    isLocked = !LicContext.LicenseData.IsAllowExpressDT;
                }

                //для кнопок копировать, вырезать и вставит делаем чтоб они всегда были доступны в шапке
                ribbon.bCopyProducts.IsVisible = true;
                ribbon.bPasteProducts.IsVisible = true;
                ribbon.bCutProducts.IsVisible = true;
                //для кнопок копировать, вырезать и вставит делаем чтоб они всегда были доступны в шапке             

                ribbon.IsReadOnly = isLocked;

                // Deleting requires both headers to have non-empty IDs, meaning both have been
                // saved.
                ribbon.bDeleteExpressDT.IsEnabled = !isLocked && expressDT.Header1.ID != Guid.Empty && expressDT.Header2.ID != Guid.Empty;
                ribbon.biDeleteExpressDT.IsEnabled = ribbon.bDeleteExpressDT.IsEnabled;

                ribbon.bAddExpressDTProduct.IsEnabled = !isLocked;

                ribbon.statusWarinings.IsVisible = true;
                RefreshWarnings();

                ribbon.bCopyProducts.IsVisible = true;
                ribbon.bCutProducts.IsVisible = true;
                ribbon.bPasteProducts.IsVisible = true;
                // Paste needs an unlocked document and a buffer that holds Product data.
                ribbon.bPasteProducts.IsEnabled = !isLocked && Buffer.DataType == typeof(Product);
                // A selection in either products grid is enough. Copy only needs a selection,
                // since it does not change the document, while cut and delete also need the
                // document to be unlocked.
                bool proudctsSelected = GridHelper.GetSelectedRows(vExpressDTDocument.vProductsEditor.grid).Count > 0 || GridHelper.GetSelectedRows(vExpressDTDocument.vProductsEditor2.grid).Count > 0;
                ribbon.bCopyProducts.IsEnabled = proudctsSelected;
                ribbon.bCutProducts.IsEnabled = !isLocked && proudctsSelected;
                ribbon.bDeleteExpressDTProduct.IsEnabled = !isLocked && proudctsSelected;
                ribbon.bReports.IsEnabled = !isLocked; //кнопка реквизиты для печати блокируется при любом залоченном документе
                ribbon.bFLK.IsEnabled = !isLocked;
                ribbon.bExecExpressDT.IsEnabled = !isLocked; //кнопка для формирования документов
                ribbon.bExportSe1.IsEnabled = !isLocked; //кнопки выгрузить 1С
            }
        }

        /// <summary>
        /// Repeats the page switch from the constructor for when the user returns to this tab from
        /// a tab of another document type.
        /// </summary>
        private void RefreshRibbonPages()
        {
            if (tabs.SelectedItem == this)
            {
                ribbon.HideSpecificDocumentPages();
                ribbon.HideFormatDTPages();
                ribbon.HideGoodsTSPages();
                ribbon.HidePurchaseInvoicePages();
                ribbon.HideExpenseInvoicePages();
                ribbon.HidePurchaseInvoicePTPages();
                ribbon.HideFSReceiptPages();
                ribbon.HideFSExpensePages();
                ribbon.HideCSReceiptPages();
                ribbon.HideNomenclaturePages();
                ribbon.HideVskladGTDPages();
                ribbon.ShowExpressDTPages();
            }
        }

    }
}
