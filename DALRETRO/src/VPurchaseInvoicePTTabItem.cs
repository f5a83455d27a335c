/*
 * Hosts the editor for one incoming invoice of type PurchaseInvoicePT as a tab page, and keeps the
 * shared ribbon, window title, tab header and status bar in step with that document. The
 * constructor builds the tab header with a close image and switches the ribbon to this document
 * type's pages. It also subscribes to buffer changes and to product-grid selection changes.
 * Assigning the PurchaseInvoicePT property binds the document to the editor, decides read-only
 * state, subscribes to document, header, item and tab-selection events, and runs every refresh.
 * The ribbon and window are shared by all tabs, so most refresh methods do nothing unless this tab
 * is the selected one. CloseTab offers to save unsaved changes, unlocks the document, and
 * DeleteTab detaches the handlers before removing the tab.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.Info;
using Sector.Cloud.SDK;
using Application = System.Windows.Application;
using Context = DALRETRO.AppServices.Context;

namespace DALRETRO
{
    public class VPurchaseInvoicePTTabItem : VBaseTabItem
    {
        /// <summary>
        /// Shared tab control; used to test whether this tab is the selected one and to remove this
        /// tab on close.
        /// </summary>
        private readonly DXTabControl tabs;

        /// <summary>
        /// Ribbon shared with other document tabs; its buttons, pages, read-only flag and status
        /// items are rewritten whenever this tab is selected.
        /// </summary>
        private readonly VRibbon ribbon;

        /// <summary>
        /// Counts warnings for the document's products; its WarningsCount is mirrored into the
        /// ribbon by RefreshWarnings.
        /// </summary>
        private readonly ErrorsNavigator errorsNavigator;
        public ErrorsNavigator ErrorsNavigator { get { return errorsNavigator; } }

        private readonly VPurchaseInvoicePTDocument vPurchaseInvoicePTDocument;

        private readonly Grid gridHeader;

        private readonly TextBlock tbHeader;

        /// <summary>
        /// Stays null until the PurchaseInvoicePT setter runs; RefreshLicButtons relies on this to
        /// decide whether the buttons are enabled.
        /// </summary>
        private PurchaseInvoicePT purchaseInvoicePT;
        /// <summary>
        /// Filled with the lockUserName output of Context.CheckIsLockingDocumet each time
        /// RefreshWindowHeader rebuilds the title.
        /// </summary>
        public string LockUser;

        public VPurchaseInvoicePTTabItem(DXTabControl tabs, VRibbon ribbon)
        {
            this.tabs = tabs;
            this.ribbon = ribbon;

            errorsNavigator = new ErrorsNavigator { AllowTnved = false };
            errorsNavigator.PropertyChanged += errorsNavigator_PropertyChanged;

            vPurchaseInvoicePTDocument = new VPurchaseInvoicePTDocument(ribbon, errorsNavigator);
            Content = vPurchaseInvoicePTDocument;

            var bImageIcon = new BitmapImage(new Uri("/DALRETRO;component/Images/PurchaseInvoicePT_16x16.png", UriKind.Relative));
            Icon = new Image { Source = bImageIcon };

            var bImageCloseTab = new BitmapImage(new Uri("/DALRETRO;component/Images/close_tab_18x18.png", UriKind.Relative));

            // Column 0 takes whatever width is left for the header text; column 1 is fixed at 22
            // px to hold the 18 px close image. The whole header is 170 px when
            // GroupHelper.IsGroupOW is set, otherwise 145 px.
            gridHeader = new Grid { Width = GroupHelper.IsGroupOW ? 170 : 145 };
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition());
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22) });

            tbHeader = new TextBlock();

            gridHeader.Children.Add(tbHeader);

            var imgCloseTab = new Image { Source = bImageCloseTab, Width = 18, Height = 18 };
            gridHeader.Children.Add(imgCloseTab);
            imgCloseTab.SetValue(Grid.ColumnProperty, 1);

            // The drop shadow only gives hover feedback; MouseLeave removes it again.
            imgCloseTab.MouseEnter += delegate { imgCloseTab.Effect = new DropShadowEffect { BlurRadius = 12 }; };
            imgCloseTab.MouseLeave += delegate { imgCloseTab.Effect = null; };
            imgCloseTab.MouseLeftButtonUp += imgCloseTab_MouseLeftButtonUp;

            Header = gridHeader;

            // Hides the pages of the other document types so that only this document type's pages
            // remain visible. RefreshRibbonPages repeats the same sequence whenever this tab is
            // selected again.
            ribbon.HideSpecificDocumentPages();
            ribbon.HideGoodsTSPages();
            ribbon.HideNomenclaturePages();
            ribbon.HideExpressDTPages();
            ribbon.HideFormatDTPages();
            ribbon.HideExpenseInvoicePages();
            ribbon.HidePurchaseInvoicePages();
            ribbon.HideFSReceiptPages();
            ribbon.HideFSExpensePages();
            ribbon.HideCSReceiptPages();
            ribbon.HideVskladGTDPages();

            ribbon.ShowPurchaseInvoicePTPages();

            // Paste availability depends on what the buffer holds, so any change there
            // re-evaluates the ribbon buttons. DeleteTab detaches this handler and the
            // grid-selection handler.
            Buffer.BufferChanged += Buffer_BufferChanged;
            vPurchaseInvoicePTDocument.vProductsEditor.SelectionChanged += vDTProductsEditor_SelectionChanged;
        }

        /// <summary>
        /// Нажали на ячейку в гриде товаров документа - обновим состоение кнопок инлинебаров
        /// </summary>
        private void vDTProductsEditor_SelectionChanged(object sender, EventArgs e)
        {
            RefreshRibbonStateButtons();
        }

        /// <summary>
        /// Какой то документ поменял буфер - надо обновить состояние кнопок ленточного меню
        /// </summary>
        private void Buffer_BufferChanged(object sender, EventArgs e)
        {
            RefreshRibbonStateButtons();
        }

        /// <summary>
        /// Клик по кнопоке закрытия страницы в тэбе
        /// </summary>
        private void imgCloseTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseTab();
        }

        /// <summary>
        /// Нуобходимо обновить кол-во найденных ошибок
        /// </summary>
        private void errorsNavigator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only WarningsCount changes reach the ribbon; changes to every other navigator
            // property are ignored here.
            if (e.PropertyName == "WarningsCount")
            {
                RefreshWarnings();
            }
        }

        private void RefreshWarnings()
        {
            // Null checks let this run even when the ribbon has no warnings text block.
            if (ribbon != null && ribbon.tbWarningsCount != null)
            {
                ribbon.tbWarningsCount.Text = errorsNavigator.WarningsCount.ToString();
            }
        }

        /// <summary>
        /// Приходная накладная ПТ
        /// </summary>
        public PurchaseInvoicePT PurchaseInvoicePT
        {
            get { return purchaseInvoicePT; }
            set
            {
                // The field is assigned first because every refresh called further down reads
                // purchaseInvoicePT.
                purchaseInvoicePT = value;

                // свяжем приходную накладную с окном редактирования
                vPurchaseInvoicePTDocument.Document = value;

                // переопределим список товаров ошибочного контроллера
                errorsNavigator.SetProducts(purchaseInvoicePT.DocHeader.Products as ObservableCollection<Product>);

                // Enables product add/delete and import; import is then narrowed to the ImportUpd
                // licence inside SetEnabledButtons.
                SetEnabledButtons(true);

                // Without the Docs/View licence the editor is forced read-only. The held check
                // below only runs when the editor is still editable, so it cannot clear that lock.
                // IsHeld is compared with true, so a null IsHeld counts as not held.
                if (!Context.AllowLic(LicItem.Docs, LicOper.View))
                {
                    vPurchaseInvoicePTDocument.IsReadOnly = true;
                }

                if (!vPurchaseInvoicePTDocument.IsReadOnly)
                {
                    // документ только для чтения
                    vPurchaseInvoicePTDocument.IsReadOnly = purchaseInvoicePT.IsHeld == true;
                }

                // слушает измениения в документе
                purchaseInvoicePT.StateChanged += purchaseInvoice_StateChanged;
                purchaseInvoicePT.PropertyChanged += PurchaseInvoice_PropertyChanged;
                purchaseInvoicePT.DocHeader.PropertyChanged += Header_PropertyChanged;
                purchaseInvoicePT.Items.CollectionChanged += Items_CollectionChanged;

                // Subscribed here rather than in the constructor, so tab switches are only handled
                // once a document exists for the refreshes to read.
                tabs.SelectionChanged += tabs_SelectionChanged;

                // отображаем в TAB заголовке кол-во замечаний
                RefreshWarnings();

                // отображаем в ленточном меню информацию о накладной
                RefreshHeader();

                // в шапке документа покажем кол-во товаров
                RefreshWindowHeader();

                // неактивные кнопки сделаем активными
                RefreshRibbonStateButtons();

                // обновим информацию в строке состояния
                RefreshStatusBar();

                // обновим страницы ленточного меню
                RefreshRibbonPages();

                // если документ открыт закроем окно ожидания
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)delegate
                {
                    if (DXSplashScreen.IsActive)
                    {
                        DXSplashScreen.Close();
                    }
                });
            }
        }

        private void PurchaseInvoice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Holding or unholding changes read-only state and which of the pool/unpool buttons is
            // shown.
            if (e.PropertyName == "IsHeld")
            {
                RefreshRibbonStateButtons();
            }
        }

        /// <summary>
        /// Изменилось кол-во товаров в заявке на расход - обновим кол-во товаров в заявке в StatusBar 
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshStatusBar();
            RefreshRibbonStateButtons();
        }

        public void RefreshStatusBar()
        {
            // The status bar is shared, so only the selected tab writes its item count there.
            if (Equals(tabs.SelectedItem, this))
            {
                ribbon.statusCountProducts.Content = string.Format("Кол-во товаров: {0}", purchaseInvoicePT.Items.Count);
            }
        }

        private void Header_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Without the Docs/View licence, header edits do not refresh the tab header, title or
            // buttons.
            if (!Context.AllowLic(LicItem.Docs, LicOper.View))
            {
                return;
            }

            // Number, EventDate and Comment appear in the tab header or window title. ID only
            // affects whether the document can be deleted, which requires ID != Guid.Empty.
            if (e.PropertyName == "Number" || e.PropertyName == "EventDate" || e.PropertyName == "Comment")
            {
                RefreshHeader();
                RefreshWindowHeader();
                RefreshRibbonStateButtons();
            }
            else if (e.PropertyName == "ID") RefreshRibbonStateButtons();
        }

        /// <summary>
        /// A state change moves the document between saved and modified, which adds or removes the
        /// trailing "*".
        /// </summary>
        private void purchaseInvoice_StateChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshHeader();
            RefreshWindowHeader();
        }

        private void RefreshHeader()
        {
            // Example: Number 0, IsHeld true, a modified state and Comment "abc" give "Новый
            // проведен* abc". The comment is appended even when empty, and the tooltip repeats the
            // text because the fixed header width may cut it off.
            tbHeader.Text = purchaseInvoicePT.DocHeader.Number == 0 ? "Новый" : string.Format("[{0}]", purchaseInvoicePT.DocHeader.NumberView);
            if (purchaseInvoicePT.IsHeld == true)
            {
                tbHeader.Text += " проведен";
            }
            if (purchaseInvoicePT.State != PersistentState.Unchanged)
            {
                tbHeader.Text += "*";
            }

            tbHeader.Text += " " + purchaseInvoicePT.DocHeader.Comment;

            tbHeader.ToolTip = tbHeader.Text;
        }

        private void RefreshWindowHeader()
        {
            // Only the selected tab owns the main window title.
            if (!Equals(tabs.SelectedItem, this))
            {
                return;
            }

            var window = (MainWindow)WindowHelper.GetWindow(ribbon);
            if (window != null)
            {
                string alias;
                string lockUserName;
                // When another user holds the lock, the alias from this call is shown in
                // parentheses. Without the Docs/View licence the alias is shown as well, with
                // whatever value the call returned.
                bool lockedDoc = Context.CheckIsLockingDocumet(purchaseInvoicePT.DocHeader, out alias, out lockUserName);
                LockUser = lockUserName;

                if (!lockedDoc)
                {
                    lockedDoc = !Context.AllowLic(LicItem.Docs, LicOper.View);
                }

                // The date is always formatted as dd.MM.yyyy; an unsaved number 0 shows as
                // "Новый".
                window.Title = string.Format("[Приход в СЭЗ по ПТ]-{0} от {1} {2}"
                                   , purchaseInvoicePT.DocHeader.Number == 0 ? "Новый" : purchaseInvoicePT.DocHeader.NumberView
                                   , purchaseInvoicePT.DocHeader.EventDate.ToString("dd.MM.yyyy")
                                   , lockedDoc ? "(" + alias + ")" : string.Empty);

                if (purchaseInvoicePT.IsHeld == true)
                {
                    window.Title += " проведен";
                }

                if (purchaseInvoicePT.State != PersistentState.Unchanged)
                {
                    window.Title += "*";
                }

                // Unlike the tab header, the comment is added here only when it is not null and
                // not blank.
                if (purchaseInvoicePT.DocHeader.Comment != null && purchaseInvoicePT.DocHeader.Comment.Trim().Length > 0)
                {
                    window.Title += " - " + purchaseInvoicePT.DocHeader.Comment;
                }
            }
        }

        /// <summary>
        /// Проекция
        /// </summary>
        public VPurchaseInvoicePTDocument VPurchaseInvoicePTDocument
        {
            get { return vPurchaseInvoicePTDocument; }
        }

        /// <summary>
        /// Закрыть Tab
        /// </summary>
        public override bool CloseTab()
        {
            // A document is treated as unsaved when its State is anything other than Unchanged. No
            // prompt appears when the ribbon is read-only, a flag RefreshRibbonStateButtons sets
            // while this tab is selected.
            bool needSave = purchaseInvoicePT.State != PersistentState.Unchanged;

            if (needSave && ribbon.IsReadOnly)
            {
                needSave = false;
            }

            if (needSave)
            {
                // Yes saves with the editors disabled and a wait cursor, and finally restores
                // both. If the save throws, the exception leaves CloseTab before the unlock and
                // DeleteTab run. No discards the changes; Cancel keeps the tab open and returns
                // false.
                switch (DXMessageBox.Show(this, "Сохранить изменения?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Yes:
                        ribbon.BeginWaitCursor();
                        vPurchaseInvoicePTDocument.DisableEditors();
                        try { Context.SavePurchaseInvoicePT(purchaseInvoicePT); }
                        finally { vPurchaseInvoicePTDocument.EnableEditors(); ribbon.EndWaitCursor(); }
                        break;

                    case MessageBoxResult.No:
                        break;

                    case MessageBoxResult.Cancel:
                        return false;
                }
            }

            // антилип - снимем блокировку с документа
            Context.UnlockDocument(purchaseInvoicePT.DocHeader);

            // удаляем с формы Tab и делаем активным следующий за ним TAB
            DeleteTab();

            //если страниц не осталось - установим заголовок умолчанию
            if (tabs.Items.Count == 0)
            {
                var window = (MainWindow)WindowHelper.GetWindow(ribbon);
                if (window != null)
                {
                    window.SetDefaultTitle();
                }
            }

            return true;
        }

        private void DeleteTab()
        {
            // укажем какой элемент формы будет в фокусе после удаления вкладки
            ribbon.SaveFocusedElement();

            // скроем данные в статусбаре
            ribbon.statusWarinings.IsVisible = false;

            // The handlers are detached before the tab is removed, so the selection change caused
            // by the removal does not call back into this tab.
            purchaseInvoicePT.StateChanged -= purchaseInvoice_StateChanged;
            purchaseInvoicePT.PropertyChanged -= PurchaseInvoice_PropertyChanged;
            purchaseInvoicePT.DocHeader.PropertyChanged -= Header_PropertyChanged;
            purchaseInvoicePT.Items.CollectionChanged -= Items_CollectionChanged;
            tabs.SelectionChanged -= tabs_SelectionChanged;
            Buffer.BufferChanged -= Buffer_BufferChanged;
            vPurchaseInvoicePTDocument.vProductsEditor.SelectionChanged -= vDTProductsEditor_SelectionChanged;

            // отвяжем связь Справочника<->Документа
            vPurchaseInvoicePTDocument.formatDTCatalogsManager.UnBindingDocument(purchaseInvoicePT);

            // удалим все обработчики событий
            vPurchaseInvoicePTDocument.Unsubscribe();

            // After removal, the first remaining tab is selected, whichever tab that is.
            tabs.Items.Remove(this);
            if (tabs.Items.Count > 0)
            {
                tabs.SelectedIndex = 0;
            }
            else
            {
                // hack
                ribbon.ribbon.ToolbarShowMode = RibbonQuickAccessToolbarShowMode.ShowBelow;
                ribbon.mainMenu.IsOpen = false;
                ribbon.mainMenu.IsOpen = true;

                ribbon.HidePurchaseInvoicePTPages();
            }
        }

        /// <summary>
        /// Блокировка добавлений и редактирований
        /// </summary>
        public override bool IsReadOnly
        {
            // The setter also pushes the value into the editor, keeping the tab's flag and the
            // editor's read-only state together.
            get { return base.IsReadOnly; }
            set
            {
                base.IsReadOnly = value;
                vPurchaseInvoicePTDocument.IsReadOnly = value;
            }
        }

        /// <summary>
        /// Fires for any tab switch; each refresh checks on its own whether this tab is now
        /// selected. The title, buttons, pages and status are then redrawn for the selected
        /// document.
        /// </summary>
        private void tabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            // пересчитать заголовок окна
            RefreshWindowHeader();

            // кнопки неактивные сделать активными
            RefreshRibbonStateButtons();

            // обновим страницы ленточного меню
            RefreshRibbonPages();

            // поправим информацию в строке состояния
            RefreshStatusBar();
        }

        /// <summary>
        /// Чуствительность кнопок в ленточном меню
        /// </summary>
        private void SetEnabledButtons(bool value)
        {
            // Example: value true without the ImportUpd licence leaves import disabled; value
            // false disables import regardless of the licence.
            ribbon.bAddPurchaseInvoicePTProduct.IsEnabled = value;
            ribbon.bDeletePurchaseInvoicePTProduct.IsEnabled = value;

            ribbon.bImport.IsEnabled = value;
            if (ribbon.bImport.IsEnabled)
            {
                ribbon.bImport.IsEnabled = Context.AllowLic(LicItem.Docs, LicOper.ImportUpd);
            }
        }

        /// <summary>
        /// Обновление лицензионных кнопок
        /// </summary>
        public void RefreshLicButtons()
        {
            // Buttons are enabled only once a document has been assigned.
            SetEnabledButtons(purchaseInvoicePT != null);
        }

        private void RefreshRibbonStateButtons()
        {
            // Read-only is decided in priority order: a lock held by another user, then a held
            // document, then a missing IsAllowSS or IsAllowEditSTZ licence flag. Example: not
            // locked, not held, IsAllowSS true and IsAllowEditSTZ false gives read-only.
            if (Equals(tabs.SelectedItem, this))
            {
                // Проверяем не редактируется ли документ сейчас кем-то еще
                string alias;
                string lockUserName;
                bool ReadOnly = Context.CheckIsLockingDocumet(purchaseInvoicePT.DocHeader, out alias, out lockUserName);

                if (!ReadOnly)
                    ReadOnly = (purchaseInvoicePT.IsHeld == true);

                // При работе в ЛСЗ ранее заведённые и проведённые ПИ невозможно откорректировать
                if (!ReadOnly)
                    ReadOnly = !LicContext.LicenseData.IsAllowSS
                            || !LicContext.LicenseData.IsAllowEditSTZ;

                ribbon.bReports.IsEnabled = true;

                ribbon.bCopyProducts.IsVisible = true;
                ribbon.bPasteProducts.IsVisible = true;
                ribbon.bCutProducts.IsVisible = true;

                ribbon.IsReadOnly = ReadOnly;

                // Deleting the document requires an editable document that has been saved, meaning
                // it has a non-empty ID; biDeletePurchaseInvoicePT simply copies this state.
                ribbon.bDeletePurchaseInvoicePT.IsEnabled = !ReadOnly && purchaseInvoicePT.DocHeader.ID != Guid.Empty;
                ribbon.biDeletePurchaseInvoicePT.IsEnabled = ribbon.bDeletePurchaseInvoicePT.IsEnabled;

                ribbon.bAddPurchaseInvoicePTProduct.IsEnabled = !ReadOnly;
                ribbon.bFillIdentifiers.IsEnabled = !ReadOnly;


                ribbon.statusWarinings.IsVisible = true;
                RefreshWarnings();

                ribbon.bCopyProducts.IsVisible = true;
                ribbon.bCutProducts.IsVisible = true;
                ribbon.bPasteProducts.IsVisible = true;

                // Paste is possible only when the buffer currently holds Product data.
                ribbon.bPasteProducts.IsEnabled = !ReadOnly && Buffer.DataType == typeof(Product);

                // Copy works on any selection, even in read-only mode; cut and delete also need an
                // editable document.
                bool isSelectedRows = GridHelper.GetSelectedRows(vPurchaseInvoicePTDocument.vProductsEditor.grid).Count > 0;
                ribbon.bCopyProducts.IsEnabled = isSelectedRows;
                ribbon.bCutProducts.IsEnabled = !ReadOnly & isSelectedRows;
                ribbon.bDeletePurchaseInvoicePTProduct.IsEnabled = !ReadOnly & isSelectedRows;

                // A held document shows only unpool and an unheld one shows only pool. Visibility
                // is tested before each write so that unchanged buttons are not set again.
                if (purchaseInvoicePT.IsHeld == true)
                {
                    if (ribbon.bPoolStackPurchaseInvoicePT.IsVisible) ribbon.bPoolStackPurchaseInvoicePT.IsVisible = false;
                    if (!ribbon.bUnPoolStackPurchaseInvoicePT.IsVisible) ribbon.bUnPoolStackPurchaseInvoicePT.IsVisible = true;
                }
                else
                {
                    if (!ribbon.bPoolStackPurchaseInvoicePT.IsVisible) ribbon.bPoolStackPurchaseInvoicePT.IsVisible = true;
                    if (ribbon.bUnPoolStackPurchaseInvoicePT.IsVisible) ribbon.bUnPoolStackPurchaseInvoicePT.IsVisible = false;
                }

                // Only when the tab's flag differs, the override pushes ReadOnly into the editor
                // too, replacing whatever the PurchaseInvoicePT setter assigned.
                if (IsReadOnly != ReadOnly)
                {
                    IsReadOnly = ReadOnly;
                }

                // Pool and unpool depend only on the two licence flags, not on the ReadOnly value
                // computed above.
                ribbon.bPoolStackPurchaseInvoicePT.IsEnabled = LicContext.LicenseData.IsAllowSS
                    && LicContext.LicenseData.IsAllowEditSTZ;
                ribbon.bUnPoolStackPurchaseInvoicePT.IsEnabled = LicContext.LicenseData.IsAllowSS
                    && LicContext.LicenseData.IsAllowEditSTZ;
            }
        }

        /// <summary>
        /// Отображает страницы ленточного меню
        /// </summary>
        private void RefreshRibbonPages()
        {
            // Another tab that has been selected manages the ribbon pages itself, so nothing is
            // shown or hidden here.
            if (!Equals(tabs.SelectedItem, this))
            {
                return;
            }

            ribbon.HideSpecificDocumentPages();
            ribbon.HideFormatDTPages();
            ribbon.HideNomenclaturePages();
            ribbon.HideExpressDTPages();
            ribbon.HideGoodsTSPages();
            ribbon.HideExpenseInvoicePages();
            ribbon.HidePurchaseInvoicePages();
            ribbon.HideFSReceiptPages();
            ribbon.HideFSExpensePages();
            ribbon.HideCSReceiptPages();
            ribbon.HideVskladGTDPages();

            ribbon.ShowPurchaseInvoicePTPages();
        }
    }
}
