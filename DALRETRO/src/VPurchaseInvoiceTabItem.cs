/*
 * Hosts the editor for one purchase invoice document as a tab and keeps the shared ribbon, the tab
 * header, the main window title and the status bar in step with that document. The constructor
 * builds the tab header and switches the ribbon to the purchase invoice pages. Assigning
 * PurchaseInvoice binds the document, subscribes to its events and to the tab control's selection,
 * and runs every refresh. Because the ribbon and window are shared by all open tabs, most
 * refreshes do nothing unless this tab is the selected one. CloseTab offers to save, unlocks the
 * document and calls DeleteTab, which detaches every handler added here and removes the tab.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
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
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DALRETRO
{
    /// <summary>
    /// Tab for one purchase invoice. PurchaseInvoice must be assigned before any refresh or handler
    /// runs, because they all read purchaseInvoice without a null check.
    /// </summary>
    public class VPurchaseInvoiceTabItem : VBaseTabItem
    {
        #region fields

        /// <summary>
        /// Tab control shared with the other document tabs. Its Items and SelectedItem decide
        /// whether this tab may update shared UI.
        /// </summary>
        private readonly DXTabControl tabs;
        /// <summary>
        /// Ribbon shared with the other tabs. This tab shows, hides and enables its buttons and
        /// pages only while it is selected.
        /// </summary>
        private readonly VRibbon ribbon;
        /// <summary>
        /// Tracks warnings for the invoice's products. Its WarningsCount is mirrored into the
        /// ribbon's warnings counter.
        /// </summary>
        private readonly ErrorsNavigator errorsNavigator;
        private readonly VPurchaseInvoiceDocument vPurchaseInvoiceDocument;
        private readonly Grid gridHeader;
        private readonly TextBlock tbHeader;
        private PurchaseInvoice purchaseInvoice;
        /// <summary>
        /// Set by RefreshWindowHeader from the user returned by the document lock check.
        /// </summary>
        public string LockUser;

        public ErrorsNavigator ErrorsNavigator { get { return errorsNavigator; } }

        #endregion

        #region properties

        public bool IsExpanded { get; set; }

        #endregion

        #region constructors

        public VPurchaseInvoiceTabItem(DXTabControl tabs, VRibbon ribbon)
        {
            this.tabs = tabs;
            this.ribbon = ribbon;
            errorsNavigator = new ErrorsNavigator();
            errorsNavigator.PropertyChanged += errorsNavigator_PropertyChanged;
            // The document view gets the same ribbon and navigator, so both sides work on one
            // warnings source.
            vPurchaseInvoiceDocument = new VPurchaseInvoiceDocument(ribbon, errorsNavigator);
            Content = vPurchaseInvoiceDocument;

            BitmapImage biPurchaseInvoice = new BitmapImage(new Uri("/DALRETRO;component/Images/PurchaseInvoice_16x16.png", UriKind.Relative));
            Icon = new System.Windows.Controls.Image { Source = biPurchaseInvoice };

            BitmapImage biClose = new BitmapImage(new Uri("/DALRETRO;component/Images/close_tab_18x18.png", UriKind.Relative));
            // Fixed 165-pixel header with two columns: the text takes the remaining width and the
            // close icon gets a 22-pixel column.
            gridHeader = new Grid { Width = 165 };
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition());
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22) });

            tbHeader = new TextBlock();
            gridHeader.Children.Add(tbHeader);

            System.Windows.Controls.Image imgCloseTab = new System.Windows.Controls.Image { Source = biClose, Width = 18, Height = 18 };
            gridHeader.Children.Add(imgCloseTab);
            Grid.SetColumn(imgCloseTab, 1);

            // A drop shadow appears while the pointer is over the close icon, and leaving removes
            // it.
            imgCloseTab.MouseEnter += (s, a) => { imgCloseTab.Effect = new DropShadowEffect { BlurRadius = 12 }; };
            imgCloseTab.MouseLeave += (s, a) => { imgCloseTab.Effect = null; };
            imgCloseTab.MouseLeftButtonUp += imgCloseTab_MouseLeftButtonUp;

            Header = gridHeader;

            // Hides the pages of every other document kind, so only the purchase invoice pages
            // stay visible on the shared ribbon. RefreshRibbonPages repeats this when the tab is
            // selected again.
            ribbon.HideSpecificDocumentPages();
            ribbon.HideGoodsTSPages();
            ribbon.HideNomenclaturePages();
            ribbon.HideExpressDTPages();
            ribbon.HideFormatDTPages();
            ribbon.HideExpenseInvoicePages();
            ribbon.HidePurchaseInvoicePTPages();
            ribbon.HideFSReceiptPages();
            ribbon.HideFSExpensePages();
            ribbon.HideCSReceiptPages();
            ribbon.HideVskladGTDPages();

            ribbon.ShowPurchaseInvoicePages();

            // BufferChanged is static, so it keeps this tab reachable until DeleteTab
            // unsubscribes. It refreshes the Paste button, which depends on Buffer.DataType.
            Buffer.BufferChanged += Buffer_BufferChanged;
            // Row selection in the products grid drives the copy, cut, delete and copy-name
            // buttons.
            vPurchaseInvoiceDocument.vProductsEditor.SelectionChanged += vDTProductsEditor_SelectionChanged;
        }

        #endregion

        #region handlers

        private void vDTProductsEditor_SelectionChanged(object sender, EventArgs e)
        {
            RefreshRibbonStateButtons();
        }

        private void Buffer_BufferChanged(object sender, EventArgs e)
        {
            RefreshRibbonStateButtons();
        }

        private void imgCloseTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseTab();
        }

        private void errorsNavigator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change in WarningsCount updates the ribbon. Other navigator properties are
            // ignored.
            if (e.PropertyName == "WarningsCount")
                RefreshWarnings();
        }

        private void RefreshWarnings()
        {
            // Guards against a ribbon whose counter text block is not present.
            if (ribbon != null && ribbon.tbWarningsCount != null)
                ribbon.tbWarningsCount.Text = errorsNavigator.WarningsCount.ToString();
        }

        public PurchaseInvoice PurchaseInvoice
        {
            get { return purchaseInvoice; }
            // The order matters. The document and the navigator are bound first, then the
            // read-only state is decided, then the handlers are attached, and the refreshes run
            // last so they see the final state.
            set
            {
                purchaseInvoice = value;
                vPurchaseInvoiceDocument.Document = value;
                // The `as` cast yields null when Products is not an ObservableCollection<Product>.
                // In that case SetProducts receives null.
                errorsNavigator.SetProducts(purchaseInvoice.DocHeader.Products as ObservableCollection<Product>);

                SetEnabledButtons(true);

                // Without the view licence for incoming documents, the editor is forced read-only.
                if (!Context.AllowLic(LicItem.Coming, LicOper.View))
                    vPurchaseInvoiceDocument.IsReadOnly = true;

                // A held invoice becomes read-only only when the editor is not already read-only.
                // The setter never clears a read-only flag.
                if (!vPurchaseInvoiceDocument.IsReadOnly)
                    vPurchaseInvoiceDocument.IsReadOnly = purchaseInvoice.IsHeld == true;

                // Each of these four subscriptions is removed again in DeleteTab.
                purchaseInvoice.StateChanged += purchaseInvoice_StateChanged;
                purchaseInvoice.PropertyChanged += PurchaseInvoice_PropertyChanged;
                purchaseInvoice.DocHeader.PropertyChanged += Header_PropertyChanged;
                purchaseInvoice.Items.CollectionChanged += Items_CollectionChanged;

                // Every open tab subscribes to the same SelectionChanged, so each tab's refresh
                // runs on every switch. The selection checks inside those refreshes stop
                // non-selected tabs from acting.
                tabs.SelectionChanged += tabs_SelectionChanged;

                RefreshWarnings();
                RefreshHeader();
                RefreshWindowHeader();
                RefreshRibbonStateButtons();
                RefreshStatusBar();

                RefreshRibbonPages();

                // Closes the splash screen at ApplicationIdle priority, which is after the pending
                // layout and rendering of the newly bound document.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    if (DXSplashScreen.IsActive)
                    {
                        DXSplashScreen.Close();
                    }
                }));
            }
        }
                
        private void PurchaseInvoice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsHeld")
            {
                // Holding or unholding the invoice changes the read-only state and swaps the pool
                // and unpool buttons.
                RefreshRibbonStateButtons();
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshStatusBar();
            RefreshRibbonStateButtons();
        }

        public void RefreshStatusBar()
        {
            // The status bar is shared, so only the selected tab writes its product count there.
            if (Equals(tabs.SelectedItem, this))
            {
                ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}", purchaseInvoice.Items.Count);
            }
        }

        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Without the view licence, changes to the header do not refresh the tab, title or
            // buttons.
            if (!Context.AllowLic(LicItem.Coming, LicOper.View))
                return;

            if (e.PropertyName == "Number" || e.PropertyName == "EventDate")
            {
                RefreshHeader();
                RefreshWindowHeader();
                RefreshRibbonStateButtons();
                return;
            }

            // The ID matters because the delete button needs a non-empty ID. For example, the ID
            // changes after a new document is first saved.
            if (e.PropertyName == "ID")
            {
                RefreshRibbonStateButtons();
            }
        }

        private void purchaseInvoice_StateChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshHeader();
            RefreshWindowHeader();
        }

        private void RefreshHeader()
        {
            // Example: Number 5 with NumberView "5", held, modified and comment "abc" gives "[5]
            // проведен* abc". Number 0 gives "Новый". The comment is appended even when it is
            // empty or null, which leaves a trailing space.
            tbHeader.Text = purchaseInvoice.DocHeader.Number == 0 ? "Новый" : string.Format("[{0}]", purchaseInvoice.DocHeader.NumberView);

            if (purchaseInvoice.IsHeld == true)
                tbHeader.Text += " проведен";

            if (purchaseInvoice.State != PersistentState.Unchanged)
                tbHeader.Text += "*";

            tbHeader.Text += " " + purchaseInvoice.DocHeader.Comment;
            // The tooltip repeats the text because the fixed-width header can cut it off.
            tbHeader.ToolTip = tbHeader.Text;
        }

        private void RefreshWindowHeader()
        {
            if (Equals(tabs.SelectedItem, this))
            {
                MainWindow mainWindow = (MainWindow)WindowHelper.GetWindow(ribbon);
                if (mainWindow != null)
                {
                    string titleData;
                    string user;
                    // The lock check reports whether another user holds the document, with text
                    // for the title and the user name. A missing licence also marks the document
                    // read-only here.
                    bool isReadOnly = Context.CheckIsLockingDocumet(purchaseInvoice.DocHeader, out titleData, out user);
                    LockUser = user;
                    if (!isReadOnly)
                        isReadOnly = !Context.AllowLic(LicItem.Coming, LicOper.View);
                    // The title shows the number (or "Новый"), the date as dd.MM.yyyy and, when
                    // read-only, the lock text in parentheses. The held flag and the modified
                    // asterisk follow.
                    mainWindow.Title = string.Format("[Приход в СЭЗ (ИМ-78, ЭК-78)]-{0} от {1} {2}",
                        purchaseInvoice.DocHeader.Number == 0 ? "Новый" : purchaseInvoice.DocHeader.NumberView,
                        purchaseInvoice.DocHeader.EventDate.ToString("dd.MM.yyyy"),
                        isReadOnly ? "(" + titleData + ")" : string.Empty);

                    if (purchaseInvoice.IsHeld == true)
                        mainWindow.Title += " проведен";

                    if (purchaseInvoice.State != PersistentState.Unchanged)
                        mainWindow.Title += "*";

                    // Unlike the tab header, the comment is added only when it is non-blank.
                    if (purchaseInvoice.DocHeader.Comment != null && purchaseInvoice.DocHeader.Comment.Trim().Length > 0)
                        mainWindow.Title = mainWindow.Title + " - " + purchaseInvoice.DocHeader.Comment;
                }
            }
        }

        public VPurchaseInvoiceDocument VPurchaseInvoiceDocument
        {
            get { return vPurchaseInvoiceDocument; }
        }
        public override bool CloseTab()
        {
            // A prompt appears only for changed documents, when the ribbon is not read-only and
            // the licence allows editing.
            bool saveData = purchaseInvoice.State != PersistentState.Unchanged;
            if (saveData && ribbon.IsReadOnly)
                saveData = false;
            if (saveData && LicContext.LicenseData.IsAllowEditSTZ)
            {
                // Yes saves and then closes, No closes without saving, and Cancel returns false so
                // the tab stays open.
                switch (DXMessageBox.Show(this, "Сохранить изменения?", "Внимание!",
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Yes:
                        ribbon.BeginWaitCursor();
                        vPurchaseInvoiceDocument.DisableEditors();
                        // Editors are re-enabled and the wait cursor ended even if the save
                        // throws. The exception then leaves CloseTab before the unlock and the
                        // removal, so the tab stays open.
                        try
                        {
                            Context.SavePurchaseInvoice(purchaseInvoice, false);
                        }
                        finally
                        {
                            vPurchaseInvoiceDocument.EnableEditors();
                            ribbon.EndWaitCursor();
                        }
                        break;
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Cancel:
                        return false;
                }
            }
            // The document is unlocked before the tab is removed, whether or not it was saved.
            Context.UnlockDocument(purchaseInvoice.DocHeader);
            DeleteTab();

            // After the last tab closes, the window title goes back to its default.
            if (tabs.Items.Count == 0)
            {
                MainWindow mainWindow = (MainWindow)WindowHelper.GetWindow(ribbon);
                if (mainWindow != null)
                    mainWindow.SetDefaultTitle();
            }

            return true;
        }

        /// <summary>
        /// Undoes the subscriptions made in the constructor and in the PurchaseInvoice setter,
        /// unbinds catalogs and removes the tab. It is called only from CloseTab, after the save
        /// decision.
        /// </summary>
        private void DeleteTab()
        {
            ribbon.SaveFocusedElement();
            // Hides the warnings status item. The next selected tab's RefreshRibbonStateButtons
            // shows it again.
            ribbon.statusWarinings.IsVisible = false;

            purchaseInvoice.StateChanged -= purchaseInvoice_StateChanged;
            purchaseInvoice.PropertyChanged -= PurchaseInvoice_PropertyChanged;
            purchaseInvoice.DocHeader.PropertyChanged -= Header_PropertyChanged;
            purchaseInvoice.Items.CollectionChanged -= Items_CollectionChanged;

            tabs.SelectionChanged -= tabs_SelectionChanged;

            Buffer.BufferChanged -= Buffer_BufferChanged;
            vPurchaseInvoiceDocument.vProductsEditor.SelectionChanged -= vDTProductsEditor_SelectionChanged;

            vPurchaseInvoiceDocument.formatDTCatalogsManager.UnBindingDocument(purchaseInvoice);
            vPurchaseInvoiceDocument.Unsubscribe();
            tabs.Items.Remove(this);

            if (tabs.Items.Count > 0)
            {
                // Selects the first remaining tab. Its SelectionChanged handler then rebuilds the
                // ribbon for that tab.
                tabs.SelectedIndex = 0;
            }
            else
            {
                // With no tabs left, the quick access toolbar moves below the ribbon, and the main
                // menu is set closed and then open, so it ends up open. The purchase invoice pages
                // are then hidden.
                ribbon.ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.ShowBelowRibbon;
                ribbon.mainMenu.IsOpen = false;
                ribbon.mainMenu.IsOpen = true;
                ribbon.HidePurchaseInvoicePages();
            }
        }

        /// <summary>
        /// Setting this also pushes the value into the document view, so the tab and the editor
        /// agree.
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
                vPurchaseInvoiceDocument.IsReadOnly = value;
            }
        }

        private void tabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            RefreshWindowHeader();
            RefreshRibbonStateButtons();
            RefreshRibbonPages();
            RefreshStatusBar();
        }

        /// <summary>
        /// Enables the add, delete and import buttons together. Import additionally needs the NSI
        /// licence for incoming documents.
        /// </summary>
        private void SetEnabledButtons(bool value)
        {
            ribbon.bAddPurchaseInvoiceProduct.IsEnabled = value;
            ribbon.bDeletePurchaseInvoiceProduct.IsEnabled = value;
            ribbon.bImport.IsEnabled = value;
            if (ribbon.bImport.IsEnabled)
                ribbon.bImport.IsEnabled = Context.AllowLic(LicItem.Coming, LicOper.NSI);
        }

        public void RefreshLicButtons()
        {
            // With no invoice bound, the buttons are disabled.
            SetEnabledButtons(purchaseInvoice != null);
        }

        private void RefreshRibbonStateButtons()
        {
            if (Equals(tabs.SelectedItem, this))
            {
                // Проверяется возможность редактирования документа.
                string titleData;
                string user;
                // The document is read-only when another user locks it, when it is held, or when
                // the licence lacks SS or STZ editing, checked in that order.
                bool isReadOnly = Context.CheckIsLockingDocumet(purchaseInvoice.DocHeader, out titleData, out user);
                if (!isReadOnly)
                    isReadOnly = purchaseInvoice.IsHeld == true;

                // Лицензирование.
                if (!isReadOnly)
                    isReadOnly = !LicContext.LicenseData.IsAllowSS || !LicContext.LicenseData.IsAllowEditSTZ;

                ribbon.bReports.IsEnabled = true;

                ribbon.IsReadOnly = isReadOnly;
                // Deleting also needs a saved document (an ID other than Guid.Empty) and the STZ
                // editing licence.
                ribbon.bDeletePurchaseInvoice.IsEnabled = !isReadOnly
                    && purchaseInvoice.DocHeader.ID != Guid.Empty && LicContext.LicenseData.IsAllowEditSTZ;
                ribbon.biDeletePurchaseInvoice.IsEnabled = ribbon.bDeletePurchaseInvoice.IsEnabled &&
                    LicContext.LicenseData.IsAllowEditSTZ;
                ribbon.bAddPurchaseInvoiceProduct.IsEnabled = !isReadOnly;

                ribbon.bExpand.IsEnabled = true;
                ribbon.RefreshButtonExpandPurchaseInvoice(this);
                ribbon.bCalc.IsEnabled = !isReadOnly;
                ribbon.statusWarinings.IsVisible = true;
                RefreshWarnings();
                ribbon.bFillIdentifiers.IsEnabled = !isReadOnly;

                ribbon.bCopyProducts.IsVisible = true;
                ribbon.bCutProducts.IsVisible = true;
                ribbon.bPasteProducts.IsVisible = true;
                ribbon.bPasteProducts.IsEnabled = !isReadOnly && Buffer.DataType == typeof(Product);
                // True when at least one product row is selected. Copy and copy-name need only a
                // selection, while cut and delete also need an editable document.
                bool f = GridHelper.GetSelectedRows(vPurchaseInvoiceDocument.vProductsEditor.grid).Count > 0;
                ribbon.bCopyProducts.IsEnabled = f;
                ribbon.bCutProducts.IsEnabled = !isReadOnly & f;
                ribbon.bDeletePurchaseInvoiceProduct.IsEnabled = !isReadOnly & f;
                ribbon.bCopyName.IsEnabled = f;

                // Exactly one of pool and unpool is visible: unpool for a held invoice, pool
                // otherwise.
                if (purchaseInvoice.IsHeld == true)
                {
                    if (ribbon.bPoolStackPurchaseInvoice.IsVisible)
                        ribbon.bPoolStackPurchaseInvoice.IsVisible = false;

                    if (!ribbon.bUnPoolStackPurchaseInvoice.IsVisible)
                        ribbon.bUnPoolStackPurchaseInvoice.IsVisible = true;
                }
                else
                {
                    if (!ribbon.bPoolStackPurchaseInvoice.IsVisible)
                        ribbon.bPoolStackPurchaseInvoice.IsVisible = true;

                    if (ribbon.bUnPoolStackPurchaseInvoice.IsVisible)
                        ribbon.bUnPoolStackPurchaseInvoice.IsVisible = false;
                }
                // The tab is assigned only on a change, and the IsReadOnly override passes the new
                // value on to the editor.
                if (IsReadOnly != isReadOnly)
                    IsReadOnly = isReadOnly;

                // These five product buttons end up hidden regardless of the visibility set above.
                // Their IsEnabled values stay as computed.
                ribbon.bAddPurchaseInvoiceProduct.IsVisible = false;
                ribbon.bDeletePurchaseInvoiceProduct.IsVisible = false;
                ribbon.bCopyProducts.IsVisible = false;
                ribbon.bPasteProducts.IsVisible = false;
                ribbon.bCutProducts.IsVisible = false;
                // Pool and unpool availability depends only on the SS and STZ editing licences,
                // not on the read-only state.
                ribbon.bPoolStackPurchaseInvoice.IsEnabled = LicContext.LicenseData.IsAllowSS &&
                    LicContext.LicenseData.IsAllowEditSTZ;
                ribbon.bUnPoolStackPurchaseInvoice.IsEnabled = LicContext.LicenseData.IsAllowSS &&
                    LicContext.LicenseData.IsAllowEditSTZ;
            }
        }

        private void RefreshRibbonPages()
        {
            // Runs on selection changes so that returning to this tab restores its ribbon pages
            // after another document tab has switched them.
            if (Equals(tabs.SelectedItem, this))
            {
                ribbon.HideSpecificDocumentPages();
                ribbon.HideFormatDTPages();
                ribbon.HideNomenclaturePages();
                ribbon.HideExpressDTPages();
                ribbon.HideGoodsTSPages();
                ribbon.HideExpenseInvoicePages();
                ribbon.HidePurchaseInvoicePTPages();
                ribbon.HideFSReceiptPages();
                ribbon.HideFSExpensePages();
                ribbon.HideCSReceiptPages();
                ribbon.HideVskladGTDPages();

                ribbon.ShowPurchaseInvoicePages();
            }
        }

        #endregion
    }
}
