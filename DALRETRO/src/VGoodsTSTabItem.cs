/*
 * Hosts one goods document in a tab of the shared tab control and keeps the shared ribbon, window
 * title, warnings counter and status bar in step with it. The constructor builds the document
 * view, a custom tab header with a close image, and switches the ribbon to this document kind's
 * pages; editing buttons stay disabled until the GoodsTS setter assigns a document. The setter
 * wires document, header, item-collection and tab-selection events to the Refresh methods, and
 * most of those that write to the ribbon, title or status bar first check that this tab is the
 * selected one, since those are shared by every open tab. CloseTab may ask to save, unlocks the
 * document and hands over to DeleteTab, which detaches the handlers and removes the tab.
 */
namespace DALRETRO
{
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Ribbon;
    using DALRETRO;
    using DALRETRO.AppServices;
    using DALRETRO.AppServices.ErrorsNavigator;
    using DALRETRO.Domain.Enum;
    using DALRETRO.Domain.Models;
    using DALRETRO.Domain.Models.Documents;
    using DALRETRO.Helpers;
    using DALRETRO.Info;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;

    public class VGoodsTSTabItem : VBaseTabItem
    {
        /// <summary>
        /// Null until the GoodsTS setter runs; RefreshLicButtons uses that to decide whether
        /// editing buttons may be enabled, while the refresh methods read it without a null check
        /// and so expect the setter to have run.
        /// </summary>
        private GoodsTS goodsTS;
        private readonly DXTabControl tabs;
        private readonly VRibbon ribbon;
        private readonly VGoodsTSDocument vGoodsTS;
        private readonly ErrorsNavigator errorsNavigator;
        private readonly Grid gridHeader;
        private readonly TextBlock tbHeader;
        /// <summary>
        /// Filled by RefreshWindowHeader through the out parameter of the lock check, so it
        /// reflects the last title refresh while this tab was selected.
        /// </summary>
        public string LockUser;

