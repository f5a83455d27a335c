/*
 * Presents one Vsklad GTD document as a tab and keeps the shared ribbon, the tab header and the
 * main window title in step with it. The constructor builds the content and a header with a close
 * image, hides every other document kind's ribbon pages, and subscribes to the buffer and the
 * product tree selection. Setting VskladGTD opens the document, applies the edit-license rule,
 * subscribes to document property changes and tab selection, and refreshes everything. The refresh
 * methods touch the ribbon and window only while this tab is selected. CloseTab may prompt to
 * save, then DeleteTab removes the four handlers subscribed by the constructor and setter and
 * takes the tab out of the control. VskladGTD must be set before closing, since both methods
 * dereference the document.
 */
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DALRETRO
{
    public class VskladGTDTabItem : VBaseTabItem
    {
        /// <summary>
        /// Null until the VskladGTD setter runs.
        /// </summary>
        private Document vskladGTD;

        /// <summary>
        /// The tab control that owns this item, used for selection checks and for removal on close.
        /// </summary>
        private readonly DevExpress.Xpf.Core.DXTabControl tabs;
        private readonly VRibbon ribbon;

        private readonly VskladGTDDocument vskladGTDDocument;

        /// <summary>
        /// Column 0 holds the title text and column 1 holds the close image.
        /// </summary>
        private readonly Grid gridHeader;
        private readonly TextBlock tbHeader;

        public VskladGTDTabItem(DevExpress.Xpf.Core.DXTabControl tabs, VRibbon ribbon)
        {
            // Both arguments are used immediately in the constructor and later by every refresh
            // method.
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

            vskladGTDDocument = new VskladGTDDocument(ribbon);
            this.Content = vskladGTDDocument;

            BitmapImage bmpIcon = new BitmapImage(new Uri("/DALRETRO;component/Images/vsklad_gtd_16x16.png", UriKind.Relative));
            this.Icon = new Image() { Source = bmpIcon };

            BitmapImage bmpCloseTab = new BitmapImage(new Uri("/DALRETRO;component/Images/close_tab_18x18.png", UriKind.Relative));
            // At a fixed 165 width, the 22-pixel second column fits the 18-pixel close image and
            // the text column takes the rest.
            gridHeader = new Grid() { Width = 165 };
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition());
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition() { Width = new System.Windows.GridLength(22) });

            tbHeader = new TextBlock();
            gridHeader.Children.Add(tbHeader);

            Image imgCloseTab = new Image() { Source = bmpCloseTab, Width = 18, Height = 18 };
            gridHeader.Children.Add(imgCloseTab);
            // Moves the image to column 1, while the text block stays in the default column 0.
            imgCloseTab.SetValue(Grid.ColumnProperty, 1);
            // Adds a shadow while the pointer is over the close image and removes it on leave, as
            // hover feedback.
            imgCloseTab.MouseEnter += delegate(object s, MouseEventArgs a)
            {
                imgCloseTab.Effect = new System.Windows.Media.Effects.DropShadowEffect { BlurRadius = 12 };
            };
            imgCloseTab.MouseLeave += delegate(object s, MouseEventArgs a)
            {
                imgCloseTab.Effect = null;
            };
            imgCloseTab.MouseLeftButtonUp += imgCloseTab_MouseLeftButtonUp;
            this.Header = gridHeader;

            // Every other document kind's pages are hidden before this tab's pages are shown.
            // RefreshRibbonPages repeats the same sequence when the tab is selected again.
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
            ribbon.HideGoodsTSPages();
            ribbon.ShowVskladGTDPages();

            SetEnabledButtons(false);

            // Both subscriptions are removed again in DeleteTab.
            Buffer.BufferChanged += Buffer_BufferChanged;
            vskladGTDDocument.vProductsTree.view.SelectionChanged += vDTProductsEditor_SelectionChanged;
        }

        private void tabControl_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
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

        private void SetEnabledButtons(bool value)
        {
        }

        public void RefreshLicButtons()
        {
            SetEnabledButtons(this.vskladGTD != null);
        }

        public Document VskladGTD
        {
            get
            {
                return vskladGTD;
            }
            set
            {
                // The document is opened in the view before any license check or refresh reads it.
                vskladGTD = value;
                vskladGTDDocument.OpenDocument(vskladGTD);
                SetEnabledButtons(true);

                // Without the Vsklad edit right the view is forced read-only. With the right, its
                // current read-only state is left unchanged.
                if (!Context.AllowLic(LicItem.Vsklad, LicOper.Redact))
                {
                    vskladGTDDocument.IsReadOnly = true;
                }

                // Both subscriptions are undone in DeleteTab.
                this.vskladGTD.PropertyChanged += Header_PropertyChanged;
                this.tabs.SelectionChanged += tabs_SelectionChanged;

                // The header always updates. Window title, ribbon buttons and ribbon pages change
                // only if this tab is the selected one.
                RefreshHeader(); 
                RefreshWindowHeader();
                RefreshRibbonStateButtons();
                RefreshStatusBar();
                RefreshRibbonPages();

                // ApplicationIdle priority defers closing the splash screen until the dispatcher
                // has finished higher-priority work such as layout and rendering of the opened
                // document.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(()=>
                {
                    if (DXSplashScreen.IsActive)
                    {
                        DXSplashScreen.Close();
                    }
                }));
            }
        }

        public VskladGTDDocument VskladGTDDocument
        {
            get
            {
                return vskladGTDDocument;
            }
        }

        private void imgCloseTab_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CloseTab();
        }

        public override bool CloseTab()
        {
            vskladGTDDocument.vProductsTree.ClearAutoFilterRow();

            // Without the edit right no save is ever offered, and the tab closes at once.
            if (Context.AllowLic(LicItem.Vsklad, LicOper.Redact))
            {
                bool haveChanges = vskladGTD.IsChanged;
                // A read-only ribbon also suppresses the prompt. If IsChanged is true but
                // ribbon.IsReadOnly is true, haveChanges becomes false and the tab closes without
                // asking.
                if (haveChanges && ribbon.IsReadOnly)
                {
                    haveChanges = false;
                }

                if (haveChanges)
                {
                    System.Windows.MessageBoxResult result = DXMessageBox.Show(this, "Сохранить изменения?", "Внимание!", System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Question);

                    // No closes without saving, and Yes saves through the ribbon and then closes.
                    // Cancel returns false, so the tab and all its subscriptions stay in place.
                    switch (result)
                    {
                        case System.Windows.MessageBoxResult.No:
                            {
                            } break;
                        case System.Windows.MessageBoxResult.Yes:
                            {
                                ribbon.SaveVskladGTD();
                            } break;
                        case System.Windows.MessageBoxResult.Cancel:
                            {
                                return false;
                            }
                    }
                }
            }

            DeleteTab();

            // Once the last tab is gone, the main window title goes back to its default.
            if (tabs.Items.Count == 0)
            {
                MainWindow mainWindow = (MainWindow)Helpers.WindowHelper.GetWindow(ribbon);
                if (mainWindow != null)
                {
                    mainWindow.SetDefaultTitle();
                }
            }

            return true;
        }

        private void DeleteTab()
        {
            // Handlers are detached before the tab is removed, so selection changes caused by the
            // removal and by selecting index 0 do not reach this tab.
            ribbon.SaveFocusedElement();
            ribbon.statusWarinings.IsVisible = false;

            this.vskladGTD.PropertyChanged -= Header_PropertyChanged;

            this.tabs.SelectionChanged -= tabs_SelectionChanged;

            Buffer.BufferChanged -= Buffer_BufferChanged;
            vskladGTDDocument.vProductsTree.view.SelectionChanged -= vDTProductsEditor_SelectionChanged;

            tabs.Items.Remove(this);

            // If other tabs remain, the first one is selected. If none remain, the quick access
            // toolbar is hidden, the main menu is closed and reopened, and the GTD pages are
            // hidden.
            if (tabs.Items.Count > 0)
            {
                tabs.SelectedIndex = 0;
            }
            else
            {
                ribbon.ribbon.ToolbarShowMode = DevExpress.Xpf.Ribbon.RibbonQuickAccessToolbarShowMode.Hide;
                ribbon.mainMenu.IsOpen = false;
                ribbon.mainMenu.IsOpen = true;
                ribbon.HideVskladGTDPages();
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return base.IsReadOnly;
            }
            set
            {
                // Keeps the base flag and the document view in step.
                base.IsReadOnly = value;
                vskladGTDDocument.IsReadOnly = value;
            }
        }

        private void tabs_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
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

        private void Header_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Without the edit right, property changes are ignored, so the "*" unsaved marker
            // never appears.
            if (!Context.AllowLic(LicItem.Vsklad, LicOper.Redact))
            {
                return;
            }

            // An IsChanged change updates the header, the title marker and the buttons. An ID
            // change only affects ribbon buttons.
            if (e.PropertyName == "IsChanged")
            {
                RefreshHeader();
                RefreshWindowHeader();
                RefreshRibbonStateButtons();
            }
            else if (e.PropertyName == "ID")
            {
                RefreshRibbonStateButtons();
            }
        }

        private void RefreshHeader()
        {
            // The tab shows the registry number, with "*" appended while unsaved: "123" becomes
            // "123*". The tooltip repeats the text because the fixed-width header can clip it.
            tbHeader.Text = vskladGTD.GtdRegistryNumberStringValue;

            if (vskladGTD.IsChanged)
            {
                tbHeader.Text += "*";
            }

            tbHeader.ToolTip = tbHeader.Text;
        }

        private void RefreshWindowHeader()
        {
            // Only the selected tab writes the window title, so background tabs do not overwrite
            // it.
            if (tabs.SelectedItem != this)
            {
                return;
            }

            MainWindow mainWindow = (MainWindow)Helpers.WindowHelper.GetWindow(ribbon);
            if (mainWindow != null)
            {
                // The title is a fixed prefix plus the registry number, with "*" added while there
                // are unsaved changes.
                mainWindow.Title = "Поступление по импорту (ДТ/ГТД) - " + vskladGTD.GtdRegistryNumberStringValue;
                if (vskladGTD.IsChanged)
                {
                    mainWindow.Title += "*";
                }
            }
        }

        public void RefreshStatusBar()
        {
        }

        private void RefreshRibbonStateButtons()
        {
            // Only the selected tab drives the shared ribbon.
            if (true == Equals(tabs.SelectedItem, this))
            {
                // Read-only here comes from the license flag alone and not from the document. The
                // value written to ribbon.IsReadOnly is what CloseTab later reads to skip the save
                // prompt.
                bool isReadOnly = Info.LicContext.LicenseData.IsAllowCC == false;

                ribbon.IsReadOnly = isReadOnly;

                ribbon.bVskladInvoiceCostDT.IsEnabled = !isReadOnly;
                ribbon.bVskladInvoiceCostSpec.IsEnabled = !isReadOnly;
                ribbon.bVskladCalc.IsEnabled = !isReadOnly;
                ribbon.bVskladStatusDocument.IsEnabled = !isReadOnly;
                ribbon.bVersions.IsEnabled = !isReadOnly;
                ribbon.bVskladFind.IsEnabled = !isReadOnly;
                ribbon.bVskladReplace.IsEnabled = !isReadOnly;
                ribbon.bVskladReplaceLat.IsEnabled = !isReadOnly;
                ribbon.bVskladMerge.IsEnabled = !isReadOnly;
                ribbon.bVskladFilter.IsEnabled = !isReadOnly;
                ribbon.bApplyQuantityKG.IsEnabled = !isReadOnly;
                ribbon.bVskladUnitDT.IsEnabled = !isReadOnly;
                ribbon.bVskladAddAdditionalExpenses.IsEnabled = !isReadOnly;
                ribbon.bVskladKDT.IsEnabled = !isReadOnly;
                ribbon.bVskladMergeInvoice.IsEnabled = !isReadOnly;
                ribbon.bVskladReport.IsEnabled = !isReadOnly;
                ribbon.bCalcInvoiceCostFromCustomsCost.IsEnabled = !isReadOnly;

                // The expand button and the invoice cost check refresh in every case. The
                // add-expenses button refreshes only when editing is allowed.
                this.vskladGTDDocument.RefreshExpandButton();
                this.vskladGTDDocument.CheckInvoiceCostError();

                if (!isReadOnly)
                {
                    this.vskladGTDDocument.RefreshAddExpensesButton();
                }
            }
        }

        private void RefreshRibbonPages()
        {
            if (this == tabs.SelectedItem)
            {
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
                ribbon.HideGoodsTSPages();

                ribbon.ShowVskladGTDPages();
            }
        }
    }
}
