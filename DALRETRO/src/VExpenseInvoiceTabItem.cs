/*
 * Hosts one expense invoice document as a tab in a DevExpress tab control, with a header that
 * shows its number, a held mark, an unsaved-change star and the comment, next to a close image.
 * Assigning the ExpenseInvoice property binds the invoice to the embedded editor. It then
 * subscribes to events on the invoice, its header, its items and the tab control, and refreshes
 * the header, window title, ribbon buttons and status bar. The ribbon and main window are shared
 * by all tabs, so most refresh methods act only while this tab is the selected item. Closing asks
 * whether to save unsaved changes, unlocks the document and detaches the handlers added by the
 * constructor and setter before the tab is removed.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;

namespace DALRETRO
{
    /// <summary>
    /// Tab page that ties an expense invoice editor to the shared ribbon, main window title and
    /// status bar.
    /// </summary>
    public class VExpenseInvoiceTabItem : VBaseTabItem
    {
        /// <summary>
        /// Owning tab control; comparing its SelectedItem with this tab decides whether the shared
        /// UI should reflect this invoice.
        /// </summary>
        private readonly DXTabControl tabs;
        /// <summary>
        /// Shared ribbon whose pages, buttons, read-only state and status items are rewritten
        /// whenever this tab is active.
        /// </summary>
        private readonly VRibbon ribbon;
        /// <summary>
        /// Created per tab and handed to the editor; changes to its WarningsCount are copied into
        /// the ribbon's warning counter.
        /// </summary>
        private readonly ErrorsNavigator errorsNavigator;
        public ErrorsNavigator ErrorsNavigator => this.errorsNavigator;
        private readonly VExpenseInvoiceDocument vExpenseInvoiceDocument;
        private readonly Grid gridHeader;
        private readonly TextBlock tbHeader;

        /// <summary>
        /// Stays null until the ExpenseInvoice setter runs; the refresh and close methods
        /// dereference it without a check, so the property must be assigned before they run.
        /// </summary>
        private ExpenseInvoice expenseInvoice;

        public VExpenseInvoiceTabItem(DXTabControl tabs, VRibbon ribbon)
        {
            this.tabs = tabs;
            this.ribbon = ribbon;

            // The PropertyChanged handler is attached before the navigator is passed to the
            // editor, so warning counts reported during editor setup already reach the ribbon.
            this.errorsNavigator = new ErrorsNavigator { AllowTnved = false };
            this.errorsNavigator.PropertyChanged += this.errorsNavigator_PropertyChanged;
            this.vExpenseInvoiceDocument = new VExpenseInvoiceDocument(ribbon, this.errorsNavigator);
            this.Content = this.vExpenseInvoiceDocument;
            BitmapImage icon = new BitmapImage(new Uri("/DALRETRO;component/Images/ExpenseInvoice_16x16.png", UriKind.Relative));
            this.Icon = new Image { Source = icon };

            BitmapImage imgClose = new BitmapImage(new Uri("/DALRETRO;component/Images/close_tab_18x18.png", UriKind.Relative));
            // A fixed 165-pixel header with two columns: a star-sized column for the title text
            // and a 22-pixel column holding the 18-pixel close image.
            gridHeader = new Grid { Width = 165 };
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition());
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22) });
            tbHeader = new TextBlock();
            this.gridHeader.Children.Add(this.tbHeader);
            Image imgCloseTab = new Image { Source = imgClose, Width = 18, Height = 18 };
            this.gridHeader.Children.Add(imgCloseTab);
            Grid.SetColumn(imgCloseTab, 1);
            // Adds a drop shadow while the pointer is over the close image, and the MouseLeave
            // handler removes it.
            imgCloseTab.MouseEnter += (s, a) => imgCloseTab.Effect = new System.Windows.Media.Effects.DropShadowEffect { BlurRadius = 12 };
            imgCloseTab.MouseLeave += (s, a) => imgCloseTab.Effect = null;
            imgCloseTab.MouseLeftButtonUp += this.imgCloseTab_MouseLeftButtonUp;

            this.Header = this.gridHeader;

            // Hides the ribbon pages of every other document kind and shows only the expense
            // invoice pages. RefreshRibbonPages repeats this when the tab is reselected.
            ribbon.HideSpecificDocumentPages();
            ribbon.HideGoodsTSPages();
            ribbon.HideNomenclaturePages();
            ribbon.HideExpressDTPages();
            ribbon.HideFormatDTPages();
            ribbon.HidePurchaseInvoicePages();
            ribbon.HidePurchaseInvoicePTPages();
            ribbon.HideFSReceiptPages();
            ribbon.HideFSExpensePages();
            ribbon.HideCSReceiptPages();
            ribbon.HideVskladGTDPages();
            ribbon.ShowExpenseInvoicePages();

            // BufferChanged is a static event, so the static Buffer keeps this tab referenced
            // until DeleteTab detaches the handler.
            Buffer.BufferChanged += this.Buffer_BufferChanged;
            this.vExpenseInvoiceDocument.vProductsEditor.SelectionChanged += this.vDTProductsEditor_SelectionChanged;
        }

        private void vDTProductsEditor_SelectionChanged(object sender, EventArgs e)
        {
            this.RefreshRibbonStateButtons();
        }

        private void Buffer_BufferChanged(object sender, EventArgs e)
        {
            this.RefreshRibbonStateButtons();
        }

        private void imgCloseTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.CloseTab();
        }

        private void errorsNavigator_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to the warning count are acted on; other navigator properties are
            // ignored.
            if (e.PropertyName == nameof(ErrorsNavigator.WarningsCount))
                this.RefreshWarnings();
        }

        private void RefreshWarnings()
        {
            // Both the ribbon and its counter text block are checked, because this can run before
            // the ribbon's counter exists.
            if (this.ribbon != null && this.ribbon.tbWarningsCount != null)
                this.ribbon.tbWarningsCount.Text = this.errorsNavigator.WarningsCount.ToString();
        }

        /// <summary>
        /// The setter binds the editor first, then sets read-only rules, wires events, and finally
        /// refreshes all visible state in one pass.
        /// </summary>
        public ExpenseInvoice ExpenseInvoice
        {
            get => this.expenseInvoice;
            set
            {
                this.expenseInvoice = value;
                this.vExpenseInvoiceDocument.Document = value;
                // The `as` cast passes null to SetProducts when the header's Products is not an
                // ObservableCollection of Product.
                this.errorsNavigator.SetProducts(this.expenseInvoice.DocHeader.Products as System.Collections.ObjectModel.ObservableCollection<DALRETRO.Domain.Models.Documents.Product>);
                this.SetEnabledButtons(true);
                // Without the Watch license the editor is forced read-only. Otherwise a held
                // invoice makes it read-only. An editor that is already read-only stays read-only
                // whatever the held flag is.
                if (!AppServices.Context.AllowLic(LicItem.E_StackExpenseInvoice, LicOper.Watch))
                    this.vExpenseInvoiceDocument.IsReadOnly = true;
                if (!this.vExpenseInvoiceDocument.IsReadOnly)
                    this.vExpenseInvoiceDocument.IsReadOnly = this.expenseInvoice.IsHeld == true;
                // These four subscriptions and the tab selection subscription are detached in
                // DeleteTab.
                this.expenseInvoice.StateChanged += this.expenseInvoice_StateChanged;
                this.expenseInvoice.PropertyChanged += this.ExpenseInvoice_PropertyChanged;
                this.expenseInvoice.DocHeader.PropertyChanged += this.Header_PropertyChanged;
                this.expenseInvoice.Items.CollectionChanged += this.Items_CollectionChanged;
                this.tabs.SelectionChanged += this.tabs_SelectionChanged;
                this.RefreshWarnings();
                this.RefreshHeader();
                this.RefreshWindowHeader();
                this.RefreshRibbonStateButtons();
                this.RefreshStatusBar();
                this.RefreshRibbonPages();
                // Queued at ApplicationIdle priority so the splash screen closes only after
                // pending layout and rendering for the new tab have run.
                App.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    if (DXSplashScreen.IsActive)
                        DXSplashScreen.Close();
                }));
            }
        }

        private void ExpenseInvoice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Holding or unholding the invoice changes which ribbon actions are allowed, so the
            // buttons are recomputed.
            if (e.PropertyName == nameof(ExpenseInvoice.IsHeld))
                this.RefreshRibbonStateButtons();
        }

        /// <summary>
        /// Adding or removing items changes the product count and may change which buttons apply.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) 
        {
            this.RefreshStatusBar();
            this.RefreshRibbonStateButtons();
        }

        public void RefreshStatusBar()
        {
            // The status bar is shared, so the count is written only while this tab is selected.
            if (object.Equals(this.tabs.SelectedItem, this))
                    this.ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}", this.expenseInvoice.Items.Count);
        }

        private void Header_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Without the Watch license, header changes do not refresh the tab header, title or
            // buttons.
            if (!AppServices.Context.AllowLic(LicItem.E_StackExpenseInvoice, LicOper.Watch))
                return;

            // Number and EventDate appear in the tab header and window title. A change of ID only
            // matters for the delete button, which needs a non-empty ID.
            if (e.PropertyName == "Number" || e.PropertyName == "EventDate")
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

        private void expenseInvoice_StateChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RefreshHeader();
            this.RefreshWindowHeader();
        }

        private void RefreshHeader()
        {
            // Number 0 shows the new-document label; otherwise NumberView goes in brackets. For
            // example, NumberView "15" on a held, modified invoice with comment "abc" gives "[15]
            // проведен* abc". The comment is appended after a space even when it is null or empty.
            this.tbHeader.Text = this.expenseInvoice.DocHeader.Number == 0
                ? "Новый"
                : string.Format("[{0}]", this.expenseInvoice.DocHeader.NumberView);
            if (this.expenseInvoice.IsHeld == true)
                this.tbHeader.Text += " проведен";
            if (this.expenseInvoice.State != DALRETRO.Domain.Models.PersistentState.Unchanged)
                this.tbHeader.Text += "*";
            this.tbHeader.Text += " " + this.expenseInvoice.DocHeader.Comment;
            // The full text is repeated as a tooltip because the 165-pixel header can cut it off.
            this.tbHeader.ToolTip = this.tbHeader.Text;
        }

        private void RefreshWindowHeader()
        {
            if (object.Equals(this.tabs.SelectedItem, this))
            {
                MainWindow mainWindow = (MainWindow)WindowHelper.GetWindow(this.ribbon);
                if (mainWindow != null)
                {
                    string lockDateTime;
                    // CheckIsLockingDocumet also writes the public LockUser field through its out
                    // parameter, so every title refresh updates it.
                    bool isLocked = AppServices.Context.CheckIsLockingDocumet(this.expenseInvoice.DocHeader, out lockDateTime, out this.LockUser);
                    if (!isLocked)
                        isLocked = !AppServices.Context.AllowLic(LicItem.E_StackExpenseInvoice, LicOper.Watch);
                    mainWindow.Title = string.Format("[Расход СЭЗ (ИМ-4078)]-{0} от {1} {2}", this.expenseInvoice.DocHeader.Number == 0 ? "Новый" : this.expenseInvoice.DocHeader.NumberView, this.expenseInvoice.DocHeader.EventDate.ToString("dd.MM.yyyy"), isLocked ? "(" + lockDateTime + ")" : string.Empty);
                    if (this.expenseInvoice.IsHeld == true)
                        mainWindow.Title += " проведен";
                    if (this.expenseInvoice.State != DALRETRO.Domain.Models.PersistentState.Unchanged)
                        mainWindow.Title += "*";
                    // Unlike the tab header, the title adds the comment only when it contains more
                    // than whitespace.
                    if (this.expenseInvoice.DocHeader.Comment != null && this.expenseInvoice.DocHeader.Comment.Trim().Length > 0)
                        mainWindow.Title += " - " + this.expenseInvoice.DocHeader.Comment;
                }
            }
        }

        public VExpenseInvoiceDocument VExpenseInvoiceDocument => this.vExpenseInvoiceDocument;

        /// <summary>
        /// Filled by the lock checks in RefreshWindowHeader and RefreshRibbonStateButtons.
        /// </summary>
        public string LockUser;

        /// <summary>
        /// Returns false only when the user cancels. Answering No closes without saving, and a
        /// read-only ribbon suppresses the prompt entirely.
        /// </summary>
        public override bool CloseTab()
        {
            bool changed = this.expenseInvoice.State != DALRETRO.Domain.Models.PersistentState.Unchanged;
            if (changed)
            {
                if (this.ribbon.IsReadOnly)
                    changed = false;
            }
            if (changed)
            {
                MessageBoxResult res = DXMessageBox.Show(this, "Сохранить изменения?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                switch (res)
                {
                    case MessageBoxResult.Yes:
                        // The finally block restores the editors and cursor even if saving throws.
                        // The exception then propagates, and the document is neither unlocked nor
                        // closed.
                        this.ribbon.BeginWaitCursor();
                        this.vExpenseInvoiceDocument.DisableEditors();
                        try
                        {
                            AppServices.Context.SaveExpenseInvoice(this.expenseInvoice, false);
                        }
                        finally
                        {
                            this.vExpenseInvoiceDocument.EnableEditors();
                            this.ribbon.EndWaitCursor();
                        }
                        break;
                    case MessageBoxResult.Cancel:
                        return false;
                }
            }
            // The document lock is released before the tab is removed, whatever the user chose
            // other than Cancel.
            AppServices.Context.UnlockDocument(this.expenseInvoice.DocHeader);
            this.DeleteTab();
            // When the last tab has gone, the main window title is reset to its default.
            if (this.tabs.Items.Count == 0)
            {
                MainWindow mainWindow = (MainWindow)WindowHelper.GetWindow(this.ribbon);
                if (mainWindow != null)
                {
                    mainWindow.SetDefaultTitle();
                }
            }
            
            return true;
        }

        /// <summary>
        /// Detaches every handler subscribed by the constructor and the ExpenseInvoice setter, so
        /// the invoice, the static Buffer and the tab control stop referencing this tab.
        /// </summary>
        private void DeleteTab()
        {
            this.ribbon.SaveFocusedElement();
            // Hides the warning status item, which RefreshRibbonStateButtons shows while this tab
            // is active.
            this.ribbon.statusWarinings.IsVisible = false;
            this.expenseInvoice.StateChanged -= this.expenseInvoice_StateChanged;
            this.expenseInvoice.PropertyChanged -= this.ExpenseInvoice_PropertyChanged;
            this.expenseInvoice.DocHeader.PropertyChanged -= this.Header_PropertyChanged;
            this.expenseInvoice.Items.CollectionChanged -= this.Items_CollectionChanged;
            this.tabs.SelectionChanged -= this.tabs_SelectionChanged;
            Buffer.BufferChanged -= this.Buffer_BufferChanged;
            this.vExpenseInvoiceDocument.vProductsEditor.SelectionChanged -= this.vDTProductsEditor_SelectionChanged;
            this.vExpenseInvoiceDocument.formatDTCatalogsManager.UnBindingDocument(this.expenseInvoice);
            this.vExpenseInvoiceDocument.Unsubscribe();
            this.tabs.Items.Remove(this);
            // Selecting index 0 raises SelectionChanged on the remaining tabs, so they reapply
            // their own ribbon state.
            if (this.tabs.Items.Count > 0)
            {
                this.tabs.SelectedIndex = 0;
            }
            else
            {
                // With no tabs left, the ribbon returns to its empty layout. The main menu is
                // closed and then reopened, and the expense invoice pages are hidden.
                this.ribbon.ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.ShowAboveRibbon;
                this.ribbon.mainMenu.IsOpen = false;
                this.ribbon.mainMenu.IsOpen = true;
                this.ribbon.HideExpenseInvoicePages();
            }
        }

        /// <summary>
        /// Setting this property also makes the embedded editor read-only or editable.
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
                this.vExpenseInvoiceDocument.IsReadOnly = value;
            }
        }

        /// <summary>
        /// A selection change may activate or deactivate this tab, so all shared UI is refreshed.
        /// Each refresh checks whether this tab is the selected one.
        /// </summary>
        private void tabs_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            this.RefreshWindowHeader();
            this.RefreshRibbonStateButtons();
            this.RefreshRibbonPages();
            this.RefreshStatusBar();
        }

        /// <summary>
        /// Import also requires the Import license, so it can stay disabled while the product
        /// buttons are enabled.
        /// </summary>
        private void SetEnabledButtons(bool value)
        {
            bool en = value;
            this.ribbon.bAddExpenseInvoiceProduct.IsEnabled =
                this.ribbon.bDeleteExpenseInvoiceProduct.IsEnabled = en;
            this.ribbon.bImport.IsEnabled = en;
            if (this.ribbon.bImport.IsEnabled)
                this.ribbon.bImport.IsEnabled = AppServices.Context.AllowLic(LicItem.E_StackExpenseInvoice, LicOper.Import);
        }

        /// <summary>
        /// Enables the buttons only when an invoice has been assigned.
        /// </summary>
        public void RefreshLicButtons()
        {
            this.SetEnabledButtons(this.expenseInvoice != null);
        }

        /// <summary>
        /// isLocked is decided in stages. A lock held elsewhere wins, and bFLK is left unchanged in
        /// that case. Otherwise a held invoice locks it. Otherwise a missing SS or EditSTZ license
        /// flag locks it.
        /// </summary>
        private void RefreshRibbonStateButtons()
        {
            if (object.Equals(this.tabs.SelectedItem, this))
            {
                string lockDateTime;
                bool isLocked = AppServices.Context.CheckIsLockingDocumet(this.expenseInvoice.DocHeader, out lockDateTime, out this.LockUser);
                if (!isLocked)
                {
                    isLocked = this.expenseInvoice.IsHeld == true;
                    this.ribbon.bFLK.IsEnabled = !isLocked;
                }
                if (!isLocked)
                {
                    isLocked = !Info.LicContext.LicenseData.IsAllowSS || !Info.LicContext.LicenseData.IsAllowEditSTZ;
                    this.ribbon.bFLK.IsEnabled = !isLocked;
                }
                this.ribbon.bReports.IsEnabled = true;
                this.ribbon.bCopyProducts.IsVisible =
                    this.ribbon.bPasteProducts.IsVisible =
                    this.ribbon.bCutProducts.IsVisible = true;
                this.ribbon.IsReadOnly = isLocked;
                // Deleting needs both an unlocked invoice and a non-empty ID, so an invoice that
                // has never been saved cannot be deleted.
                this.ribbon.bDeleteExpenseInvoice.IsEnabled = !isLocked && this.expenseInvoice.DocHeader.ID != Guid.Empty;
                this.ribbon.biDeleteExpenseInvoice.IsEnabled = this.ribbon.bDeleteExpenseInvoice.IsEnabled;
                this.ribbon.bAddExpenseInvoiceProduct.IsEnabled = !isLocked;
                this.ribbon.statusWarinings.IsVisible = true;
                this.RefreshWarnings();

                this.ribbon.bFillIdentifiers.IsEnabled = !isLocked;
                this.ribbon.bPickUpDT.IsEnabled = !isLocked;
                this.ribbon.bDetailProduct.IsEnabled = !isLocked;
                this.ribbon.bCopyProducts.IsVisible =
                    this.ribbon.bCutProducts.IsVisible =
                    this.ribbon.bPasteProducts.IsVisible = true;
                // Paste is allowed only when the clipboard buffer holds Product data.
                this.ribbon.bPasteProducts.IsEnabled = !isLocked && Buffer.DataType == typeof(DALRETRO.Domain.Models.Documents.Product);
                // Copy depends only on a selection, so it stays available on a locked invoice. Cut
                // and delete also need it unlocked.
                bool selected = DALRETRO.Helpers.GridHelper.GetSelectedRows(this.vExpenseInvoiceDocument.vProductsEditor.grid).Count > 0;
                this.ribbon.bCopyProducts.IsEnabled = selected;
                this.ribbon.bCutProducts.IsEnabled = !isLocked && selected;
                this.ribbon.bDeleteExpenseInvoiceProduct.IsEnabled = !isLocked && selected;
                this.ribbon.bCalcRemainQty.IsEnabled = Info.LicContext.LicenseData.IsAllowEditSTZ;
                // A held invoice shows the unpool button and hides the pool button; an unheld one
                // shows the opposite. Each write happens only when the visibility actually
                // differs.
                if (this.expenseInvoice.IsHeld == true)
                {
                    if (this.ribbon.bPoolStackExpenseInvoice.IsVisible)
                        this.ribbon.bPoolStackExpenseInvoice.IsVisible = false;
                    if (!this.ribbon.bUnPoolStackExpenseInvoice.IsVisible)
                        this.ribbon.bUnPoolStackExpenseInvoice.IsVisible = true;
                }
                else
                {
                    if (!this.ribbon.bPoolStackExpenseInvoice.IsVisible)
                        this.ribbon.bPoolStackExpenseInvoice.IsVisible = true;
                    if (this.ribbon.bUnPoolStackExpenseInvoice.IsVisible)
                        this.ribbon.bUnPoolStackExpenseInvoice.IsVisible = false;
                }
                // Assigning only on a difference avoids pushing the same read-only value into the
                // editor again.
                if (this.IsReadOnly != isLocked)
                    this.IsReadOnly = isLocked;
                this.ribbon.bPoolStackExpenseInvoice.IsEnabled = Info.LicContext.LicenseData.IsAllowSS && Info.LicContext.LicenseData.IsAllowEditSTZ;
                this.ribbon.bUnPoolStackExpenseInvoice.IsEnabled = Info.LicContext.LicenseData.IsAllowSS && Info.LicContext.LicenseData.IsAllowEditSTZ;
            }
        }

        /// <summary>
        /// Restores this document kind's ribbon pages when the tab becomes active, matching the
        /// setup done in the constructor.
        /// </summary>
        private void RefreshRibbonPages()
        {
            if (object.Equals(this.tabs.SelectedItem, this))
            {
                this.ribbon.HideSpecificDocumentPages();
                this.ribbon.HideFormatDTPages();
                this.ribbon.HideNomenclaturePages();
                this.ribbon.HideExpressDTPages();
                this.ribbon.HideGoodsTSPages();
                this.ribbon.HidePurchaseInvoicePages();
                this.ribbon.HidePurchaseInvoicePTPages();
                this.ribbon.HideFSReceiptPages();
                this.ribbon.HideFSExpensePages();
                this.ribbon.HideCSReceiptPages();
                this.ribbon.HideVskladGTDPages();
                this.ribbon.ShowExpenseInvoicePages();
            }
        }
    }
}