        public VGoodsTSTabItem(DXTabControl tabs, VRibbon ribbon)
        {
            if (tabs == null)
            {
                throw new ArgumentNullException("tabs", "tabs is null.");
            }
            if (ribbon == null)
            {
                throw new ArgumentNullException("ribbon", "ribbon is null.");
            }
            this.tabs = tabs;
            this.ribbon = ribbon;
            // The navigator's WarningsCount change is what drives the ribbon's warnings counter
            // through errorsNavigator_PropertyChanged.
            this.errorsNavigator = new ErrorsNavigator { AllowDopCode = true };
            this.errorsNavigator.PropertyChanged += new PropertyChangedEventHandler(this.errorsNavigator_PropertyChanged);
            // The view shares this navigator instance, so the counter shown on the ribbon and the
            // view's errors come from the same object.
            this.vGoodsTS = new VGoodsTSDocument(ribbon, this.errorsNavigator);
            base.Content = this.vGoodsTS;
            BitmapImage source = new BitmapImage(new Uri("/DALRETRO;component/Images/goods_ts_16x16.png", UriKind.Relative));
            base.Icon = new Image { Source = source };
            BitmapImage image2 = new BitmapImage(new Uri("/DALRETRO;component/Images/close_tab_18x18.png", UriKind.Relative));
            // Fixed-width header: column 0 takes the remaining width for the caption text, column
            // 1 is a fixed 22 units holding the 18-unit close image.
            this.gridHeader = new Grid
            {
               Width = 165.0
            };
            this.gridHeader.ColumnDefinitions.Add(new ColumnDefinition());
            this.gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22.0) });
            this.tbHeader = new TextBlock();
            this.gridHeader.Children.Add(this.tbHeader);
            Image imgCloseTab = new Image
            {
                Source = image2,
                Width = 18.0,
                Height = 18.0
            };
            this.gridHeader.Children.Add(imgCloseTab);
            imgCloseTab.SetValue(Grid.ColumnProperty, 1);
            // Hover feedback only: a drop shadow is added on enter and removed on leave.
            imgCloseTab.MouseEnter += delegate (object s, MouseEventArgs a) {
                imgCloseTab.Effect = new System.Windows.Media.Effects.DropShadowEffect {
                   BlurRadius = 12.0
                };
            };
            imgCloseTab.MouseLeave += delegate (object s, MouseEventArgs a){
                imgCloseTab.Effect = null;
            };
            imgCloseTab.MouseLeftButtonUp += new MouseButtonEventHandler(this.imgCloseTab_MouseLeftButtonUp);
            base.Header = this.gridHeader;
            // Hides every other document kind's ribbon pages and shows this kind's;
            // RefreshRibbonPages repeats the same sequence whenever this tab becomes selected.
            ribbon.HideSpecificDocumentPages();
            ribbon.HideFormatDTPages();
            ribbon.HideNomenclaturePages();
            ribbon.HideExpressDTPages();
            ribbon.HidePurchaseInvoicePages();
            ribbon.HideExpenseInvoicePages();
            ribbon.HidePurchaseInvoicePTPages();
            ribbon.HideFSReceiptPages();
            ribbon.HideFSExpensePages();
            ribbon.HideCSReceiptPages();
            ribbon.HideVskladGTDPages();
            ribbon.ShowGoodsTSPages();
            // No document is assigned yet, so editing buttons start disabled; the setter enables
            // them.
            this.SetEnabledButtons(false);
            // Buffer.BufferChanged is referenced through the type name, so it is static; the
            // handler keeps this tab reachable until DeleteTab removes it.
            DALRETRO.Buffer.BufferChanged += new EventHandler(this.Buffer_BufferChanged);
            this.vGoodsTS.vProductsEditor.SelectionChanged += new EventHandler(this.vDTProductsEditor_SelectionChanged);
        }

        /// <summary>
        /// Only WarningsCount changes reach the ribbon; other navigator properties are ignored.
        /// </summary>
        private void errorsNavigator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WarningsCount")
            {
                this.RefreshWarnings();
            }
        }

        private void RefreshWarnings()
        {
            if ((this.ribbon != null) && (this.ribbon.tbWarningsCount != null))
            {
                this.ribbon.tbWarningsCount.Text = this.errorsNavigator.WarningsCount.ToString();
            }
        }

        private void tabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            this.RefreshRibbonStateButtons();
        }

        private void vDTProductsEditor_SelectionChanged(object sender, EventArgs e)
        {
            this.RefreshRibbonStateButtons();
        }

        private void Buffer_BufferChanged(object sender, EventArgs e)
        {
            this.RefreshRibbonStateButtons();
        }

        /// <summary>
        /// Each license-gated button is first set to value and then, only when that left it
        /// enabled, narrowed by the license check; so false always disables it, and true enables it
        /// only when licensed. The add and delete product buttons follow value alone. Example:
        /// value true with the license denied leaves bImport disabled but bAddGoodsTSProduct
        /// enabled.
        /// </summary>
        private void SetEnabledButtons(bool value)
        {
            this.ribbon.bAddGoodsTSProduct.IsEnabled = value;
            this.ribbon.bDeleteGoodsTSProduct.IsEnabled = value;
            this.ribbon.bImport.IsEnabled = value;
            if (this.ribbon.bImport.IsEnabled)
            {
                this.ribbon.bImport.IsEnabled = Context.AllowLic(LicItem.Lic_113, LicOper.Log_11);
            }
            this.ribbon.bExportSbuh.IsEnabled = value;
            if (this.ribbon.bExportSbuh.IsEnabled)
            {
                this.ribbon.bExportSbuh.IsEnabled = Context.AllowLic(LicItem.Lic_113, LicOper.Log_11);
            }
            this.ribbon.bCalcTariffRateAttribute.IsEnabled = value;
            if (this.ribbon.bCalcTariffRateAttribute.IsEnabled)
            {
                this.ribbon.bCalcTariffRateAttribute.IsEnabled = Context.AllowLic(LicItem.Lic_113, LicOper.Log_11);
            }
            this.ribbon.bSyncProductCatalog.IsEnabled = value;
            if (this.ribbon.bSyncProductCatalog.IsEnabled)
            {
                this.ribbon.bSyncProductCatalog.IsEnabled = Context.AllowLic(LicItem.Lic_113, LicOper.Log_11);
            }
        }

        /// <summary>
        /// Re-evaluates the buttons, for instance after a license change: they can only be enabled
        /// once a document has been assigned.
        /// </summary>
        public void RefreshLicButtons()
        {
            this.SetEnabledButtons(this.goodsTS != null);
        }

        public ErrorsNavigator ErrorsNavigator
        {
            get
            {
                return this.errorsNavigator;
            }
        }

        public GoodsTS GoodsTS
        {
            get
            {
                return this.goodsTS;
            }
            // Order matters: the document is handed to the view and navigator before handlers are
            // attached and the refreshes run, so every refresh sees the new document.
            set
            {
                this.goodsTS = value;
                this.vGoodsTS.Document = value;
                // The as cast yields null when Products is not an ObservableCollection<Product>,
                // so the navigator then receives null.
                this.errorsNavigator.SetProducts(this.goodsTS.DocHeader.Products as ObservableCollection<Product>);
                this.SetEnabledButtons(true);
                // Without this license the view opens read-only even though the buttons above were
                // just enabled.
                if (!Context.AllowLic(LicItem.Lic_113, LicOper.Log_3))
                {
                    this.vGoodsTS.IsReadOnly = true;
                }
                this.vGoodsTS.vProductsEditor.SetExpression(value);
                this.goodsTS.StateChanged += new PropertyChangedEventHandler(this.goodsTS_StateChanged);
                this.goodsTS.DocHeader.PropertyChanged += new PropertyChangedEventHandler(this.Header_PropertyChanged);
                this.goodsTS.Items.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Items_CollectionChanged);
                this.tabs.SelectionChanged += new TabControlSelectionChangedEventHandler(this.tabs_SelectionChanged);
                // One full refresh so the header, title, buttons, status bar and pages match the
                // new document before any change event fires.
                this.RefreshWarnings();
                this.RefreshHeader();
                this.RefreshWindowHeader();
                this.RefreshRibbonStateButtons();
                this.RefreshStatusBar();
                this.RefreshRibbonPages();
                // Posted at ApplicationIdle so the splash screen closes only after the dispatcher
                // has finished the pending work for the new tab.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    if (DXSplashScreen.IsActive)
                    {
                        DXSplashScreen.Close();
                    }
                }));
            }
        }

        public VGoodsTSDocument VGoodsTSDocument
        {
            get
            {
                return this.vGoodsTS;
            }
        }

        private void goodsTS_StateChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RefreshHeader();
            this.RefreshWindowHeader();
        }

        private void imgCloseTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.CloseTab();
        }

        /// <summary>
        /// Returns false only when the user cancels the save prompt; in every other path the
        /// document is unlocked and the tab removed.
        /// </summary>
        public override bool CloseTab()
        {
            this.vGoodsTS.vProductsEditor.ClearAutoiFilterRow();
            if (Context.AllowLic(LicItem.Lic_113, LicOper.Log_3))
            {
                // The prompt appears only when the license check passes, the document has unsaved
                // changes and the ribbon is not read-only; Yes saves first, No closes without
                // saving.
                bool flag = this.goodsTS.State != PersistentState.Unchanged;
                if (flag && this.ribbon.IsReadOnly)
                {
                    flag = false;
                }
                if (flag)
                {
                    MessageBoxResult result = DXMessageBox.Show(this, "Сохранить изменения?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    switch (result)
                    {
                        case MessageBoxResult.Yes:
                            this.ribbon.SaveGoodsTS();
                            break;
                        case MessageBoxResult.Cancel:
                            return false;
                    }
                }
            }
            // Unlocking runs for every close that was not cancelled, including when the license
            // check above failed and no prompt was shown.
            Context.UnlockDocument(this.goodsTS.DocHeader);
            this.DeleteTab();
            // With no tabs left, the window title goes back to its default because no tab will
            // refresh it any more.
            if (this.tabs.Items.Count == 0)
            {
                MainWindow window = (MainWindow) WindowHelper.GetWindow(this.ribbon);
                if (window != null)
                {
                    window.SetDefaultTitle();
                }
            }
            return true;
        }

        /// <summary>
        /// Detaches each handler the constructor and setter attached before the tab leaves the
        /// control, so the static buffer, the shared tab control and the document no longer call
        /// into a removed tab.
        /// </summary>
        private void DeleteTab()
        {
            this.ribbon.SaveFocusedElement();
            this.ribbon.statusWarinings.IsVisible = false;
            this.goodsTS.StateChanged -= new PropertyChangedEventHandler(this.goodsTS_StateChanged);
            this.goodsTS.DocHeader.PropertyChanged -= new PropertyChangedEventHandler(this.Header_PropertyChanged);
            this.goodsTS.Items.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.Items_CollectionChanged);
            this.tabs.SelectionChanged -= new TabControlSelectionChangedEventHandler(this.tabs_SelectionChanged);
            DALRETRO.Buffer.BufferChanged -= new EventHandler(this.Buffer_BufferChanged);
            this.vGoodsTS.vProductsEditor.SelectionChanged -= new EventHandler(this.vDTProductsEditor_SelectionChanged);
            this.vGoodsTS.formatDTCatalogsManager.UnBindingDocument(this.goodsTS);
            this.tabs.Items.Remove(this);
            // Selecting index 0 raises SelectionChanged, letting the remaining tab's own handlers
            // take over the ribbon and title; with no tabs left, the toolbar and this kind's pages
            // are hidden and the main menu is shown.
            if (this.tabs.Items.Count > 0)
            {
                this.tabs.SelectedIndex = 0;
            }
            else
            {
                this.ribbon.ribbon.ToolbarShowMode = RibbonQuickAccessToolbarShowMode.Hide;
                // Setting IsOpen to false and then true makes the main menu open even when it was
                // already marked open.
                this.ribbon.mainMenu.IsOpen = false;
                this.ribbon.mainMenu.IsOpen = true;
                this.ribbon.HideGoodsTSPages();
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return base.IsReadOnly;
            }
            // Read-only state is passed on to the document view, which is what actually blocks
            // editing.
            set
            {
                base.IsReadOnly = value;
                this.vGoodsTS.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Every open tab receives this event on any selection change; each refresh below checks
        /// whether its own tab is the selected one before touching shared UI.
        /// </summary>
        private void tabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            this.RefreshWindowHeader();
            this.RefreshRibbonStateButtons();
            this.RefreshRibbonPages();
            this.RefreshStatusBar();
        }

        /// <summary>
        /// Adding or removing items changes the product count and which product buttons apply.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RefreshStatusBar();
            this.RefreshRibbonStateButtons();
        }

        /// <summary>
        /// Nothing is refreshed without the license. Number and EventDate appear in the tab header
        /// and window title; ID matters only to the delete button, which needs a non-empty ID.
        /// </summary>
        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Context.AllowLic(LicItem.Lic_113, LicOper.Log_3))
            {
                if ((e.PropertyName == "Number") || (e.PropertyName == "EventDate"))
                {
                    this.RefreshHeader();
                    this.RefreshWindowHeader();
                    this.RefreshRibbonStateButtons();
                }
                else if (e.PropertyName == "ID")
                {
                    this.RefreshRibbonStateButtons();
                }
            }
        }

        /// <summary>
        /// Example: Number 0, unsaved changes and Comment "abc" give "Новая* abc"; a nonzero Number
        /// shows NumberView in brackets. A null comment leaves a trailing space. The tooltip
        /// repeats the text because the header width is fixed and may cut it off.
        /// </summary>
        private void RefreshHeader()
        {
            this.tbHeader.Text = (this.goodsTS.DocHeader.Number == 0) ? "Новая" : string.Format("[{0}]", this.goodsTS.DocHeader.NumberView);
            if (this.goodsTS.State != PersistentState.Unchanged)
            {
                this.tbHeader.Text = this.tbHeader.Text + "*";
            }
            TextBlock block = this.tbHeader;
            block.Text = block.Text + " " + this.goodsTS.DocHeader.Comment;
            this.tbHeader.ToolTip = this.tbHeader.Text;
        }

        /// <summary>
        /// Only the selected tab writes the title. The lock type is shown in parentheses when the
        /// document is locked or the license check fails; an asterisk marks unsaved changes and a
        /// non-blank comment is appended after a dash.
        /// </summary>
        private void RefreshWindowHeader()
        {
            if (this.tabs.SelectedItem == this)
            {
                MainWindow window = (MainWindow) WindowHelper.GetWindow(this.ribbon);
                if (window != null)
                {
                    string lockType;
                    bool flag = Context.CheckIsLockingDocumet(this.goodsTS.DocHeader, out lockType, out this.LockUser);
                    if (!flag)
                    {
                        flag = !Context.AllowLic(LicItem.Lic_113, LicOper.Log_3);
                    }
                    window.Title = string.Format("[Товары Таможенного Союза]-{0} от {1} {2}", (this.goodsTS.DocHeader.Number == 0) ? "Новая" : this.goodsTS.DocHeader.NumberView, this.goodsTS.DocHeader.EventDate.ToString("dd.MM.yyyy"), flag ? ("(" + lockType + ")") : string.Empty);
                    if (this.goodsTS.State != PersistentState.Unchanged)
                    {
                        window.Title = window.Title + "*";
                    }
                    if ((this.goodsTS.DocHeader.Comment != null) && (this.goodsTS.DocHeader.Comment.Trim().Length > 0))
                    {
                        window.Title = window.Title + " - " + this.goodsTS.DocHeader.Comment;
                    }
                }
            }
        }

        /// <summary>
        /// Only the selected tab may write the shared item count.
        /// </summary>
        public void RefreshStatusBar()
        {
            if (object.Equals(this.tabs.SelectedItem, this))
            {
                this.ribbon.statusCountProducts.Content = $"Кол-во товаров: {this.goodsTS.Items.Count}";
            }
        }

        /// <summary>
        /// The ribbon is read-only when the document is locked or the license data disallows CC.
        /// Document delete also needs a saved document (non-empty ID); paste needs the buffer to
        /// hold Product data; copy, cut and product delete need at least one selected grid row.
        /// </summary>
        private void RefreshRibbonStateButtons()
        {
            if (object.Equals(this.tabs.SelectedItem, this))
            {
                string str;
                string str2;
                bool isReadOnly = Context.CheckIsLockingDocumet(this.goodsTS.DocHeader, out str, out str2);
                if (!isReadOnly)
                {
                    isReadOnly = !LicContext.LicenseData.IsAllowCC;
                }
                this.ribbon.bCopyProducts.IsVisible = true;
                this.ribbon.bPasteProducts.IsVisible = true;
                this.ribbon.bCutProducts.IsVisible = true;
                this.ribbon.IsReadOnly = isReadOnly;
                this.ribbon.bDeleteGoodsTS.IsEnabled = !isReadOnly && (this.goodsTS.DocHeader.ID != Guid.Empty);
                this.ribbon.biDeleteGoodsTS.IsEnabled = this.ribbon.bDeleteGoodsTS.IsEnabled;
                this.ribbon.bAddGoodsTSProduct.IsEnabled = !isReadOnly;
                this.ribbon.statusWarinings.IsVisible = true;
                this.RefreshWarnings();
                this.ribbon.bCopyProducts.IsVisible = true;
                this.ribbon.bCutProducts.IsVisible = true;
                this.ribbon.bPasteProducts.IsVisible = true;
                this.ribbon.bPasteProducts.IsEnabled = (!isReadOnly && (DALRETRO.Buffer.DataType != null)) && (DALRETRO.Buffer.DataType == typeof(Product));
                bool hasSelectedRows = GridHelper.GetSelectedRows(this.vGoodsTS.vProductsEditor.grid).Count > 0;
                this.ribbon.bCopyProducts.IsEnabled = !isReadOnly & hasSelectedRows;
                this.ribbon.bCutProducts.IsEnabled = !isReadOnly & hasSelectedRows;
                this.ribbon.bDeleteGoodsTSProduct.IsEnabled = !isReadOnly & hasSelectedRows;
                this.ribbon.bFLK.IsEnabled = !isReadOnly;
                this.ribbon.bVersions.IsEnabled = !isReadOnly;
                this.ribbon.bNomenclature.IsEnabled = !isReadOnly;
                this.ribbon.bMergeColumns.IsEnabled = !isReadOnly;
                this.ribbon.bProductDocuments.IsEnabled = !isReadOnly;
                this.ribbon.bPDR.IsEnabled = !isReadOnly;
                this.ribbon.bReports.IsEnabled = !isReadOnly;
            }
        }

        /// <summary>
        /// Same hide-and-show sequence as the constructor, run only for the selected tab, so
        /// switching back from another document kind restores this kind's pages.
        /// </summary>
        private void RefreshRibbonPages()
        {
            if (this.tabs.SelectedItem == this)
            {
                this.ribbon.HideSpecificDocumentPages();
                this.ribbon.HideFormatDTPages();
                this.ribbon.HideNomenclaturePages();
                this.ribbon.HideExpressDTPages();
                this.ribbon.HidePurchaseInvoicePages();
                this.ribbon.HideExpenseInvoicePages();
                this.ribbon.HidePurchaseInvoicePTPages();
                this.ribbon.HideFSReceiptPages();
                this.ribbon.HideFSExpensePages();
                this.ribbon.HideCSReceiptPages();
                this.ribbon.HideVskladGTDPages();
                this.ribbon.ShowGoodsTSPages();
            }
        }
    }
}
