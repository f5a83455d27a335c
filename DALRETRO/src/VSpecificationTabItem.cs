/*
 * Hosts one specification document in a tab of the shared tab control and keeps the shared ribbon,
 * status bar and main window title in step with it. The constructor builds the tab header and
 * hides the ribbon pages of other document types. The Specification setter then loads the
 * document, decides read-only state from lock and license checks, and subscribes to the document,
 * its header, its items and the tab control. Those events, together with the clipboard buffer and
 * the product grid selection, all lead into the Refresh methods, which act only while this tab is
 * the selected one because the ribbon and title are shared by all tabs. CloseTab offers to save
 * and unlocks the document, then DeleteTab detaches the document, tab control, buffer and grid
 * handlers before removing the tab.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using DALRETRO.Infrastructure;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Bars;
using DALRETRO.Helpers;
using System.Windows.Threading;

namespace DALRETRO
{
    /// <summary>
    /// Tab for a single specification; most members read specification without a null check, so the
    /// Specification property has to be assigned right after construction.
    /// </summary>
    public class VSpecificationTabItem : VBaseTabItem, INotifyPropertyChanged
    {
        #region Variables
        private Specification specification;
        private VSpecificationDocument vSpecDoc;

        /// <summary>
        /// Shared tab control that owns this tab; its current selection decides whether this
        /// instance may write to the ribbon, status bar and window title.
        /// </summary>
        private readonly DXTabControl tabs;
        /// <summary>
        /// Ribbon shared by all document tabs; every Refresh method writes into it.
        /// </summary>
        private readonly VRibbon ribbon;
        /// <summary>
        /// Tracks warnings for the specification's products; its WarningsCount is copied into the
        /// ribbon.
        /// </summary>
        private readonly ErrorsNavigator errorsNavigator;
        /// <summary>
        /// Custom tab header: the grid holds the label text block in its first column and the close
        /// image in its second.
        /// </summary>
        private readonly System.Windows.Controls.Grid gridHeader;
        private readonly System.Windows.Controls.TextBlock tbHeader;

        /// <summary>
        /// Name of the user holding the document lock, as last returned by the lock check in
        /// RefreshWindowHeader; null until that runs.
        /// </summary>
        public string LockUser = null;
        #endregion Variables

        #region Constructors

        public VSpecificationTabItem(DXTabControl tabs, VRibbon ribbon)
        {
            // Both collaborators are required, since almost every method below writes to them.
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

            errorsNavigator = new ErrorsNavigator();
            errorsNavigator.AllowTnvedUnitQty = true;
            // Changes to the warning count reach the ribbon through
            // errorsNavigator_PropertyChanged.
            errorsNavigator.PropertyChanged += new PropertyChangedEventHandler(errorsNavigator_PropertyChanged);

            vSpecDoc = new VSpecificationDocument();
            this.Content = vSpecDoc;

            BitmapImage biBaseSpec = new BitmapImage(new Uri("/DALRETRO;component/Images/specification_16x16.png", UriKind.Relative));
            this.Icon = new System.Windows.Controls.Image { Source = biBaseSpec };

            BitmapImage biCloseTab = new BitmapImage(new Uri("/DALRETRO;component/Images/close_tab_18x18.png", UriKind.Relative));
            gridHeader = new System.Windows.Controls.Grid();
            // The header grid is 15 wider than the 150 tab width set below; the second column is a
            // fixed 22 for the 18x18 close image, and the text takes the rest.
            gridHeader.Width = 150 + 15;
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition());
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22) });
            tbHeader = new System.Windows.Controls.TextBlock();
            gridHeader.Children.Add(tbHeader);
            System.Windows.Controls.Image imgCloseTab = new System.Windows.Controls.Image();
            imgCloseTab.Source = biCloseTab;
            imgCloseTab.Width = 18;
            imgCloseTab.Height = 18;
            gridHeader.Children.Add(imgCloseTab);
            imgCloseTab.SetValue(System.Windows.Controls.Grid.ColumnProperty, 1);
            // Hovering gives the close image a drop shadow, and leaving removes it again.
            imgCloseTab.MouseEnter += (s, a) => { imgCloseTab.Effect = new DropShadowEffect { BlurRadius = 12 }; };
            imgCloseTab.MouseLeave += (s, a) => { imgCloseTab.Effect = null; };
            imgCloseTab.MouseLeftButtonUp += imgCloseTab_MouseLeftButtonUp;

            this.Header = gridHeader;
            this.Width = 150;

            // A new tab starts with only the specification pages visible.
            ribbon.HideFormatDTPages();
            ribbon.HideGoodsTSPages();
            ribbon.HideNomenclaturePages();
            ribbon.HideExpressDTPages();
            ribbon.HideExpenseInvoicePages();
            ribbon.HidePurchaseInvoicePages();
            ribbon.HidePurchaseInvoicePTPages();
            ribbon.HideVskladGTDPages();
            ribbon.ShowSpecificDocumentPages();
            // Editing buttons stay off until a document is assigned through Specification, which
            // turns them back on.
            this.SetEnabledButtons(false);
            // Static buffer event, so this subscription keeps the tab referenced until DeleteTab
            // removes it.
            Buffer.BufferChanged += Buffer_BufferChanged;

            this.vSpecDoc.VProductsEditor.SelectionChanged += VProductsEditor_SelectionChanged;
        }

        private void errorsNavigator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the warning count matters here; other navigator properties are ignored.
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

        private void VProductsEditor_SelectionChanged(object sender, EventArgs e)
        {
            RefreshRibbonStateButtons();
        }

        private void Buffer_BufferChanged(object sender, EventArgs e)
        {
            RefreshRibbonStateButtons();
        }

        /// <summary>
        /// Turns the add, product delete, import and format buttons on or off together. Import and
        /// format are also limited by the GTD execute license. bExecDT is never switched on here
        /// and is only switched off when that license check fails.
        /// </summary>
        private void SetEnabledButtons(bool value)
        {
            ribbon.bAddSpecificationProduct.IsEnabled = value;
            ribbon.bDeleteSpecificationProduct.IsEnabled = value;

            ribbon.bImport.IsEnabled = value;
            if (ribbon.bImport.IsEnabled)
            {
                ribbon.bImport.IsEnabled = Context.AllowLic(LicItem.GTD, LicOper.Execute);
            }

            ribbon.bFormatDT.IsEnabled = value;
            if (ribbon.bFormatDT.IsEnabled)
            {
                ribbon.bFormatDT.IsEnabled = Context.AllowLic(LicItem.GTD, LicOper.Execute);
            }

            if (ribbon.bExecDT.IsEnabled)
            {
                ribbon.bExecDT.IsEnabled = Context.AllowLic(LicItem.GTD, LicOper.Execute);
            }
        }

        #endregion Constructors

        #region Properties

        public Specification Specification
        {
            get
            {
                return specification;
            }
            set
            {
                // Order matters: the view and the errors navigator get the document first, then
                // read-only state is decided, then handlers are attached and the shared UI
                // refreshed.
                specification = value;
                this.vSpecDoc.Document = value;
                // The products collection is passed through an as cast, so a collection of any
                // other type reaches the navigator as null.
                errorsNavigator.SetProducts(specification.DocHeader.Products as System.Collections.ObjectModel.ObservableCollection<Product>);
                this.SetEnabledButtons(true);

                string typeLocked;
                string nameUserLocked;
                // A locked document is read-only; an unlocked one is still read-only when the user
                // lacks the Invoice edit license.
                bool flag = Context.CheckIsLockingDocumet(specification.DocHeader, out typeLocked, out nameUserLocked);
                vSpecDoc.IsReadOnly = flag;
                if (!flag)
                {
                    vSpecDoc.IsReadOnly = !Context.AllowLic(LicItem.Invoice, LicOper.Edit);
                }
                specification.StateChanged += new PropertyChangedEventHandler(specification_StateChanged);
                specification.DocHeader.PropertyChanged += new PropertyChangedEventHandler(Header_PropertyChanged);
                specification.Items.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Items_CollectionChanged);

                // Every open specification tab subscribes here, and each handler checks whether
                // its own tab is the selected one.
                this.tabs.SelectionChanged += new TabControlSelectionChangedEventHandler(tabs_SelectionChanged);

                RefreshWarnings();
                RefreshHeader();
                RefreshWindowHeader();
                RefreshRibbonStateButtons();
                RefreshStatusBar();
                RefreshRibbonPages();

                // Hiding the busy indicator is queued at ApplicationIdle priority, so it runs only
                // after the dispatcher has handled pending higher-priority work such as layout and
                // rendering of the loaded document.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)(() =>
                {
                    vSpecDoc.BusyDecoratorControl.IsBusyIndicatorHidden = true;
                }));
            }
        }

        public VSpecificationDocument VSpecificationDocument
        {
            get
            {
                return vSpecDoc;
            }
        }

        #endregion Properties

        #region Methods

        private void imgCloseTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.CloseTab();
        }

        private void specification_StateChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshHeader();
            RefreshWindowHeader();
        }

        /// <summary>
        /// Returns false only when the user cancels the save prompt; otherwise the document is
        /// unlocked and the tab removed. Without the Invoice edit license no prompt is shown and
        /// unsaved changes are dropped.
        /// </summary>
        public override bool CloseTab()
        {
            if ( Context.AllowLic(LicItem.Invoice, LicOper.Edit) )
            {
                ribbon.SaveFocusedElement();
                if (this.specification.State != PersistentState.Unchanged)
                {
                    MessageBoxResult msdr = DXMessageBox.Show(this, "Сохранить изменения?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    switch (msdr)
                    {
                        // No closes the tab without saving.
                        case MessageBoxResult.No:
                            break;
                        case MessageBoxResult.Yes:
                            {
                                // Editors are disabled and the wait cursor shown during the save.
                                // The finally block restores both even if SaveSpecification
                                // throws; the exception then leaves CloseTab and the tab stays
                                // open.
                                ribbon.BeginWaitCursor();
                                VSpecificationDocument.DisableEditors();
                                try
                                {
                                    Context.SaveSpecification(specification);
                                }
                                finally
                                {
                                    VSpecificationDocument.EnableEditors();
                                    ribbon.EndWaitCursor();
                                }
                            }
                            break;
                        case MessageBoxResult.Cancel:
                            return false;
                    }
                }
            }
            // Unlocking happens on every path that gets this far, whether or not a save took
            // place.
            Context.UnlockDocument(this.specification.DocHeader);

            this.DeleteTab();
            // After the last tab closes, the main window title goes back to its default.
            if (tabs.Items.Count == 0)
            {
                MainWindow mw = (MainWindow)WindowHelper.GetWindow(ribbon);
                if (mw != null)
                {
                    mw.SetDefaultTitle();
                }
            }

            return true;
        }

        /// <summary>
        /// Detaching uses new delegate instances; this still removes the earlier subscriptions
        /// because delegate equality compares the target and the method.
        /// </summary>
        private void DeleteTab()
        {
            // The warnings status is hidden here; the next selected tab shows it again in
            // RefreshRibbonStateButtons.
            ribbon.statusWarinings.IsVisible = false;
            specification.StateChanged -= new PropertyChangedEventHandler(specification_StateChanged);
            specification.DocHeader.PropertyChanged -= new PropertyChangedEventHandler(Header_PropertyChanged);
            specification.Items.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Items_CollectionChanged);
            tabs.SelectionChanged -= new TabControlSelectionChangedEventHandler(tabs_SelectionChanged);
            Buffer.BufferChanged -= Buffer_BufferChanged;
            this.vSpecDoc.VProductsEditor.SelectionChanged -= VProductsEditor_SelectionChanged;
            // Removed first so that the Items count below counts only the remaining tabs.
            tabs.Items.Remove(this);
            if (tabs.Items.Count > 0)
            {
                // Selects the first remaining tab, which raises SelectionChanged for the tabs
                // still subscribed.
                tabs.SelectedIndex = 0;
            }
            else
            {
                // With no documents left, the ribbon is put into its empty state: the quick access
                // toolbar goes below the ribbon, the main menu is closed and reopened so it shows,
                // and the specification pages are hidden.
                ribbon.ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.ShowBelow;
                ribbon.mainMenu.IsOpen = false;
                ribbon.mainMenu.IsOpen = true;

                ribbon.HideSpecificDocumentPages();
            }
        }

        /// <summary>
        /// Setting read-only on the tab also passes the value to the document view.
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
                vSpecDoc.IsReadOnly = value;
            }
        }

        /// <summary>
        /// On any tab switch, the newly selected specification tab takes over the title, buttons,
        /// pages and status bar; the other tabs return early inside each Refresh method.
        /// </summary>
        private void tabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            RefreshWindowHeader();
            RefreshRibbonStateButtons();
            RefreshRibbonPages();
            RefreshStatusBar();
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RefreshStatusBar();
            RefreshRibbonStateButtons();
        }

        /// <summary>
        /// Without the GTD edit license, header changes do not refresh anything.
        /// </summary>
        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Context.AllowLic(LicItem.GTD, LicOper.Edit))
            {
                return;
            }

            // Number and date appear in both headers; a change of ID only affects whether the
            // document can be deleted.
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


        /// <summary>
        /// Builds the tab label. Example: Number 0, modified, comment Box gives the new-document
        /// label, then *, then a space and Box. A saved document shows its NumberView in brackets
        /// instead. The tooltip repeats the text because the header width is fixed.
        /// </summary>
        private void RefreshHeader()
        {
            tbHeader.Text = specification.DocHeader.Number == 0 ? "Новая" : string.Format("[{0}]", specification.DocHeader.NumberView);
            if (this.specification.State != PersistentState.Unchanged)
            {
                tbHeader.Text += "*";
            }
            tbHeader.Text += " " + specification.DocHeader.Comment;
            tbHeader.ToolTip = tbHeader.Text;
        }

        /// <summary>
        /// Only the selected tab writes the main window title.
        /// </summary>
        private void RefreshWindowHeader()
        {
            if (this.tabs.SelectedItem != this)
            {
                return;
            }

            if (this.tabs.SelectedItem == this)
            {
                MainWindow mw = (MainWindow)WindowHelper.GetWindow(ribbon);
                if (mw != null)
                {
                    string typeLocked = "Документ заблокирован";
                    string nameUserLocked;
                    // The out parameters overwrite the initial value of typeLocked, so the text in
                    // parentheses is whatever the lock check returns.
                    bool flag = Context.CheckIsLockingDocumet(specification.DocHeader, out typeLocked, out nameUserLocked);
                    LockUser = nameUserLocked;
                    if (!flag)
                    {
                        // A missing license also adds the parenthesised suffix, just as a lock
                        // does.
                        flag = !Context.AllowLic(LicItem.Invoice, LicOper.Edit);
                    }

                    // The dd.MM.yyyy pattern gives a two-digit day and month and a four-digit
                    // year, with literal dots.
                    mw.Title = string.Format("[Базовая спецификация]-{0} от {1} {2}", specification.DocHeader.Number == 0 ? "Новая" : specification.DocHeader.NumberView, specification.DocHeader.EventDate.ToString("dd.MM.yyyy"), flag ? "(" + typeLocked + ")" : string.Empty);

                    if (specification.State != PersistentState.Unchanged)
                    {
                        mw.Title += "*";
                    }
                    // A comment that is null or only whitespace adds nothing to the title.
                    if (specification.DocHeader.Comment != null && specification.DocHeader.Comment.Trim().Length > 0)
                    {
                        mw.Title += " - " + specification.DocHeader.Comment;
                    }
                }
            }
        }

        /// <summary>
        /// The status bar belongs to the selected tab; both numbers shown are the item count.
        /// </summary>
        private void RefreshStatusBar()
        {
            if (this.tabs.SelectedItem == this)
            {
                ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}; (Кол-во записей: {1})", specification.Items.Count, specification.Items.Count);
            }
        }

        /// <summary>
        /// The document counts as read-only when it is locked or the Invoice edit license is
        /// missing; in that case every edit button below is off.
        /// </summary>
        private void RefreshRibbonStateButtons()
        {
            if (this.tabs.SelectedItem == this)
            {
                string typeLocked;
                string nameUserLocked;
                bool flag = Context.CheckIsLockingDocumet(specification.DocHeader, out typeLocked, out nameUserLocked);
                if (!flag)
                {
                    flag = !Context.AllowLic(LicItem.Invoice, LicOper.Edit);
                }

                ribbon.bCopyProducts.IsVisible = true;
                ribbon.bPasteProducts.IsVisible = true;
                ribbon.bCutProducts.IsVisible = true;
                ribbon.IsReadOnly = flag;

                // Deleting needs a non-empty ID, so a specification that has never been saved
                // cannot be deleted.
                ribbon.bDeleteSpecification.IsEnabled = !flag && this.specification.DocHeader.ID != Guid.Empty;
                ribbon.biDeleteSpec.IsEnabled = ribbon.bDeleteSpecification.IsEnabled;

                ribbon.bCopyProducts.IsVisible = true;
                ribbon.bCutProducts.IsVisible = true;
                ribbon.bPasteProducts.IsVisible = true;

                // Paste is offered only when the clipboard buffer holds products.
                ribbon.bPasteProducts.IsEnabled = !flag && Buffer.DataType == typeof(Product);
                // Copy, cut and product delete need at least one selected grid row.
                bool flag2 = this.VSpecificationDocument.VProductsEditor.grid.GetSelectedRows().Count > 0;
                ribbon.bCopyProducts.IsEnabled = !flag && flag2;
                ribbon.bCutProducts.IsEnabled = !flag && flag2;
                ribbon.bDeleteSpecificationProduct.IsEnabled = !flag && flag2;

                // Shown again here after DeleteTab hid it.
                ribbon.statusWarinings.IsVisible = true;

                RefreshWarnings();
            }
        }

        /// <summary>
        /// Hides the pages of every other document type, including the FS and CS pages that the
        /// constructor leaves alone, before showing the specification pages.
        /// </summary>
        private void RefreshRibbonPages()
        {
            if (this.tabs.SelectedItem == this)
            {
                ribbon.HideFormatDTPages();
                ribbon.HideGoodsTSPages();
                ribbon.HideNomenclaturePages();
                ribbon.HideExpressDTPages();
                ribbon.HidePurchaseInvoicePages();
                ribbon.HidePurchaseInvoicePTPages();
                ribbon.HideExpenseInvoicePages();
                ribbon.HideFSReceiptPages();
                ribbon.HideFSExpensePages();
                ribbon.HideCSReceiptPages();
                ribbon.HideVskladGTDPages();
                ribbon.ShowSpecificDocumentPages();
            }
        }

        #endregion Methods

        #region Events

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name when there is at least one subscriber.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged

        #endregion Events
    }
}
