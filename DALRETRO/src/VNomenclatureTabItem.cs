/*
 * Wraps a VNomenclatureDocument in a closable tab and keeps the shared ribbon, window title and
 * status bar in step with it. The constructor builds a header with a text and a close image,
 * switches the ribbon to the nomenclature pages and disables document buttons. Assigning
 * Nomenclature hands the document to the view and the errors navigator, applies licence limits,
 * and subscribes to document, header, item and tab-selection changes. These subscriptions drive
 * the Refresh methods. Most of those methods act only while this tab is the selected one, so
 * several tabs can share one ribbon. CloseTab offers to save, unlocks the document and calls
 * DeleteTab, which detaches every handler before removing the tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Grouping;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using System.ComponentModel;
using DALRETRO.Helpers;
using DALRETRO.Domain;
using DALRETRO.Domain.Models;
using System.Collections.ObjectModel;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;
using DALRETRO.Info;
using System.Xml.Linq;

namespace DALRETRO
{
    /// <summary>
    /// Вкладка с открытым документом номенклатуры.
    /// </summary>
    public class VNomenclatureTabItem : VBaseTabItem
    {
        /// <summary>
        /// Null until the Nomenclature setter runs; RefreshLicButtons uses that to keep all
        /// document buttons off.
        /// </summary>
        private Nomenclature nomenclature;

        private readonly DXTabControl tabs;
        private readonly VRibbon ribbon;
        private readonly VNomenclatureDocument vNomenclatureDocument;
        private readonly ErrorsNavigator errorsNavigator;
        private readonly Grid gridHeader;
        private readonly TextBlock tbHeader;
        /// <summary>
        /// Filled by RefreshWindowHeader from the lock check, and only while this tab is selected
        /// and the main window is found.
        /// </summary>
        public string LockUser;
        /// <summary>
        /// Both arguments are required. One ErrorsNavigator is created here and passed to the
        /// document view, so the products editor and this tab share it. Its WarningsCount changes
        /// drive the ribbon counter.
        /// </summary>
        public VNomenclatureTabItem(DXTabControl tabs, VRibbon ribbon)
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
            this.errorsNavigator = new ErrorsNavigator();
            this.errorsNavigator.PropertyChanged += errorsNavigator_PropertyChanged;
            this.vNomenclatureDocument = new VNomenclatureDocument(ribbon, this.errorsNavigator);
            this.Content = this.vNomenclatureDocument;
            var imgSource = new BitmapImage(new Uri("/DALRETRO;component/Images/nomenclature_16x16.png", UriKind.Relative));
            this.Icon = new System.Windows.Controls.Image
            {
                Source = imgSource
            };
            var imgCloseTaxSource = new BitmapImage(new Uri("/DALRETRO;component/Images/close_tab_18x18.png", UriKind.Relative));
            // Fixed width of 165. The text takes the stretching first column and the 18x18 close
            // image sits in the 22-pixel second column.
            gridHeader = new Grid 
            { 
                Width = 165
            };
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition());
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22) });
            tbHeader = new TextBlock();
            gridHeader.Children.Add(tbHeader);
            var imgCloseTab = new System.Windows.Controls.Image
            {
                Source = imgCloseTaxSource,
                Width = 18,
                Height = 18
            };
            gridHeader.Children.Add(imgCloseTab);
            imgCloseTab.SetValue(Grid.ColumnProperty, 1);

            // The shadow only marks the close image as hovered; the click is handled on mouse
            // button release.
            imgCloseTab.MouseEnter += (s, a) => imgCloseTab.Effect = new DropShadowEffect { BlurRadius = 12 };
            imgCloseTab.MouseLeave += (s, a) => imgCloseTab.Effect = null;
            imgCloseTab.MouseLeftButtonUp += imgCloseTab_MouseLeftButtonUp;            
            this.Header = gridHeader;
        
            // The ribbon is shared by all document tabs, so other document kinds' pages are hidden
            // before the nomenclature pages are shown.
            this.ribbon.HideSpecificDocumentPages();
            this.ribbon.HideFormatDTPages();
            this.ribbon.HideGoodsTSPages();
            this.ribbon.HidePurchaseInvoicePages();
            this.ribbon.HideExpenseInvoicePages();
            this.ribbon.HidePurchaseInvoicePTPages();
            this.ribbon.HideFSReceiptPages();
            this.ribbon.HideFSExpensePages();
            this.ribbon.HideCSReceiptPages();
            this.ribbon.HideVskladGTDPages();
            this.ribbon.ShowNomenclaturePages();
            // Buttons stay disabled until a document is assigned; the Nomenclature setter enables
            // them.
            this.SetEnabledButtons(false);
            // These two subscriptions, like those made in the Nomenclature setter, are removed in
            // DeleteTab.
            Buffer.BufferChanged += Buffer_BufferChanged;
            this.vNomenclatureDocument.vProductsEditor.SelectionChanged += vDTProductsEditor_SelectionChanged;
        }

        /// <summary>
        /// Only a change of WarningsCount updates the ribbon.
        /// </summary>
        private void errorsNavigator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WarningsCount")
            {
                RefreshWarnings();
            }
        }

        /// <summary>
        /// Writes the count even when this tab is not the selected one.
        /// </summary>
        private void RefreshWarnings()
        {
            if (this.ribbon != null && this.ribbon.tbWarningsCount != null)
            {
                this.ribbon.tbWarningsCount.Text = this.errorsNavigator.WarningsCount.ToString();
            }
        }

        private void tabControl_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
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
        /// Add and delete follow value alone. Import, tariff-rate calculation and catalog sync also
        /// need the DALRETRO import licence. With false, all five are disabled whatever the licence
        /// says.
        /// </summary>
        private void SetEnabledButtons(bool value)
        {
            this.ribbon.bAddNomenclatureProduct.IsEnabled = value;
            this.ribbon.bDeleteNomenclatureProduct.IsEnabled = value;
            this.ribbon.bImport.IsEnabled = value;
            if (this.ribbon.bImport.IsEnabled)
            {
                this.ribbon.bImport.IsEnabled = Context.AllowLic(LicItem.DALRETRO, LicOper.Import);
            }
            this.ribbon.bCalcTariffRateAttribute.IsEnabled = value;
            if (this.ribbon.bCalcTariffRateAttribute.IsEnabled)
            {
                this.ribbon.bCalcTariffRateAttribute.IsEnabled = Context.AllowLic(LicItem.DALRETRO, LicOper.Import);
            }
            this.ribbon.bSyncProductCatalog.IsEnabled = value;
            if (this.ribbon.bSyncProductCatalog.IsEnabled)
            {
                this.ribbon.bSyncProductCatalog.IsEnabled = Context.AllowLic(LicItem.DALRETRO, LicOper.Import);
            }
        }

        /// <summary>
        /// For example, with no document yet all five buttons go off, and with a document the three
        /// import-type buttons follow the current import licence.
        /// </summary>
        public void RefreshLicButtons()
        {
            this.SetEnabledButtons(this.nomenclature != null);
        }

        /// <summary>
        /// NavigationErrors для текущего документа.
        /// </summary>
        public ErrorsNavigator ErrorsNavigator
        {
            get
            {
                return this.errorsNavigator;
            }
        }

        /// <summary>
        /// Документ номенклатуры, который нужно отобразить.
        /// </summary>
        public Nomenclature Nomenclature
        {
            get
            {
                return this.nomenclature;
            }
            // Requires a non-null value. The document view is assigned first, which sets read-only
            // from the lock and the DALRETRO licence. Lacking the WriteData licence then forces
            // read-only on top of that. The handlers attached here are removed in DeleteTab.
            set
            {
                this.nomenclature = value;
                this.vNomenclatureDocument.Document = value;
                // The as cast passes null to SetProducts when Products is not an
                // ObservableCollection<Product>.
                this.errorsNavigator.SetProducts(this.Nomenclature.DocHeader.Products as ObservableCollection<Product>);
                // Enabling happens before the WriteData check, so a read-only document still gets
                // its buttons enabled here; RefreshRibbonStateButtons later narrows add and delete
                // by read-only.
                this.SetEnabledButtons(true);
                if (!Context.AllowLic(LicItem.DALRETRO, LicOper.WriteData))
                {
                    this.vNomenclatureDocument.IsReadOnly = true;
                }
                this.vNomenclatureDocument.vProductsEditor.SetExpression(value);
                // Assigning Nomenclature again subscribes these handlers a second time, and
                // DeleteTab removes them only from the document held at that moment.
                this.nomenclature.StateChanged += nomenclature_StateChanged;
                this.nomenclature.DocHeader.PropertyChanged += Header_PropertyChanged;
                this.nomenclature.Items.CollectionChanged += Items_CollectionChanged;
                this.tabs.SelectionChanged += tabs_SelectionChanged;
                // The refreshes run after all handlers are attached. Apart from RefreshWarnings
                // and RefreshHeader, each of them does nothing unless this tab is selected.
                this.RefreshWarnings();
                this.RefreshHeader();
                this.RefreshWindowHeader();
                this.RefreshRibbonStateButtons();
                this.RefreshStatusBar();
                this.RefreshRibbonPages();
                // Queued at ApplicationIdle so the splash opened by the view's first Loaded closes
                // only after pending layout and rendering work; IsActive guards against closing
                // when none is shown.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new System.Action(() =>
                {
                    if (DXSplashScreen.IsActive)
                    {
                        DXSplashScreen.Close();
                    }
                }));
            }
        }

        /// <summary>
        /// Визуальное представление для документа номенклатуры.
        /// </summary>
        public VNomenclatureDocument VNomenclatureDocument
        {
            get
            {
                return this.vNomenclatureDocument;
            }
        }

        /// <summary>
        /// A state change adds or removes the "*" modified marker in both the tab and the window
        /// title.
        /// </summary>
        private void nomenclature_StateChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RefreshHeader();
            this.RefreshWindowHeader();
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Закрыть" в закладке.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgCloseTab_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CloseTab();
        }

        /// <summary>
        /// Saving is offered only with the WriteData licence, a modified document and a writable
        /// ribbon. Cancel, or Yes with a blank description, returns false and keeps the tab open. A
        /// throw from SaveNomenclature passes through after the finally block, so the document is
        /// neither unlocked nor removed. Every other path unlocks, deletes the tab and returns
        /// true.
        /// </summary>
        public override bool CloseTab()
        {
            this.vNomenclatureDocument.vProductsEditor.ClearAutoiFilterRow();
            bool canWriteData = Context.AllowLic(LicItem.DALRETRO, LicOper.WriteData);
            if (canWriteData)
            {
                var res = (this.nomenclature.State != PersistentState.Unchanged);
                // ribbon.IsReadOnly is set by RefreshRibbonStateButtons from the lock and the
                // licence, so a locked document closes without a save prompt.
                if (res && ribbon.IsReadOnly)
                {
                    res = false;
                }

                if (res)
                {
                    switch (DXMessageBox.Show(this, "Сохранить изменения?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                    {
                        case MessageBoxResult.Cancel:
                            return false;
                        case MessageBoxResult.No:
                            break;
                        case MessageBoxResult.Yes:
                            // A null, empty or whitespace-only description blocks saving; the
                            // description editor gets focus so it can be filled in.
                            if (this.Nomenclature.Description == null  || this.Nomenclature.Description.Trim().Length == 0)
                            {
                                DXMessageBox.Show(WindowHelper.GetWindow(this), "Введите описание.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                this.VNomenclatureDocument.eDescription.Focus();
                                return false;
                            }
                            this.ribbon.BeginWaitCursor();
                            // Grid data updates are suspended during the save, and the finally
                            // block resumes them and ends the wait cursor even when saving fails.
                            this.vNomenclatureDocument.DisableEditors();
                            try
                            {
                                Context.SaveNomenclature(this.nomenclature);
                            }
                            finally
                            {
                                this.vNomenclatureDocument.EnableEditors();
                                this.ribbon.EndWaitCursor();
                            }
                            break;
                    }
                }
            }
            // Reached on No, after a successful Yes, and when no prompt was shown, including when
            // the WriteData licence is absent.
            Context.UnlockDocument(this.nomenclature.DocHeader);
            DeleteTab();
            // The default window title is restored only when this was the last tab.
            if (this.tabs.Items.Count == 0)
            {
                var mw = (MainWindow)WindowHelper.GetWindow(this.ribbon);
                if (mw != null)
                {
                    mw.SetDefaultTitle();
                }
            }
            return true;
        }

        /// <summary>
        /// Handlers are detached before the tab is removed. Removing it and selecting index 0 then
        /// change the tab selection without calling back into this tab, whose document is being
        /// released.
        /// </summary>
        private void DeleteTab()
        {
            this.ribbon.SaveFocusedElement();
            this.ribbon.statusWarinings.IsVisible = false;
            this.nomenclature.StateChanged -= nomenclature_StateChanged;
            this.nomenclature.DocHeader.PropertyChanged -= Header_PropertyChanged;
            this.nomenclature.Items.CollectionChanged -= Items_CollectionChanged;
            this.tabs.SelectionChanged -= tabs_SelectionChanged;
            Buffer.BufferChanged -= Buffer_BufferChanged;
            this.vNomenclatureDocument.vProductsEditor.SelectionChanged -= vDTProductsEditor_SelectionChanged;
            this.vNomenclatureDocument.formatDTCatalogsManager.UnBindingDocument(this.nomenclature);

            this.tabs.Items.Remove(this);
            if (this.tabs.Items.Count > 0)
            {
                this.tabs.SelectedIndex = 0;
            }
            else
            {
                // With no tabs left, the quick access toolbar moves below the ribbon. IsOpen is
                // set false and then true so the main menu opens again even if it was already
                // open, and the nomenclature pages are hidden.
                this.ribbon.ribbon.ToolbarShowMode = RibbonQuickAccessToolbarShowMode.ShowBelow;
                this.ribbon.mainMenu.IsOpen = false;
                this.ribbon.mainMenu.IsOpen = true;
                this.ribbon.HideNomenclaturePages();
            }
        }

        /// <summary>
        /// Признак "Только для чтения".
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
                this.vNomenclatureDocument.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Обработчик события "Выбрана другая вкладка".
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabs_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
        {
            this.RefreshWindowHeader();
            this.RefreshRibbonStateButtons();
            this.RefreshRibbonPages();
            this.RefreshStatusBar();
        }

        /// <summary>
        /// Adding or removing items changes the product count and which product buttons apply.
        /// </summary>
        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RefreshStatusBar();
            this.RefreshRibbonStateButtons();
        }

        /// <summary>
        /// Without the WriteData licence header changes refresh nothing. A change of ID only
        /// refreshes buttons, because bDeleteNomenclature depends on ID not being Guid.Empty.
        /// </summary>
        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Context.AllowLic(LicItem.DALRETRO, LicOper.WriteData))
            {
                return;
            }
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
        /// Обновить строку заголовка закладки.
        /// </summary>
        private void RefreshHeader()
        {
            // Number 0 gives "Новая"; any other number shows NumberView in brackets. A modified
            // document gets "*", then a space and the comment, which adds nothing when the comment
            // is null. The tooltip repeats the full text.
            this.tbHeader.Text = this.nomenclature.DocHeader.Number == 0 ? "Новая" : string.Format("[{0}]", this.nomenclature.DocHeader.NumberView);
            if (this.nomenclature.State != PersistentState.Unchanged)
            {
                this.tbHeader.Text += "*";
            }
            this.tbHeader.Text += " " + this.nomenclature.DocHeader.Comment;
            this.tbHeader.ToolTip = this.tbHeader.Text;
        }

        /// <summary>
        /// Обновить строку заголовка окна.
        /// </summary>
        private void RefreshWindowHeader()
        {
            // Only the selected tab owns the window title.
            if (!ReferenceEquals(this.tabs.SelectedItem, this))
            {
                return;
            }
            var mw = (MainWindow)WindowHelper.GetWindow(this.ribbon);
            if (mw != null)
            {
                string lockUserName, lockUser;
                // Here read-only comes from the lock and then the WriteData licence. When it is
                // true, lockUserName is appended in parentheses after the number and the date,
                // which is formatted as dd.MM.yyyy.
                bool isReadOnly = Context.CheckIsLockingDocumet(this.nomenclature.DocHeader, out lockUserName, out lockUser);
                LockUser = lockUser;
                if (!isReadOnly)
                {
                    isReadOnly = !Context.AllowLic(LicItem.DALRETRO, LicOper.WriteData);
                }
                mw.Title = string.Format("[Обработка номенклатуры]-{0} от {1} {2}", this.nomenclature.DocHeader.Number == 0 ? "Новая" : this.nomenclature.DocHeader.NumberView, this.nomenclature.DocHeader.EventDate.ToString("dd.MM.yyyy"),
                    isReadOnly ? "(" + lockUserName + ")" : string.Empty );
                if (this.nomenclature.State != PersistentState.Unchanged)
                {
                    mw.Title += "*";
                }
                // The comment is added only when it is non-blank.
                if (this.nomenclature.DocHeader.Comment != null && this.nomenclature.DocHeader.Comment.Trim().Length > 0)
                {
                    mw.Title += " - " + this.nomenclature.DocHeader.Comment;
                }
            }
        }

        /// <summary>
        /// Обновить строку состояния.
        /// </summary>
        public void RefreshStatusBar()
        {
            // The product count is shown only for the selected tab, so tabs do not overwrite each
            // other's count.
            if (ReferenceEquals(this.tabs.SelectedItem, this))
            {
                this.ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}", this.nomenclature.Items.Count);
            }
        }

        /// <summary>
        /// Обновить состояние кнопок на панели, зависящих от документа.
        /// </summary>
        private void RefreshRibbonStateButtons()
        {
            if (ReferenceEquals(this.tabs.SelectedItem, this))
            {
                string lockUserName, lockUser;
                // The buttons take read-only from the lock and from IsAllowDALRETRO, while the window
                // title uses the WriteData licence check.
                bool isReadOnly = Context.CheckIsLockingDocumet(this.nomenclature.DocHeader, out lockUserName, out lockUser);
                if (!isReadOnly)
                {
                    isReadOnly = !LicContext.LicenseData.IsAllowDALRETRO;
                }
                this.ribbon.bCopyProducts.IsVisible = true;
                this.ribbon.bPasteProducts.IsVisible = true;
                this.ribbon.bCutProducts.IsVisible = true;
                // CloseTab reads this flag to decide whether to offer saving.
                this.ribbon.IsReadOnly = isReadOnly;
                // Deleting the whole document needs write access and a document that already has
                // an ID.
                this.ribbon.bDeleteNomenclature.IsEnabled = ((!isReadOnly) && (this.nomenclature.DocHeader.ID != Guid.Empty));
                this.ribbon.biDeleteNomenclature.IsEnabled = this.ribbon.bDeleteNomenclature.IsEnabled;
                this.ribbon.bAddNomenclatureProduct.IsEnabled = !isReadOnly;


                this.ribbon.statusWarinings.IsVisible = true;
                this.RefreshWarnings();

                this.ribbon.bCopyProducts.IsVisible = true ;
                this.ribbon.bCutProducts.IsVisible = true ;
                this.ribbon.bPasteProducts.IsVisible = true ;
                // Paste needs write access and a buffer holding Product data.
                this.ribbon.bPasteProducts.IsEnabled = (!isReadOnly) && (Buffer.DataType == typeof(Product));
                var selectedItems = GridHelper.GetSelectedRows(this.vNomenclatureDocument.vProductsEditor.grid);
                // Copying is allowed even when read-only; cutting and deleting rows also need
                // write access.
                this.ribbon.bCopyProducts.IsEnabled = (selectedItems.Count > 0);
                this.ribbon.bCutProducts.IsEnabled = ((!isReadOnly) && (selectedItems.Count > 0));
                this.ribbon.bDeleteNomenclatureProduct.IsEnabled = ((!isReadOnly) && (selectedItems.Count > 0));
            }
        }

        /// <summary>
        /// Unlike the constructor, this also hides the ExpressDT pages.
        /// </summary>
        private void RefreshRibbonPages()
        {
            if (ReferenceEquals(this.tabs.SelectedItem, this))
            {
                this.ribbon.HideSpecificDocumentPages();
                this.ribbon.HideFormatDTPages();
                this.ribbon.HideExpressDTPages();
                this.ribbon.HideGoodsTSPages();
                this.ribbon.HidePurchaseInvoicePages();
                this.ribbon.HideExpenseInvoicePages();
                this.ribbon.HidePurchaseInvoicePTPages();
                this.ribbon.HideFSReceiptPages();
                this.ribbon.HideFSExpensePages();
                this.ribbon.HideCSReceiptPages();
                this.ribbon.HideVskladGTDPages();
                this.ribbon.ShowNomenclaturePages();
            }
        }
    }
}
