/*
 * Hosts one receipt document as a tab with a close button, and keeps the shared ribbon, status bar
 * and window title matching that document while the tab is selected. The constructor builds the
 * editor, header and error navigator and shows the receipt ribbon pages. Setting FSReceipt binds a
 * document: it sets read-only mode, subscribes to document, header, item and tab events, and runs
 * every refresh. Each refresh method reads fsReceipt, so FSReceipt must be set before any event
 * can arrive. CloseTab may save the document, then unlocks it, and DeleteTab removes every
 * subscription made here before taking the tab off the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using DALRETRO.Info;
using DALRETRO.Helpers;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Registry;
using System.Collections.ObjectModel;
using DALRETRO.AppServices.ErrorsNavigator;
using System.Collections.Generic;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Enum;

namespace DALRETRO.Components.FreeStoreComponents {
    /// <summary>
    /// Owns the editor and error navigator for its document and drives the ribbon controls, which
    /// all open tabs share.
    /// </summary>
    public class VFSReceiptTabItem : VBaseTabItem {
        private readonly DXTabControl tabs;
        private readonly VRibbon ribbon;
        private readonly ErrorsNavigator errorsNavigator;
        private readonly VFSReceipt vFSReceipt;
        private readonly Grid gridHeader;
        private readonly TextBlock tbHeader;
        /// <summary>
        /// Filled by RefreshWindowHeader with the user name returned by the lock check, so it only
        /// changes while this tab is selected.
        /// </summary>
        public string LockUser;
        public ErrorsNavigator ErrorsNavigator {
            get { return errorsNavigator; }
        }
        public bool IsExpanded { get; set; }
        /// <summary>
        /// The tab control and ribbon are kept so later refreshes can tell whether this tab is
        /// selected and can update the shared buttons.
        /// </summary>
        public VFSReceiptTabItem( DXTabControl tabs, VRibbon ribbon ) {
            this.tabs = tabs;
            this.ribbon = ribbon;
            // The navigator is created before the editor because the editor takes it as an
            // argument, and its WarningsCount changes drive the ribbon warning counter.
            errorsNavigator = new ErrorsNavigator();
            errorsNavigator.AllowTnved = false;
            errorsNavigator.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler( errorsNavigator_PropertyChanged );
            vFSReceipt = new VFSReceipt( ribbon, errorsNavigator );
            this.Content = vFSReceipt;

            var src = new BitmapImage( new Uri( "/DALRETRO;component/Images/FSReceipt_16x16.png", UriKind.Relative ) );
            this.Icon = new Image() {
                Source = src
            };

            var src2 = new BitmapImage( new Uri( "/DALRETRO;component/Images/close_tab_18x18.png", UriKind.Relative ) );
            // The header has a 165-pixel grid: the first column (star width) holds the title text
            // and the fixed 22-pixel second column holds the 18x18 close image.
            gridHeader = new Grid() { Width = 165 };
            gridHeader.ColumnDefinitions.Add( new ColumnDefinition());
            gridHeader.ColumnDefinitions.Add( new ColumnDefinition() { Width = new GridLength( 22 ) } );
            tbHeader = new TextBlock();
            gridHeader.Children.Add( tbHeader );
            var imgCloseTab = new Image() {
                Source = src2,
                Width = 18,
                Height = 18
            };
            gridHeader.Children.Add( imgCloseTab );
            imgCloseTab.SetValue( Grid.ColumnProperty, 1 );
            // The shadow marks the close image as clickable while the pointer is over it, and
            // MouseLeave removes it.
            imgCloseTab.MouseEnter += ( s, a ) => { imgCloseTab.Effect = new DropShadowEffect() { BlurRadius = 12 }; };
            imgCloseTab.MouseLeave += ( s, a ) => { imgCloseTab.Effect = null; };
            imgCloseTab.MouseLeftButtonUp += imgCloseTab_MouseLeftButtonUp;
            this.Header = gridHeader;

            // Hides the pages of every other document kind and then shows the receipt pages, so a
            // new tab starts with only its own commands on the ribbon.
            ribbon.HideSpecificDocumentPages();
            ribbon.HideGoodsTSPages();
            ribbon.HideNomenclaturePages();
            ribbon.HideFormatDTPages();
            ribbon.HideExpressDTPages();
            ribbon.HideExpenseInvoicePages();
            ribbon.HidePurchaseInvoicePages();
            ribbon.HidePurchaseInvoicePTPages();
            ribbon.HideFSExpensePages();
            ribbon.HideCSReceiptPages();
            ribbon.HideVskladGTDPages();
            ribbon.ShowFSReceiptPages();
            // A static event, so DeleteTab must remove this handler or the closed tab would stay
            // reachable and keep reacting to clipboard changes.
            Buffer.BufferChanged += new EventHandler(Buffer_BufferChanged);

            // Selecting rows enables copy, cut and delete in RefreshRibbonStateButtons.
            vFSReceipt.vProductsEditor.SelectionChanged += vDTProductsEditor_SelectionChanged;
        }

        /// <summary>
        /// Both this handler and the buffer handler rebuild every button state, because the paste
        /// and row buttons depend on the buffer content and the grid selection.
        /// </summary>
        void vDTProductsEditor_SelectionChanged( object sender, EventArgs e ) {
            RefreshRibbonStateButtons();
        }
        void Buffer_BufferChanged( object sender, EventArgs e ) {
            RefreshRibbonStateButtons();
        }
        void imgCloseTab_MouseLeftButtonUp( object sender, MouseButtonEventArgs e ) {
            this.CloseTab();
        }
        /// <summary>
        /// Reacts only to WarningsCount, so other navigator property changes do not update the
        /// ribbon.
        /// </summary>
        private void errorsNavigator_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e ) {
            if( e.PropertyName == "WarningsCount" ) {
                RefreshWarnings();
            }
        }
        /// <summary>
        /// The null checks let the method run before the ribbon's counter text block exists.
        /// </summary>
        private void RefreshWarnings() {
            if( ribbon != null && ribbon.tbWarningsCount != null ) {
                ribbon.tbWarningsCount.Text = errorsNavigator.WarningsCount.ToString();
            }
        }
        DALRETRO.Domain.Models.Documents.FSReceipt fsReceipt;
        /// <summary>
        /// Binds the document and runs all the setup that depends on it; the refresh calls at the
        /// end assume fsReceipt is no longer null.
        /// </summary>
        public DALRETRO.Domain.Models.Documents.FSReceipt FSReceipt {
            get { return fsReceipt; }
            set {
                fsReceipt = value;
                vFSReceipt.Document = value;
                // The same user setting drives one of two navigator switches, picked by the
                // editor's IsReceipt77 flag, so only the check for the current receipt kind is
                // set.
                if( this.VFSReceipt.IsReceipt77 ) {
                    errorsNavigator.AllowFSIdentifierReceipt77 = Context.SessionManager.UserSettingsManager.SpecialProcedures.FSReceiptCheckIdentifierByEnsTruCatalog;
                } else {
                    errorsNavigator.AllowFSIdentifierReceipt = Context.SessionManager.UserSettingsManager.SpecialProcedures.FSReceiptCheckIdentifierByEnsTruCatalog;
                }
                // The as-cast gives null when Products is not an ObservableCollection, and the
                // navigator then receives null.
                errorsNavigator.SetProducts( fsReceipt.DocHeader.Products as ObservableCollection<DALRETRO.Domain.Models.Documents.Product> );

                SetEnabledButtons( true );
                // Without the modify license the editor is read-only; otherwise a held document
                // (IsHeld true) is read-only, and a null IsHeld counts as not held.
                if( !Context.AllowLic( LicItem.Registry, LicOper.modify ) )
                    vFSReceipt.IsReadOnly = true;

                if( !vFSReceipt.IsReadOnly )
                    vFSReceipt.IsReadOnly = fsReceipt.IsHeld == true;

                // DeleteTab removes each handler added here, and it can do so with new delegate
                // instances because delegates with the same target and method compare equal.
                fsReceipt.StateChanged += new System.ComponentModel.PropertyChangedEventHandler( purchaseInvoice_StateChanged );
                fsReceipt.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler( PurchaseInvoice_PropertyChanged );
                fsReceipt.DocHeader.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler( Header_PropertyChanged );
                fsReceipt.Items.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler( Items_CollectionChanged );
                tabs.SelectionChanged += new TabControlSelectionChangedEventHandler( tabs_SelectionChanged );

                RefreshWarnings();
                RefreshHeader();
                RefreshWindowHeader();
                RefreshRibbonStateButtons();
                RefreshStatusBar();
                RefreshRibbonPages();

                // Runs at ApplicationIdle priority, after the pending layout and rendering, so the
                // splash screen closes only once the loaded document is drawn.
                Application.Current.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action( () => {
                    if( DXSplashScreen.IsActive )
                        DXSplashScreen.Close();
                } ) );
            }
        }

        /// <summary>
        /// Held state changes which pool and unpool buttons are visible and whether the ribbon is
        /// locked.
        /// </summary>
        void PurchaseInvoice_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e ) {
            if( e.PropertyName == "IsHeld" ) {
                RefreshRibbonStateButtons();
            }
        }

        /// <summary>
        /// Adding or removing items changes both the product count and the row-dependent buttons.
        /// </summary>
        void Items_CollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e ) {
            RefreshStatusBar();
            RefreshRibbonStateButtons();
        }

        /// <summary>
        /// Only the selected tab writes to the shared status bar; tabs_SelectionChanged calls this
        /// again when the tab becomes selected.
        /// </summary>
        public void RefreshStatusBar() {
            if( object.Equals( tabs.SelectedItem, this ) ) {
                ribbon.statusCountProducts.Content = string.Format( "Кол-во товаров: {0}", fsReceipt.Items.Count );
            }
        }

        /// <summary>
        /// Users without the modify license get no header refresh on field changes.
        /// </summary>
        void Header_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e ) {
            if( !Context.AllowLic( DALRETRO.Domain.Enum.LicItem.Registry, DALRETRO.Domain.Enum.LicOper.modify ) )
                return;

            // Number, date and comment appear in the tab and window titles; an ID change only
            // matters for the delete buttons, which need a non-empty ID.
            if( e.PropertyName == "Number" || e.PropertyName == "EventDate" || e.PropertyName == "Comment" ) {
                RefreshHeader();
                RefreshWindowHeader();
                RefreshRibbonStateButtons();
            } else if( e.PropertyName == "ID" ) {
                RefreshRibbonStateButtons();
            }
        }
        private void purchaseInvoice_StateChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e ) {
            RefreshHeader();
            RefreshWindowHeader();
        }
        private void RefreshHeader() {
            // For example, number 0 with a changed state and comment "x" gives "Новый* x", and a
            // held, unchanged document shows "[NumberView] проведен" followed by a space and the
            // comment.
            tbHeader.Text = fsReceipt.DocHeader.Number == 0 ? "Новый" : string.Format( "[{0}]", fsReceipt.DocHeader.NumberView );
            if( fsReceipt.IsHeld == true )
                tbHeader.Text += " проведен";
            if( fsReceipt.State != PersistentState.Unchanged )
                tbHeader.Text += "*";
            tbHeader.Text += " " + fsReceipt.DocHeader.Comment;
            // The tooltip repeats the full text because the 165-pixel header can cut long
            // comments.
            tbHeader.ToolTip = tbHeader.Text;
        }

        /// <summary>
        /// Only the selected tab may rewrite the main window title.
        /// </summary>
        private void RefreshWindowHeader() {
            if( !object.Equals( tabs.SelectedItem, this ) )
                return;

            MainWindow window = (MainWindow)DALRETRO.Helpers.WindowHelper.GetWindow( ribbon );
            if( window != null ) {

                string lockUser;
                string userId;
                // The document counts as locked when the lock check says so, or when the user
                // lacks the modify license; a locked title ends with the user id in parentheses.
                bool isLock = Context.CheckIsLockingDocumet( fsReceipt.DocHeader, out userId, out lockUser );
                this.LockUser = lockUser;
                if( !isLock )
                    isLock = !Context.AllowLic( DALRETRO.Domain.Enum.LicItem.Registry, DALRETRO.Domain.Enum.LicOper.modify );
                // ReceiptType is compared as a nullable value, so a null type uses the second
                // title format.
                if (fsReceipt.ReceiptType == 1)
                { 
                    window.Title = string.Format("[Приход в СС (ИМ-7X, ЭК-7X)]-{0} от {1} {2}",
                        fsReceipt.DocHeader.Number == 0 ? "Новый" : fsReceipt.DocHeader.NumberView,
                        fsReceipt.DocHeader.EventDate.ToString("dd.MM.yyyy"),
                        isLock ? "(" + userId + ")" : string.Empty);
                }
                else
                {
                    // For example, a new PT-based document dated 05.03.2021 with no lock gives
                    // "[Приход/Расход остатков в СС/СТЗ (на основе ПТ)]-Новый от 05.03.2021 " plus
                    // any held, changed and comment suffixes.
                    window.Title = string.Format("[Приход/Расход остатков в СС/СТЗ{0}]-{1} от {2} {3}",
                        fsReceipt.IsPT == true ? " (на основе ПТ)" : "",
                        fsReceipt.DocHeader.Number == 0 ? "Новый" : fsReceipt.DocHeader.NumberView,
                        fsReceipt.DocHeader.EventDate.ToString("dd.MM.yyyy"),
                        isLock ? "(" + userId + ")" : string.Empty);
                }

                if( fsReceipt.IsHeld == true )
                    window.Title += " проведен";
                if( fsReceipt.State != PersistentState.Unchanged )
                    window.Title += "*";
                // A comment made only of spaces adds nothing to the title.
                if( fsReceipt.DocHeader.Comment != null && fsReceipt.DocHeader.Comment.Trim().Length > 0 )
                    window.Title = window.Title + " - " + fsReceipt.DocHeader.Comment;
            }
        }

        public VFSReceipt VFSReceipt {
            get {
                return vFSReceipt;
            }
        }

        /// <summary>
        /// Returns false only when the user cancels the save prompt; the tab then stays open and
        /// the document stays locked.
        /// </summary>
        public override bool CloseTab() {
            bool save = fsReceipt.State != PersistentState.Unchanged;
            // A read-only ribbon means the document cannot be edited, so there is no prompt even
            // if the state is changed.
            if( save && ribbon.IsReadOnly )
                save = false;

            if( save ) {
                switch( DXMessageBox.Show( this, "Сохранить изменения?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question ) ) {
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Yes:
                        ribbon.BeginWaitCursor();

                        // Editors are disabled during the save and turned back on in finally; if
                        // SaveFSReceipt throws, the exception skips the unlock and the tab is not
                        // removed.
                        vFSReceipt.DisableEditors();
                        try {

                            Context.SaveFSReceipt( fsReceipt, false );
                        } finally {
                            vFSReceipt.EnableEditors();
                            ribbon.EndWaitCursor();
                        }

                        break;
                    case MessageBoxResult.Cancel:
                        return false;
                }
            }

            // The document is unlocked whether the user saved or chose No.
            Context.UnlockDocument( fsReceipt.DocHeader );

            DeleteTab();
            // When this was the last tab, the window title goes back to its default.
            if( tabs.Items.Count == 0 ) {
                MainWindow window = (MainWindow)DALRETRO.Helpers.WindowHelper.GetWindow( ribbon );
                if( window != null ) {
                    window.SetDefaultTitle();
                }
            }

            return true;
        }

        /// <summary>
        /// Undoes every subscription made in the constructor and the FSReceipt setter, so the
        /// shared ribbon, buffer and tab control no longer call into this tab.
        /// </summary>
        private void DeleteTab() {
            ribbon.SaveFocusedElement();
            ribbon.statusWarinings.IsVisible = false;
            fsReceipt.StateChanged -= new System.ComponentModel.PropertyChangedEventHandler( purchaseInvoice_StateChanged );
            fsReceipt.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler( PurchaseInvoice_PropertyChanged );
            fsReceipt.DocHeader.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler( Header_PropertyChanged );
            fsReceipt.Items.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler( Items_CollectionChanged );
            tabs.SelectionChanged -= new TabControlSelectionChangedEventHandler( tabs_SelectionChanged );
            Buffer.BufferChanged -= new EventHandler(Buffer_BufferChanged);

            vFSReceipt.vProductsEditor.SelectionChanged -= vDTProductsEditor_SelectionChanged;
            vFSReceipt.formatDTCatalogsManager.UnBindingDocument( fsReceipt );
            vFSReceipt.Unsubscribe();

            tabs.Items.Remove( this );
            // Selecting the first remaining tab raises SelectionChanged, and that tab then
            // refreshes the ribbon for its own document.
            if( tabs.Items.Count > 0 ) {
                tabs.SelectedIndex = 0;
            } else {
                ribbon.ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Hide;
                // With no tabs left, the main menu is closed and reopened, and the receipt pages
                // are hidden.
                ribbon.mainMenu.IsOpen = false;
                ribbon.mainMenu.IsOpen = true;
                ribbon.HideFSReceiptPages();
            }
        }

        /// <summary>
        /// Passes read-only mode on to the editor, so setting it from RefreshRibbonStateButtons
        /// also locks editing.
        /// </summary>
        public override bool IsReadOnly {
            get { return base.IsReadOnly; }
            set { base.IsReadOnly = value; vFSReceipt.IsReadOnly = value; }
        }
        /// <summary>
        /// Every tab subscribes to this event, so each one runs these refreshes, but the refresh
        /// methods check the selection and only the selected tab changes anything.
        /// </summary>
        private void tabs_SelectionChanged( object sender, TabControlSelectionChangedEventArgs e ) {
            RefreshWindowHeader();
            RefreshRibbonStateButtons();
            RefreshRibbonPages();
            RefreshStatusBar();
        }
        /// <summary>
        /// Import needs both the value passed in and the addDocDataBase license, while the add and
        /// delete product buttons need only the value.
        /// </summary>
        private void SetEnabledButtons( bool value ) {
            ribbon.bAddFSReceiptProduct.IsEnabled = value;
            ribbon.bDeleteFSReceiptProduct.IsEnabled = value;

            ribbon.bImport.IsEnabled = value;
            if( ribbon.bImport.IsEnabled )
                ribbon.bImport.IsEnabled = Context.AllowLic( DALRETRO.Domain.Enum.LicItem.Registry, Domain.Enum.LicOper.addDocDataBase );
        }
        /// <summary>
        /// Passes false before a document is bound, which disables the product and import buttons.
        /// </summary>
        public void RefreshLicButtons() {
            SetEnabledButtons( fsReceipt != null );
        }
        /// <summary>
        /// A receipt is the 77 kind only when ReceiptType is 1; a null type gives false.
        /// </summary>
        public bool IsReceipt77
        {
            get
            {
                if(fsReceipt.ReceiptType != null)
                {
                    return fsReceipt.ReceiptType.Value == 1;
                }
                else
                {
                    return false;
                }
            }
        }
        public void RefreshIsPTState() {
            RefreshRibbonStateButtons();
            RefreshWindowHeader();
        }
        /// <summary>
        /// The lock is worked out in order: another user's lock, then the held state, then a
        /// missing SS license. For example, an unlocked, unheld document without the SS license
        /// ends locked, with reports and FLK disabled.
        /// </summary>
        private void RefreshRibbonStateButtons() {
            if( object.Equals( tabs.SelectedItem, this ) ) {
                string userId;
                string userName;
                bool isLock = Context.CheckIsLockingDocumet( fsReceipt.DocHeader, out userId, out userName );
                if( !isLock ) {
                    isLock = fsReceipt.IsHeld == true;

                    ribbon.bReports.IsEnabled = LicContext.LicenseData.IsAllowSS;
                    ribbon.bFLK.IsEnabled = !isLock;
                }
                if( !isLock ) {
                    isLock = !LicContext.LicenseData.IsAllowSS;

                    if( ribbon.bReports.IsEnabled != !isLock ) {
                        ribbon.bReports.IsEnabled = !isLock;
                    }
                    if( !(ribbon.bFLK.IsEnabled == !isLock) ) {
                        ribbon.bFLK.IsEnabled = !isLock;
                    }
                }

                if( IsReceipt77 ) {
                    ribbon.bCopyProducts.IsVisible = false;
                    ribbon.bPasteProducts.IsVisible = false;
                    ribbon.bCutProducts.IsVisible = false;
                } else {
                    ribbon.bCopyProducts.IsVisible = true;
                    ribbon.bPasteProducts.IsVisible = true;
                    ribbon.bCutProducts.IsVisible = true;
                }

                // The ribbon's read-only flag also stops the save prompt in CloseTab.
                ribbon.IsReadOnly = isLock;

                // Deleting is allowed only for a saved document, meaning an ID that is not
                // Guid.Empty.
                ribbon.bDeleteFSReceipt.IsEnabled = !isLock && fsReceipt.DocHeader.ID != Guid.Empty;
                ribbon.biDeleteFSReceipt.IsEnabled = ribbon.bDeleteFSReceipt.IsEnabled;
                ribbon.bAddFSReceiptProduct.IsEnabled = !isLock;
                ribbon.bAddFSReceiptProduct.IsVisible = !IsReceipt77;
                ribbon.bFillIdentifiersFSReceipt.IsEnabled = !isLock;
                ribbon.bFillIdentifiersFSReceipt.IsVisible = !IsReceipt77;
                ribbon.bFillIdentifiers.IsEnabled = !isLock;
                ribbon.bFillIdentifiers.IsVisible = Context.SessionManager.UserSettingsManager.SpecialProcedures.FSReceiptEnableFillIdentificatorsSTZ;
                ribbon.bFSExpand.IsEnabled = true;
                // The expand button is enabled before the ribbon refresh receives this tab, and
                // the refresh uses the tab's state.
                ribbon.RefreshButtonExpandFSReceipt( this );
                ribbon.bFSExpand.IsVisible = IsReceipt77;
                ribbon.bFSAllocate.IsEnabled = !isLock;
                ribbon.bFSAllocate.IsVisible = IsReceipt77;
                ribbon.statusWarinings.IsVisible = true;
                RefreshWarnings();

                // These visibility assignments come after the ones above, so the clipboard buttons
                // are hidden for a 77 receipt.
                ribbon.bCopyProducts.IsVisible = !IsReceipt77;
                ribbon.bCutProducts.IsVisible = !IsReceipt77;
                ribbon.bPasteProducts.IsVisible = !IsReceipt77;
                // Paste needs an unlocked document and product data in the buffer.
                ribbon.bPasteProducts.IsEnabled = !isLock && Buffer.DataType == typeof( DALRETRO.Domain.Models.Documents.Product );
                
                ribbon.bFSReceiptRecalc.IsVisible = !IsReceipt77;
                ribbon.bFSReceiptRecalc.IsEnabled = !isLock;

                // Copy needs only a selected row, so it works even on a locked document; cut and
                // delete also need the document to be unlocked.
                bool enableTableButtons = GridHelper.GetSelectedRows( vFSReceipt.vProductsEditor.grid ).Count > 0;
                ribbon.bCopyProducts.IsEnabled = enableTableButtons;
                ribbon.bCutProducts.IsEnabled = !isLock & enableTableButtons;
                ribbon.bDeleteFSReceiptProduct.IsEnabled = !isLock & enableTableButtons;

                // Exactly one of pool and unpool is shown, chosen by the held state; each is
                // written only when its visibility differs.
                if( fsReceipt.IsHeld == true ) {
                    if( ribbon.bPoolStackFSReceipt.IsVisible ) {
                        ribbon.bPoolStackFSReceipt.IsVisible = false;
                    }
                    if( !ribbon.bUnPoolStackFSReceipt.IsVisible ) {
                        ribbon.bUnPoolStackFSReceipt.IsVisible = true;
                    }
                } else {
                    if( !ribbon.bPoolStackFSReceipt.IsVisible ) {
                        ribbon.bPoolStackFSReceipt.IsVisible = true;
                    }

                    if( ribbon.bUnPoolStackFSReceipt.IsVisible ) {
                        ribbon.bUnPoolStackFSReceipt.IsVisible = false;
                    }
                }

                // Exactly one of the two PT buttons is shown, chosen by IsPT, and a 77 receipt
                // then hides the visible one.
                if( fsReceipt.IsPT == true ) {
                    if( ribbon.bFromPtEnableFSReceipt.IsVisible ) {
                        ribbon.bFromPtEnableFSReceipt.IsVisible = false;
                    }
                    if( !ribbon.bFromPtDisableFSReceipt.IsVisible ) {
                        ribbon.bFromPtDisableFSReceipt.IsVisible = true;
                    }

                } else {
                    if( !ribbon.bFromPtEnableFSReceipt.IsVisible ) {
                        ribbon.bFromPtEnableFSReceipt.IsVisible = true;
                    }
                    if( ribbon.bFromPtDisableFSReceipt.IsVisible ) {
                        ribbon.bFromPtDisableFSReceipt.IsVisible = false;
                    }

                }

                ribbon.bFromPtEnableFSReceipt.IsEnabled = !isLock;
                ribbon.bFromPtDisableFSReceipt.IsEnabled = !isLock;

                if( ribbon.bFromPtEnableFSReceipt.IsVisible ) {
                    ribbon.bFromPtEnableFSReceipt.IsVisible = !IsReceipt77;
                }
                if( ribbon.bFromPtDisableFSReceipt.IsVisible ) {
                    ribbon.bFromPtDisableFSReceipt.IsVisible = !IsReceipt77;
                }
                // Written only when it differs, because the setter also pushes the value to the
                // editor.
                if( this.IsReadOnly != isLock ) {
                    this.IsReadOnly = isLock; //для документа 
                }

                ribbon.bPoolStackFSReceipt.IsEnabled = LicContext.LicenseData.IsAllowSS;
                ribbon.bUnPoolStackFSReceipt.IsEnabled = LicContext.LicenseData.IsAllowSS;

                ribbon.pageGroupProductsFSReceipt.IsVisible = !IsReceipt77;
                // Applying quantity in kilograms is offered only for 77 receipts, which also hide
                // the products page group.
                if(IsReceipt77)
                {
                    ribbon.bApplyQuantityKG.IsVisible = true;
                    ribbon.bApplyQuantityKG.IsEnabled = !isLock;
                }
                else
                {
                    ribbon.bApplyQuantityKG.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Shows the same pages as the constructor so a reselected tab gets its receipt pages back
        /// after another document kind was shown.
        /// </summary>
        private void RefreshRibbonPages() {
            if( object.Equals( tabs.SelectedItem, this ) ) {
                ribbon.HideSpecificDocumentPages();
                ribbon.HideFormatDTPages();
                ribbon.HideNomenclaturePages();
                ribbon.HideGoodsTSPages();
                ribbon.HideExpressDTPages();
                ribbon.HideExpenseInvoicePages();
                ribbon.HidePurchaseInvoicePages();
                ribbon.HidePurchaseInvoicePTPages();
                ribbon.HideFSExpensePages();
                ribbon.HideCSReceiptPages();
                ribbon.HideVskladGTDPages();
                ribbon.ShowFSReceiptPages();
            }
        }
    }
}
