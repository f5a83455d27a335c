/*
 * Sets up the document manager for a requested document type and connects each document list to
 * its grid. SetDocType decides which optional groups to show, using the user setting, the licence
 * and whether the matching lists have items. It then checks the group radio button, runs
 * RbGroup_Checked directly and selects the tab for that type. Last, it shows or hides the copy and
 * delete controls for the invoice lists, based on the licence. Each collection dependency property
 * has a change callback that puts the new collection into one grid, then refreshes that tab's
 * buttons and then its count. When special procedures are not hidden, SetDocType reads Count on
 * eight of these properties, so they must be set before it is called.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using static DALRETRO.AppServices.Context;
using DALRETRO.Domain.Enum;
using DALRETRO.Info;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VDocumentsManager.xaml
    /// </summary>
    public partial class VDocumentsManager : UserControl
    {
        /// <summary>
        /// Unlike the property callbacks, this method works on group visibility, the selected tab
        /// and licence-gated editing. It can be called more than once, but it only ever collapses
        /// stackPanelGroups and never makes it visible again.
        /// </summary>
        public void SetDocType(DocType docType)
        {
            // The STZ group counts as present if special procedures are not hidden and any of the
            // three STZ lists has items, or if the requested type is an STZ type. For example,
            // with the setting hiding them and all lists empty, PurchaseInvoice still gives true,
            // while FSReceipt gives false. When the setting hides them, || short-circuits and the
            // counts are never read, so null lists do not matter in that case.
            bool isSTZ = (!SessionManager.UserSettingsManager.SpecialProcedures.NotVisibleTasksSpecialProcedures && (PurchaseInvoiceDocuments.Count > 0 || PurchaseInvoicePTDocuments.Count > 0 || ExpenseInvoiceDocuments.Count > 0)) ||
                docType == DocType.PurchaseInvoice || docType == DocType.PurchaseInvoicePT || docType == DocType.ExpenseInvoice;
            // The same rule for the free-store group: FSReceipt, FSReceipt77 and FSExpense. Hidden
            // special procedures plus an unrelated docType give false whatever the lists hold.
            bool isFreeStore = (!SessionManager.UserSettingsManager.SpecialProcedures.NotVisibleTasksSpecialProcedures && (FSReceiptDocuments.Count > 0 || FSReceipt77Documents.Count > 0 || FSExpenseDocuments.Count > 0)) ||
                docType == DocType.FSReceipt || docType == DocType.FSReceipt77 || docType == DocType.FSExpense;
            // The same rule for the custom-store group, which has only two list types: CSReceipt
            // and CSExpense.
            bool isCustomStore = (!SessionManager.UserSettingsManager.SpecialProcedures.NotVisibleTasksSpecialProcedures && (CSReceiptDocuments.Count > 0 || CSExpenseDocuments.Count > 0)) ||
                docType == DocType.CSReceipt || docType == DocType.CSExpense;

            // В том случае если модуль платный
            // При запуске приложения видимость группы СТЗ
            rbSTZ.Visibility = isSTZ && LicContext.LicenseData.IsAllowSTZ ? Visibility.Visible : Visibility.Collapsed;

            // Видимость группы свободное обращение
            rbFreeStore.Visibility = isFreeStore ? Visibility.Visible : Visibility.Collapsed;

            // Видимость группы таможенные склады
            rbCustomStore.Visibility = isCustomStore ? Visibility.Visible : Visibility.Collapsed;

            // Если невидимы все группы, группировка скрывается.
            if (!isSTZ && !isFreeStore && !isCustomStore)
                stackPanelGroups.Visibility = Visibility.Collapsed;

            // Позиционируемся в строку с указанным типом документа
            switch (docType)
            {
                // Форматно-логические документы
                case DocType.FormatDTDocument:
                    // If a radio button is already checked, setting IsChecked to true again raises
                    // no Checked event. The direct RbGroup_Checked call below therefore makes the
                    // group handler run on every call, not only when the checked button changes.
                    rbTypicalTasks.IsChecked = true;
                    // A fresh RoutedEventArgs is passed because the handler is called directly and
                    // not from a routed event. The tab is selected only after this call returns.
                    RbGroup_Checked(rbTypicalTasks, new RoutedEventArgs());
                    // Selecting the TabItem makes the FormatDT grid the visible page of the
                    // typical-tasks group.
                    tabFormatDT.IsSelected = true;
                    break;

                // Товарно-сопроводительные документы
                case DocType.GoodsTS:
                    rbTypicalTasks.IsChecked = true;
                    RbGroup_Checked(rbTypicalTasks, new RoutedEventArgs());
                    // This follows the same sequence as FormatDTDocument: check the group, run the
                    // handler, then select the tab.
                    tabGoodsTS.IsSelected = true;
                    break;

                // Готовые документы ВСклад ГТД
                case DocType.VskladGTD:
                    rbTypicalTasks.IsChecked = true;
                    RbGroup_Checked(rbTypicalTasks, new RoutedEventArgs());
                    tabVskladGTD.IsSelected = true;
                    break;

                // Номенклатура
                case DocType.Nomenclature:
                    rbTypicalTasks.IsChecked = true;
                    RbGroup_Checked(rbTypicalTasks, new RoutedEventArgs());
                    // The nomenclature list has its own tab in the typical-tasks group.
                    tabNomenclatures.IsSelected = true;
                    break;

                // Справочники к форматно-логическим документам
                case DocType.ExpressDT:
                    rbTypicalTasks.IsChecked = true;
                    RbGroup_Checked(rbTypicalTasks, new RoutedEventArgs());
                    tabExpressDT.IsSelected = true;
                    break;

                // Приходные накладные (СТЗ)
                case DocType.PurchaseInvoice:
                    // This STZ branch checks rbSTZ even when the licence collapsed it above,
                    // because the switch looks only at docType.
                    rbSTZ.IsChecked = true;
                    RbGroup_Checked(rbSTZ, new RoutedEventArgs());
                    // Purchase invoices, purchase invoices PT and expense invoices share rbSTZ and
                    // differ only in the tab that is selected.
                    tabPurchaseInvoice.IsSelected = true;
                    break;

                // Приходные накладные ПТ (СТЗ)
                case DocType.PurchaseInvoicePT:
                    rbSTZ.IsChecked = true;
                    RbGroup_Checked(rbSTZ, new RoutedEventArgs());
                    tabPurchaseInvoicePT.IsSelected = true;
                    break;

                // Расходные накладные (СТЗ)
                case DocType.ExpenseInvoice:
                    rbSTZ.IsChecked = true;
                    RbGroup_Checked(rbSTZ, new RoutedEventArgs());
                    tabExpenseInvoice.IsSelected = true;
                    break;

                // Приходные накладные Свободная торговля
                case DocType.FSReceipt:
                    // The free-store types share rbFreeStore. isFreeStore is always true for these
                    // types, so this button is visible when it gets checked.
                    rbFreeStore.IsChecked = true;
                    RbGroup_Checked(rbFreeStore, new RoutedEventArgs());
                    tabFSReceipt.IsSelected = true;
                    break;

                // Приходные накладные Свободная торговля ФЗ77
                case DocType.FSReceipt77:
                    rbFreeStore.IsChecked = true;
                    RbGroup_Checked(rbFreeStore, new RoutedEventArgs());
                    tabFSReceipt77.IsSelected = true;
                    break;

                // Расходные накладные Свободная торговля
                case DocType.FSExpense:
                    rbFreeStore.IsChecked = true;
                    RbGroup_Checked(rbFreeStore, new RoutedEventArgs());
                    tabFSExpense.IsSelected = true;
                    break;

                // Приходные накладные Зоны таможенного контроля
                case DocType.CSReceipt:
                    // The custom-store types share rbCustomStore. isCustomStore is true here
                    // because docType alone meets the condition.
                    rbCustomStore.IsChecked = true;
                    RbGroup_Checked(rbCustomStore, new RoutedEventArgs());
                    tabCSReceipt.IsSelected = true;
                    break;

                // Расходные накладные Зоны таможенного контроля
                case DocType.CSExpense:
                    rbCustomStore.IsChecked = true;
                    RbGroup_Checked(rbCustomStore, new RoutedEventArgs());
                    tabCSExpense.IsSelected = true;
                    break;

                // Any other DocType, including SpecificDocuments or AllDocuments lists, falls back
                // to the typical-tasks group. No tab is selected, so the group keeps whatever tab
                // it already had.
                default:
                    rbTypicalTasks.IsChecked = true;
                    RbGroup_Checked(rbTypicalTasks, new RoutedEventArgs());
                    break;
            }

            // Editing rights are checked separately from IsAllowSTZ. Copy and delete can be
            // enabled while the STZ group button itself is collapsed.
            if (LicContext.LicenseData.IsAllowEditSTZ)
            {
                // For each of the three STZ lists there are four controls: a toolbar copy button,
                // a toolbar delete button, a context-menu copy item and a context-menu delete
                // item. All twelve are switched together.
                bPurchaseInvoiceCreateCopy.Visibility = Visibility.Visible;
                bPurchaseInvoiceDelete.Visibility = Visibility.Visible;
                menuItemPurchaseInvoiceCopy.Visibility = Visibility.Visible;
                menuItemPurchaseInvoiceDelete.Visibility = Visibility.Visible;
                bPurchaseInvoicePTCreateCopy.Visibility = Visibility.Visible;
                bPurchaseInvoicePTDelete.Visibility = Visibility.Visible;
                menuItemPurchaseInvoicePTCopy.Visibility = Visibility.Visible;
                menuItemPurchaseInvoicePTDelete.Visibility = Visibility.Visible;
                bExpenseInvoiceCreateCopy.Visibility = Visibility.Visible;
                bExpenseInvoiceDelete.Visibility = Visibility.Visible;
                menuItemExpenseInvoiceCopy.Visibility = Visibility.Visible;
                menuItemExpenseInvoiceDelete.Visibility = Visibility.Visible;
            }
            else
            {
                // Here the same twelve controls are collapsed, so none of the three invoice lists
                // offers copy or delete in either the toolbar or the context menu.
                bPurchaseInvoiceCreateCopy.Visibility = Visibility.Collapsed;
                bPurchaseInvoiceDelete.Visibility = Visibility.Collapsed;
                menuItemPurchaseInvoiceCopy.Visibility = Visibility.Collapsed;
                menuItemPurchaseInvoiceDelete.Visibility = Visibility.Collapsed;
                bPurchaseInvoicePTCreateCopy.Visibility = Visibility.Collapsed;
                bPurchaseInvoicePTDelete.Visibility = Visibility.Collapsed;
                menuItemPurchaseInvoicePTCopy.Visibility = Visibility.Collapsed;
                menuItemPurchaseInvoicePTDelete.Visibility = Visibility.Collapsed;
                bExpenseInvoiceCreateCopy.Visibility = Visibility.Collapsed;
                bExpenseInvoiceDelete.Visibility = Visibility.Collapsed;
                menuItemExpenseInvoiceCopy.Visibility = Visibility.Collapsed;
                menuItemExpenseInvoiceDelete.Visibility = Visibility.Collapsed;
            }
        }



        /// <summary>
        /// The property is registered without a default value, so until it is assigned, the getter
        /// returns null. WPF calls the callback only when the value actually changes. Adding or
        /// removing items in the same collection does not run it; only assigning a different
        /// collection does.
        /// </summary>
        public static readonly DependencyProperty SpecificDocumentsProperty = DependencyProperty.Register("SpecificDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(SpecificDocumentsPropertyChanged)));
        /// <summary>
        /// The sender is always a VDocumentsManager, because the property is registered for that
        /// owner type. The grid gets the new list first, then the button state is refreshed, then
        /// the counter.
        /// </summary>
        private static void SpecificDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            // e.NewValue can be null when the property is cleared, which leaves the grid with no
            // items source.
            vDocumentsManager.gridSpecifications.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshSpecificationButtons();
            vDocumentsManager.UpdateCountSpecifications();
        }
        /// <summary>
        /// The getter uses `as`, so it returns null for an unset property instead of throwing.
        /// </summary>
        public ObservableCollection<DocumentInfoView> SpecificDocuments
        {
            get { return GetValue(SpecificDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(SpecificDocumentsProperty, value); }
        }

        /// <summary>
        /// The same pattern as SpecificDocuments, but wired to gridFormatDT and the FormatDT button
        /// and count updates.
        /// </summary>
        public static readonly DependencyProperty FormatDTDocumentsProperty = DependencyProperty.Register("FormatDTDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(FormatDTDocumentsPropertyChanged)));
        private static void FormatDTDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridFormatDT.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshFormatDTButtons();
            vDocumentsManager.UpdateCountFormatDT();
        }
        public ObservableCollection<DocumentInfoView> FormatDTDocuments
        {
            get { return GetValue(FormatDTDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(FormatDTDocumentsProperty, value); }
        }

        /// <summary>
        /// Goods transport documents bound to gridGoodsTS. The change callback follows the order
        /// grid, buttons, count.
        /// </summary>
        public static readonly DependencyProperty GoodsTSDocumentsProperty = DependencyProperty.Register("GoodsTSDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(GoodsTSDocumentsPropertyChanged)));
        private static void GoodsTSDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridGoodsTS.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshGoodsTSButtons();
            vDocumentsManager.UpdateCountGoodsTS();
        }
        public ObservableCollection<DocumentInfoView> GoodsTSDocuments
        {
            get { return GetValue(GoodsTSDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(GoodsTSDocumentsProperty, value); }
        }

        /// <summary>
        /// Nomenclature list for gridNomenclature. SetDocType selects tabNomenclatures for
        /// DocType.Nomenclature.
        /// </summary>
        public static readonly DependencyProperty NomenclatureDocumentsProperty = DependencyProperty.Register("NomenclatureDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(NomenclatureDocumentsPropertyChanged)));
        private static void NomenclatureDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridNomenclature.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshNomenclatureButtons();
            vDocumentsManager.UpdateCountNomenclature();
        }
        public ObservableCollection<DocumentInfoView> NomenclatureDocuments
        {
            get { return GetValue(NomenclatureDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(NomenclatureDocumentsProperty, value); }
        }

        /// <summary>
        /// ExpressDT list bound to gridExpressDT, which appears under the ExpressDT tab of the
        /// typical-tasks group.
        /// </summary>
        public static readonly DependencyProperty ExpressDTDocumentsProperty = DependencyProperty.Register("ExpressDTDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ExpressDTDocumentsPropertyChanged)));
        private static void ExpressDTDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridExpressDT.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshExpressDTButtons();
            vDocumentsManager.UpdateCountExpressDT();
        }
        public ObservableCollection<DocumentInfoView> ExpressDTDocuments
        {
            get { return GetValue(ExpressDTDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(ExpressDTDocumentsProperty, value); }
        }


        /// <summary>
        /// SetDocType reads this list's Count in the isSTZ test, so it should be assigned before
        /// that call when special procedures are visible.
        /// </summary>
        public static readonly DependencyProperty PurchaseInvoiceDocumentsProperty = DependencyProperty.Register("PurchaseInvoiceDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(PurchaseInvoiceDocumentsPropertyChanged)));
        private static void PurchaseInvoiceDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridPurchaseInvoice.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshPurchaseInvoiceButtons();
            vDocumentsManager.UpdateCountPurchaseInvoice();
        }
        public ObservableCollection<DocumentInfoView> PurchaseInvoiceDocuments
        {
            get { return GetValue(PurchaseInvoiceDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(PurchaseInvoiceDocumentsProperty, value); }
        }

        /// <summary>
        /// The PurchaseInvoicePT list also takes part in the isSTZ test. Its copy and delete
        /// controls follow IsAllowEditSTZ.
        /// </summary>
        public static readonly DependencyProperty PurchaseInvoicePTDocumentsProperty = DependencyProperty.Register("PurchaseInvoicePTDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(PurchaseInvoicePTDocumentsPropertyChanged)));
        private static void PurchaseInvoicePTDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridPurchaseInvoicePT.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshPurchaseInvoicePTButtons();
            vDocumentsManager.UpdateCountPurchaseInvoicePT();
        }
        public ObservableCollection<DocumentInfoView> PurchaseInvoicePTDocuments
        {
            get { return GetValue(PurchaseInvoicePTDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(PurchaseInvoicePTDocumentsProperty, value); }
        }

        /// <summary>
        /// The ExpenseInvoice list is the third list checked in the isSTZ test and shares the same
        /// editing licence.
        /// </summary>
        public static readonly DependencyProperty ExpenseInvoiceDocumentsProperty = DependencyProperty.Register("ExpenseInvoiceDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ExpenseInvoiceDocumentsPropertyChanged)));
        private static void ExpenseInvoiceDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridExpenseInvoice.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshExpenseInvoiceButtons();
            vDocumentsManager.UpdateCountExpenseInvoice();
        }
        public ObservableCollection<DocumentInfoView> ExpenseInvoiceDocuments
        {
            get { return GetValue(ExpenseInvoiceDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(ExpenseInvoiceDocumentsProperty, value); }
        }


        /// <summary>
        /// The FSReceipt list feeds the isFreeStore test in SetDocType through its Count.
        /// </summary>
        public static readonly DependencyProperty FSReceiptDocumentsProperty = DependencyProperty.Register("FSReceiptDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(FSReceiptDocumentsPropertyChanged)));
        private static void FSReceiptDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridFSReceipt.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshFSReceiptButtons();
            vDocumentsManager.UpdateCountFSReceipt();
        }
        public ObservableCollection<DocumentInfoView> FSReceiptDocuments
        {
            get { return GetValue(FSReceiptDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(FSReceiptDocumentsProperty, value); }
        }

        /// <summary>
        /// The FSReceipt77 list is the second of the three lists checked in the isFreeStore test.
        /// </summary>
        public static readonly DependencyProperty FSReceipt77DocumentsProperty = DependencyProperty.Register("FSReceipt77Documents", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(FSReceipt77DocumentsPropertyChanged)));
        private static void FSReceipt77DocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridFSReceipt77.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshFSReceipt77Buttons();
            vDocumentsManager.UpdateCountFSReceipt77();
        }
        public ObservableCollection<DocumentInfoView> FSReceipt77Documents
        {
            get { return GetValue(FSReceipt77DocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(FSReceipt77DocumentsProperty, value); }
        }

        /// <summary>
        /// The FSExpense list completes the isFreeStore test. An empty collection counts the same
        /// as no documents.
        /// </summary>
        public static readonly DependencyProperty FSExpenseDocumentsProperty = DependencyProperty.Register("FSExpenseDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(FSExpenseDocumentsPropertyChanged)));
        private static void FSExpenseDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridFSExpense.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshFSExpenseButtons();
            vDocumentsManager.UpdateCountFSExpense();
        }
        public ObservableCollection<DocumentInfoView> FSExpenseDocuments
        {
            get { return GetValue(FSExpenseDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(FSExpenseDocumentsProperty, value); }
        }

        /// <summary>
        /// The CSReceipt list is one of the two lists checked in the isCustomStore test.
        /// </summary>
        public static readonly DependencyProperty CSReceiptDocumentsProperty = DependencyProperty.Register("CSReceiptDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(CSReceiptDocumentsPropertyChanged)));
        private static void CSReceiptDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridCSReceipt.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshCSReceiptButtons();
            vDocumentsManager.UpdateCountCSReceipt();
        }
        public ObservableCollection<DocumentInfoView> CSReceiptDocuments
        {
            get { return GetValue(CSReceiptDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(CSReceiptDocumentsProperty, value); }
        }

        /// <summary>
        /// The CSExpense list is the other list checked in the isCustomStore test.
        /// </summary>
        public static readonly DependencyProperty CSExpenseDocumentsProperty = DependencyProperty.Register("CSExpenseDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(CSExpenseDocumentsPropertyChanged)));
        private static void CSExpenseDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridCSExpense.ItemsSource = e.NewValue;
            vDocumentsManager.RefreshCSExpenseButtons();
            vDocumentsManager.UpdateCountCSExpense();
        }
        public ObservableCollection<DocumentInfoView> CSExpenseDocuments
        {
            get { return GetValue(CSExpenseDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(CSExpenseDocumentsProperty, value); }
        }

        /// <summary>
        /// The combined list differs from the others only in its callback, which also expands the
        /// grid's groups.
        /// </summary>
        public static readonly DependencyProperty AllDocumentsProperty = DependencyProperty.Register("AllDocuments", typeof(ObservableCollection<DocumentInfoView>), typeof(VDocumentsManager),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(AllDocumentsPropertyChanged)));
        private static void AllDocumentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VDocumentsManager vDocumentsManager = (VDocumentsManager)sender;
            vDocumentsManager.gridAllDocuments.ItemsSource = e.NewValue;
            // ExpandAllGroups runs after ItemsSource is set, so the groups built from the new data
            // are opened. Each time a new collection is assigned, every group is expanded again,
            // which replaces any collapsed state the user had.
            vDocumentsManager.gridAllDocuments.ExpandAllGroups();

            vDocumentsManager.RefreshAllDocumentsButtons();
            vDocumentsManager.UpdateCountAllDocuments();
        }
        /// <summary>
        /// Like the other list properties, this returns null until a collection is assigned.
        /// </summary>
        public ObservableCollection<DocumentInfoView> AllDocuments
        {
            get { return GetValue(AllDocumentsProperty) as ObservableCollection<DocumentInfoView>; }
            set { SetValue(AllDocumentsProperty, value); }
        }
    }
}
