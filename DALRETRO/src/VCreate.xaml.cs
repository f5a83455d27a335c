/*
 * Drives a task picker page made of five list boxes of tasks, a detail panel (header, description,
 * image) and five action buttons. Choosing an item in any list runs RefreshDetail. It clears the
 * other lists, fills the panel and shows only the buttons that task supports. The buttons and a
 * double click check which item is selected. They then raise a matching public event for the host,
 * or call VRibbon to open saved documents. RefreshFeatures enables items from LicContext license
 * flags and reruns when that data or the special-procedures setting changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Info;
using DALRETRO.Domain.Models;
using System.Windows.Threading;
using System.Windows.Input;
using DALRETRO.Domain.Settings;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VCreate.xaml
    /// </summary>
    public partial class VCreate : UserControl
    {
        /// <summary>
        /// Re-entrancy guard for RefreshDetail. Clearing another list's SelectedItem raises that
        /// list's SelectionChanged, which calls RefreshDetail again. While this is true, those
        /// nested calls return at once. Without it they would hide the buttons again and clear the
        /// list the user just picked from.
        /// </summary>
        private bool lockRefreshDetailMethod = false;

        public VCreate()
        {
            // Must run before the next lines, since it creates the named list boxes and items they
            // use.
            InitializeComponent();
            // Gives the page a selected task from the start by picking the first entry of the
            // first list.
            this.listBoxTypicalTasksBuhAndVed.SelectedIndex = 0;
            // Item availability follows license data, so the handler below reapplies it whenever
            // LicContext reports a change.
            LicContext.LicenseDataChanged += LicContext_LicenseDataChanged;
        }

        /// <summary>
        /// Reruns RefreshFeatures after a license change, but skips it while Context reports no
        /// current user.
        /// </summary>
        private void LicContext_LicenseDataChanged(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the delegate on the application's dispatcher thread and
            // blocks the caller until it ends. ApplicationIdle priority lets pending input and
            // layout work go first. WPF controls may only be touched from their own thread, so
            // this matters whenever the event is raised from another one.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                if (Context.SessionManager.UserManager.CurrentUser != null)
                    RefreshFeatures();
            }));
        }

        #region Свойства


        /// <summary>
        /// Assigned from outside this class. bOpenFromDB_Click calls OpenDocumentsManager on it, so
        /// it must be set before that button is used or a NullReferenceException follows.
        /// </summary>
        public VRibbon VRibbon { get; set; }

        #endregion


        /// <summary>
        /// Applies license flags to the task items, shows or hides the special-procedure groups and
        /// picks a default selection. It is called from the license handler and again when
        /// NotVisibleTasksSpecialProcedures changes, so every step must be safe to repeat.
        /// </summary>
        public void RefreshFeatures()
        {
            // The items from here to itemExpressDT follow IsAllowDALRETRO. itemGoodsTS is also set
            // further down, and that later unconditional assignment is the one that sticks.
            this.itemFormatDT.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
            this.itemGoodsTS.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
            this.itemNomenclature.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
            this.itemProductInformation.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
            this.itemExpressDT.IsEnabled = LicContext.LicenseData.IsAllowDALRETRO;
            // The package check for this item runs in bCreateNew_Click against IsAllowCC, not
            // here.
            this.itemVskladGTD.IsEnabled = true; //пункт виден всем, но при нажатии кнопки создать документ выдается сообщение, что данный документ доступен в пакете Sector ВЭД+                
            // From here on, the free zone, free store and customs store items all follow
            // IsAllowSS.
            this.itemPurchaseInvoice.IsEnabled = LicContext.LicenseData.IsAllowSS;
            this.itemPurchaseInvoicePT.IsEnabled = LicContext.LicenseData.IsAllowSS;
            this.itemExpenseInvoice.IsEnabled = LicContext.LicenseData.IsAllowSS;
            this.itemReportSTZ.IsEnabled = LicContext.LicenseData.IsAllowSS;
            this.itemFindByIdentifier.IsEnabled = LicContext.LicenseData.IsAllowSS;
            this.itemReceiptBalance.IsEnabled = LicContext.LicenseData.IsAllowSS;
            this.itemReceipt77.IsEnabled = LicContext.LicenseData.IsAllowSS;
            this.itemFSExpense.IsEnabled = LicContext.LicenseData.IsAllowSS;
            this.itemReportFS.IsEnabled = LicContext.LicenseData.IsAllowSS;
            this.itemFSFindByIdentifier.IsEnabled = LicContext.LicenseData.IsAllowSS;
            this.itemCSReceipt.IsEnabled = LicContext.LicenseData.IsAllowSS;
            this.itemCSExpense.IsEnabled = LicContext.LicenseData.IsAllowSS;
            this.itemCSReports.IsEnabled = LicContext.LicenseData.IsAllowSS;

            //пункт "Товары Таможенного Союза" доступен всем пользователям, в независимости от пакета и функции
            this.itemGoodsTS.IsEnabled = true;

            // Detach before attaching again. Because RefreshFeatures runs many times, removing
            // first keeps a single subscription, so one setting change triggers one refresh rather
            // than one per earlier call. Removing a handler that is not attached has no effect.
            Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged -= SpecialProcedures_PropertyChanged;
            // When the user setting is on, all three special-procedure groups collapse. Collapsed,
            // unlike Hidden, frees their layout space.
            bool notVisibleSTZ = Context.SessionManager.UserSettingsManager.SpecialProcedures.NotVisibleTasksSpecialProcedures;
            this.borderSTZ.Visibility = notVisibleSTZ ? Visibility.Collapsed : Visibility.Visible;
            this.borderFreeStores.Visibility = notVisibleSTZ ? Visibility.Collapsed : Visibility.Visible;
            this.borderCustomsStores.Visibility = notVisibleSTZ ? Visibility.Collapsed : Visibility.Visible;
            Context.SessionManager.UserSettingsManager.SpecialProcedures.PropertyChanged += SpecialProcedures_PropertyChanged;

            // The default selection goes to the first enabled item in this order: itemFormatDT,
            // itemPurchaseInvoice, itemReceiptBalance, itemCSReceipt. Example: a license with
            // IsAllowSS but without IsAllowDALRETRO disables itemFormatDT, so itemPurchaseInvoice
            // is chosen. If none is enabled, itemFormatDT is only deselected.
            if (this.itemFormatDT.IsEnabled)
                this.itemFormatDT.IsSelected = true;
            else if (this.itemPurchaseInvoice.IsEnabled)
                this.itemPurchaseInvoice.IsSelected = true;
            else if (this.itemReceiptBalance.IsEnabled)
                this.itemReceiptBalance.IsSelected = true;
            else if (this.itemCSReceipt.IsEnabled)
                this.itemCSReceipt.IsSelected = true;
            else
                this.itemFormatDT.IsSelected = false;

            // This runs after the setting-based visibility above, so IsAllowSTZ decides
            // borderSTZ's final state. Without the flag the group is collapsed even when the
            // setting would show it. With the flag it is visible even when the setting would hide
            // it. The other two groups keep the setting's result.
            borderSTZ.Visibility = LicContext.LicenseData.IsAllowSTZ ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Listens to the special-procedures settings object and refreshes only when the visibility
        /// switch for those groups changes.
        /// </summary>
        private void SpecialProcedures_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // nameof yields just the member name, which matches the PropertyName string a
            // PropertyChanged notification carries for that property. Changes to other properties
            // are ignored.
            if (e.PropertyName == nameof(Context.SessionManager.UserSettingsManager.SpecialProcedures.NotVisibleTasksSpecialProcedures))
            {
                RefreshFeatures();
            }
        }

        #region Обработчики

        /// <summary>
        /// One shared handler for the lists. Passing the sender lets RefreshDetail tell which list
        /// changed.
        /// </summary>
        private void ListBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            RefreshDetail(sender);
        }

        /// <summary>
        /// Fills the detail panel for the selected item of the sender list. It first hides all five
        /// buttons. Then, inside the branch for that list, it clears the other lists under the lock
        /// and compares the selected item with known items. A matching branch sets header,
        /// description and image, reveals its buttons and returns. If nothing matches, for example
        /// when the list's selection is null, the method falls through to the end and blanks the
        /// panel.
        /// </summary>
        private void RefreshDetail(object sender)
        {
            // True only while another call to this method is clearing the other lists. The nested
            // call stops here, so it neither hides buttons nor clears further selections.
            if (lockRefreshDetailMethod == true)
                return;

            // Restores the default caption, because the import item replaces it with its own text.
            txtCreateFromDT.Text = "Создать на основе ДТ";
            // Hidden keeps each button's layout space, so the row does not shift between tasks.
            // The branches below reveal only what their task supports.
            bCreateNew.Visibility = Visibility.Hidden;
            bCreateFromDT.Visibility = Visibility.Hidden;
            bExecute.Visibility = Visibility.Hidden;
            bOpenFromDB.Visibility = Visibility.Hidden;
            bCreateFromPT.Visibility = Visibility.Hidden;

            // Типовые задачи от бухгалтера и таможенного специалиста
            if (sender == listBoxTypicalTasksBuhAndVed)
            {
                // Clearing the other four lists keeps the selection inside one list, which the
                // IsSelected checks in the click handlers rely on. Each assignment can raise
                // SelectionChanged, hence the lock around the block.
                lockRefreshDetailMethod = true;
                this.listBoxTypicalTasksCustomsSpec.SelectedItem = null;
                this.listBoxSTZ.SelectedItem = null;
                this.listBoxFreeStore.SelectedItem = null;
                this.listBoxCustomsStore.SelectedItem = null;
                lockRefreshDetailMethod = false;

                // Справочник ТН ВЭД
                if (this.listBoxTypicalTasksBuhAndVed.SelectedItem == this.itemProductInformation)
                {
                    // The tariff reference opens a tool rather than a document, so only bExecute
                    // appears. bExecute_Click raises ButtonProductInformationClick for it.
                    this.textHeader.Text = "Справочник ТН ВЭД";
                    this.textDescription.Text = "ТН ВЭД в виде дерева или в виде таблицы. Справочник содержит актуальную информацию на текущий период времени, с возможностью посмотреть устаревшие коды. Интеллектуальный поиск кода по наименованию товара. Вся информация по тарифному и нетарифному регулированию и товарам, входящим в перечень изъятий ВТО.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/tnved_tree_48x48.png", UriKind.Relative));
                    this.bExecute.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Поступление по импорту (ДТ/ГТД)
                if (this.listBoxTypicalTasksBuhAndVed.SelectedItem == this.itemVskladGTD)
                {
                    this.textHeader.Text = "Поступление по импорту (ДТ/ГТД)";
                    this.textDescription.Text = "Запросите отчет бухгалтера или импортную декларацию у таможенного специалиста в электронном виде и создайте на его основе документ для дальнейшего оприходования в учетную систему (1С).";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/vsklad_gtd_64x64.png", UriKind.Relative));
                    // This task uses bCreateFromDT with its own two-line caption. The \r\n breaks
                    // the text, and the next call resets the caption at the top.
                    this.txtCreateFromDT.Text = "Создать на основе\r\nфайла брокера";
                    // There is no bCreateNew here. bCreateFromDT_Click raises
                    // ButtonCreateVskladGTDFromFileClick for this item directly.
                    this.bCreateFromDT.Visibility = System.Windows.Visibility.Visible;
                    this.bOpenFromDB.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Товары ТС
                if (this.listBoxTypicalTasksBuhAndVed.SelectedItem == this.itemGoodsTS)
                {
                    this.textHeader.Text = "Товары Таможенного Союза";
                    this.textDescription.Text = "Товары Таможенного Союза – импорт и обработка спецификаций товаров из Таможенного Союза для автоматического внесения в учетные системы, а также для создания \"Заявления о ввозе товаров и уплате косвенных налогов по форме 328.00\"";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/goods_ts_48x48.png", UriKind.Relative));
                    // Although the item is always enabled, bCreateNew_Click checks IsAllowCC
                    // before raising ButtonCreateGoodsTS.
                    bCreateNew.Visibility = Visibility.Visible;
                    bOpenFromDB.Visibility = Visibility.Visible;
                    return;
                }

                // Номенклатура
                if (this.listBoxTypicalTasksBuhAndVed.SelectedItem == this.itemNomenclature)
                {
                    this.textHeader.Text = "Обработка Номенклатуры";
                    this.textDescription.Text = "Позволяет обрабатывать номенклатуру предприятия как в полном объеме, так и по группам. Загрузка и выгрузка обработанной номенклатуры в/из Excel и синхронизация с учетной системой. Подсветка устаревших кодов ТН ВЭД. Синхронизация с номенклатурным справочником.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/nomenclature_48x48.png", UriKind.Relative));
                    // bCreateNew raises ButtonCreateNomenclatureClick, and bOpenFromDB maps this
                    // item to DocType.Nomenclature.
                    bCreateNew.Visibility = Visibility.Visible;
                    bOpenFromDB.Visibility = Visibility.Visible;
                    return;
                }
            }


            // Спецификации для формирования и сверки декларации
            if (sender == listBoxTypicalTasksCustomsSpec)
            {
                // Same clearing under the lock as in the first group, leaving this list untouched.
                lockRefreshDetailMethod = true;
                this.listBoxTypicalTasksBuhAndVed.SelectedItem = null;
                this.listBoxSTZ.SelectedItem = null;
                this.listBoxFreeStore.SelectedItem = null;
                this.listBoxCustomsStore.SelectedItem = null;
                lockRefreshDetailMethod = false;

                // Спецификация для ДТ
                if (this.listBoxTypicalTasksCustomsSpec.SelectedItem == this.itemFormatDT)
                {
                    // bCreateNew raises ButtonCreateDTClick, and bOpenFromDB uses
                    // DocType.FormatDTDocument.
                    this.textHeader.Text = "Спецификация для ДТ";
                    this.textDescription.Text = "Документ предназначен для удобства формирования декларации. Таблица данного вида спецификации содержит определенный набор полей, необходимых для передачи данных инвойса (упаковочного листа и пр.) в декларацию. Здесь же производится обработка данных, проверка на соответствие справочникам программы и группировка товаров.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/export_48x48.png", UriKind.Relative));
                    bCreateNew.Visibility = Visibility.Visible;
                    bOpenFromDB.Visibility = Visibility.Visible;
                    return;
                }

                // Спецификация ДТЭГ
                if (this.listBoxTypicalTasksCustomsSpec.SelectedItem == this.itemExpressDT)
                {
                    // The item can be enabled by IsAllowDALRETRO alone. Pressing bCreateNew still
                    // leads to the IsAllowExpressDT check in bCreateNew_Click.
                    this.textHeader.Text = "Спецификация ДТЭГ";
                    this.textDescription.Text = "Подготовьте информацию на основе табличных данных для дальнейшего формирования Декларации на товары для экспресс-грузов в программе D-Sector TS.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/express_dt2_48x48.png", UriKind.Relative));
                    bCreateNew.Visibility = Visibility.Visible;
                    bOpenFromDB.Visibility = Visibility.Visible;
                    return;
                }


                // Справочник ТН ВЭД
                if (this.listBoxTypicalTasksCustomsSpec.SelectedItem == this.itemProductInformation2)
                {
                    // Second tariff reference item, in this list. bExecute_Click treats
                    // itemProductInformation2 like itemProductInformation and raises the same
                    // event.
                    this.textHeader.Text = "Справочник ТН ВЭД";
                    this.textDescription.Text = "ТН ВЭД в виде дерева или в виде таблицы. Справочник содержит актуальную информацию на текущий период времени, с возможностью посмотреть устаревшие коды. Интеллектуальный поиск кода по наименованию товара. Вся информация по тарифному и нетарифному регулированию и товарам, входящим в перечень изъятий ВТО.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/tnved_tree_48x48.png", UriKind.Relative));
                    this.bExecute.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Номенклатурный справочник
                if (this.listBoxTypicalTasksCustomsSpec.SelectedItem == this.itemNomenclatureBook) //справочник доступен всем пользователям
                {
                    // RefreshFeatures never sets this item's IsEnabled, and bExecute_Click raises
                    // ButtonNomenclatureBookClick for it.
                    this.textHeader.Text = "Номенклатурный справочник";
                    this.textDescription.Text = "Накапливайте повторяющиеся данные по вашим товарам путем синхронизации спецификаций с Номенклатурным справочником. В дальнейшем используйте накопленные данные для быстрого автозаполнения. Откройте справочник для просмотра своей базы.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/nomenclature_book_48x48.png", UriKind.Relative));
                    this.bExecute.Visibility = System.Windows.Visibility.Visible;
                    return;
                }
            }


            // СТЗ
            if (sender == listBoxSTZ)
            {
                // Same clearing under the lock, leaving the free zone list untouched.
                lockRefreshDetailMethod = true;
                this.listBoxTypicalTasksBuhAndVed.SelectedItem = null;
                this.listBoxTypicalTasksCustomsSpec.SelectedItem = null;
                this.listBoxFreeStore.SelectedItem = null;
                this.listBoxCustomsStore.SelectedItem = null;
                lockRefreshDetailMethod = false;

                // Прием
                if (this.listBoxSTZ.SelectedItem == this.itemPurchaseInvoice)
                {
                    this.textHeader.Text = "Приход в СЭЗ (ИМ-78, ЭК-78)";
                    this.textDescription.Text = "Приход остатков на свободную зону на основе режимных деклараций сохраненных в формате *.xml или *.xd3. Также имеется возможность загрузить данные из отчета по декларации в формате Excel.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/PurchaseInvoice_48x48.png", UriKind.Relative));
                    // The editing buttons follow IsAllowEditSTZ and collapse without it, while
                    // bOpenFromDB stays visible. Example: IsAllowSS true and IsAllowEditSTZ false
                    // gives a panel with only the open button.
                    this.bCreateNew.Visibility = LicContext.LicenseData.IsAllowEditSTZ ? Visibility.Visible : Visibility.Collapsed;
                    this.bCreateFromDT.Visibility = LicContext.LicenseData.IsAllowEditSTZ ? Visibility.Visible : Visibility.Collapsed;
                    this.bOpenFromDB.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Создание акта приема по ПТ
                if (this.listBoxSTZ.SelectedItem == this.itemPurchaseInvoicePT)
                {
                    this.textHeader.Text = "Приход в СЭЗ по ПТ";
                    this.textDescription.Text = "Приход остатков на свободную зону на основе Перечня товаров, сохраненного в формате Excel.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/PurchaseInvoicePT_48x48.png", UriKind.Relative));
                    // Same IsAllowEditSTZ gating as the item above, but this task offers no
                    // from-declaration variant.
                    this.bCreateNew.Visibility = LicContext.LicenseData.IsAllowEditSTZ ? Visibility.Visible : Visibility.Collapsed;
                    this.bOpenFromDB.Visibility = System.Windows.Visibility.Visible;
                    return;
                }


                // Списание
                if (this.listBoxSTZ.SelectedItem == this.itemExpenseInvoice)
                {
                    this.textHeader.Text = "Расход СЭЗ (ИМ-4078)";
                    this.textDescription.Text = "Подбор и списание оприходованных ранее товаров для выпуска готовой продукции. Имеется возможность списания на основе производственной справки или на основе уже выпущенной ДТ по ИМ-4078.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/ExpenseInvoice_48x48.png", UriKind.Relative));
                    // Both creation variants follow IsAllowEditSTZ. bCreateFromDT raises
                    // ButtonExpenseInvoiceFromDTClick and bCreateNew raises
                    // ButtonExpenseInvoiceNewClick.
                    this.bCreateNew.Visibility = LicContext.LicenseData.IsAllowEditSTZ ? Visibility.Visible : Visibility.Collapsed;
                    this.bCreateFromDT.Visibility = LicContext.LicenseData.IsAllowEditSTZ ? Visibility.Visible : Visibility.Collapsed;
                    this.bOpenFromDB.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Отчеты
                if (this.listBoxSTZ.SelectedItem == this.itemReportSTZ)
                {
                    this.textHeader.Text = "Отчеты СЭЗ";
                    this.textDescription.Text = "Формирование различных отчетов по движениям и остаткам в свободной зоне, включая утвержденную приказом форму отчета.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/ReportSTZ_48x48.png", UriKind.Relative));
                    // Reports run as a tool, and bExecute_Click raises ButtonReportSTZClick.
                    this.bExecute.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Поиск по идентификационному номеру
                if (this.listBoxSTZ.SelectedItem == this.itemFindByIdentifier)
                {
                    this.textHeader.Text = "Поиск по идентификационному номеру";
                    this.textDescription.Text = "Отчет по всем движениям и остаткам товаров в рамках уникального идентификационного номера.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/FindByIdentifier_48x48.png", UriKind.Relative));
                    // bExecute_Click raises ButtonFindByIdentifierClick for this item.
                    this.bExecute.Visibility = System.Windows.Visibility.Visible;
                    return;
                }
            }

            // Свободный склад
            if (sender == listBoxFreeStore)
            {
                // Same clearing under the lock, leaving the free store list untouched.
                lockRefreshDetailMethod = true;
                this.listBoxTypicalTasksBuhAndVed.SelectedItem = null;
                this.listBoxTypicalTasksCustomsSpec.SelectedItem = null;
                this.listBoxSTZ.SelectedItem = null;
                this.listBoxCustomsStore.SelectedItem = null;
                lockRefreshDetailMethod = false;

                // Ввод начальных остатков
                if (this.listBoxFreeStore.SelectedItem == this.itemReceiptBalance)
                {
                    this.textHeader.Text = "Приход/Расход остатков в СС/СТЗ";
                    this.textDescription.Text = "Первоначальный приход/расход остатков на свободный склад/СТЗ по итогам инвентаризации на фиксированную дату. Поле Приход должен содержать первоначально задекларированное на склад/СТЗ количество товара по ДТ, а Расход – общее количество, израсходованное за весть период до момента инвентаризации. Основой для прихода может послужить последний отчет, подготовленный для таможни.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/FSReceipt_48x48.png", UriKind.Relative));
                    // Three ways in: bCreateNew raises ButtonReceiptBalanceNewClick, and
                    // bCreateFromPT raises ButtonReceiptBalanceFromPTClick. bOpenFromDB uses
                    // DocType.FSReceipt.
                    this.bCreateNew.Visibility = System.Windows.Visibility.Visible;
                    this.bOpenFromDB.Visibility = System.Windows.Visibility.Visible;
                    this.bCreateFromPT.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Прием по 77 ДТ
                if (this.listBoxFreeStore.SelectedItem == this.itemReceipt77)
                {
                    this.textHeader.Text = "Приход в СС/СТЗ (ИМ-7X, ЭК-7X)";
                    this.textDescription.Text = "Приход остатков на свободный склад или СТЗ на основе выпущенных режимных деклараций, сохраненных в формате *.xml или *.xd3. ";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/FSReceipt_48x48.png", UriKind.Relative));
                    // bCreateFromDT_Click raises ButtonReceipt77NewClick for this item, the same
                    // event bCreateNew_Click uses. bOpenFromDB uses DocType.FSReceipt77.
                    this.bCreateFromDT.Visibility = System.Windows.Visibility.Visible;
                    this.bOpenFromDB.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Списание
                if (this.listBoxFreeStore.SelectedItem == this.itemFSExpense)
                {
                    this.textHeader.Text = "Расход СС/СТЗ (ИМ-407X)";
                    this.textDescription.Text = "Подбор и списание оприходованных ранее товаров для выпуска готовой продукции. Имеется возможность списания на основе производственной или складской справки в формате Excel. Номер ДТ и номер товара по приходу подбирается по идентификатору. ";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/FSExpense_48x48.png", UriKind.Relative));
                    // All four buttons apply here. New, from declaration and from list raise
                    // ButtonFSExpenseNewClick, ButtonFSExpenseFromDTClick and
                    // ButtonFSExpenseFromPTClick in turn.
                    this.bCreateNew.Visibility = System.Windows.Visibility.Visible;
                    this.bCreateFromDT.Visibility = System.Windows.Visibility.Visible;
                    this.bOpenFromDB.Visibility = System.Windows.Visibility.Visible;
                    this.bCreateFromPT.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Отчеты
                if (this.listBoxFreeStore.SelectedItem == this.itemReportFS)
                {
                    this.textHeader.Text = "Отчеты по Свободному Складу";
                    this.textDescription.Text = "Формирование различных отчетов по движениям и остаткам в свободном складе, включая утвержденную приказом форму отчета. ";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/ReportFS_48x48.png", UriKind.Relative));
                    // bExecute_Click raises ButtonReportFSClick.
                    this.bExecute.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Поиск по идентификационному номеру
                if (this.listBoxFreeStore.SelectedItem == this.itemFSFindByIdentifier)
                {
                    this.textHeader.Text = "Поиск по идентификационному номеру";
                    this.textDescription.Text = "Отчет по всем движениям и остаткам товаров в рамках уникального идентификационного номера.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/FindByIdentifier_48x48.png", UriKind.Relative));
                    // Uses its own event, ButtonFSFindByIdentifierClick, not the free zone one.
                    this.bExecute.Visibility = System.Windows.Visibility.Visible;
                    return;
                }
            }

            // СКЛАД ТАМОЖЕННОГО ТЕРМИНАЛА
            if (sender == listBoxCustomsStore)
            {
                // Same clearing under the lock, leaving the customs store list untouched.
                lockRefreshDetailMethod = true;
                this.listBoxTypicalTasksBuhAndVed.SelectedItem = null;
                this.listBoxTypicalTasksCustomsSpec.SelectedItem = null;
                this.listBoxSTZ.SelectedItem = null;
                this.listBoxFreeStore.SelectedItem = null;
                lockRefreshDetailMethod = false;

                // Прием
                if (this.listBoxCustomsStore.SelectedItem == this.itemCSReceipt)
                {
                    this.textHeader.Text = "Приход в ТС (ИМ-70)";
                    this.textDescription.Text = "Приход остатков на таможенный склад на основе выпущенных режимных деклараций, сохраненных в формате *.xml или *.xd3.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/FSReceipt_48x48.png", UriKind.Relative));
                    // bCreateFromDT_Click raises ButtonCSReceiptNewClick for this item, the same
                    // event bCreateNew_Click uses.
                    this.bCreateFromDT.Visibility = System.Windows.Visibility.Visible;
                    this.bOpenFromDB.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Списание
                if (this.listBoxCustomsStore.SelectedItem == this.itemCSExpense)
                {
                    this.textHeader.Text = "Расход ТС (ИМ-4070, ЭК-3170, ИМ-7070)";
                    this.textDescription.Text = "Подбор и списание оприходованных ранее товаров для выпуска в свободное обращение, реэкспорта или помещения на другой таможенный склад. Имеется возможность списания на основе выпущенной перережимной ДТ или складской справки в формате Excel. Номер ДТ и номер товара по приходу подбирается по идентификатору.";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/FSExpense_48x48.png", UriKind.Relative));
                    // bCreateNew raises ButtonCSExpenseNewClick and bCreateFromDT raises
                    // ButtonCSExpenseFromDTClick.
                    this.bCreateNew.Visibility = System.Windows.Visibility.Visible;
                    this.bCreateFromDT.Visibility = System.Windows.Visibility.Visible;
                    this.bOpenFromDB.Visibility = System.Windows.Visibility.Visible;
                    return;
                }

                // Отчеты
                if (this.listBoxCustomsStore.SelectedItem == this.itemCSReports)
                {
                    this.textHeader.Text = "Отчеты по Таможенному складу";
                    this.textDescription.Text = "Формирование различных отчетов по движениям и остаткам в свободном складе, включая утвержденную приказом форму отчета. ";
                    this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/DALRETRO;component/Images/ReportFS_48x48.png", UriKind.Relative));
                    // bExecute_Click raises ButtonCSReportsClick.
                    this.bExecute.Visibility = System.Windows.Visibility.Visible;
                    return;
                }
            }

            // Reached when the sender's selection matched no branch, such as after being cleared
            // to null. The panel is blanked, and all buttons stay hidden from the reset at the
            // top.
            this.textHeader.Text = string.Empty;
            this.textDescription.Text = string.Empty;
            this.image.Source = null;
        }

        /// <summary>
        /// Each event stands for one task action. The click handlers raise it with this control as
        /// sender and a new EventArgs, and skip it when no handler is attached.
        /// </summary>
        public event EventHandler ButtonCreateDTClick;
        public event EventHandler ButtonCreateGoodsTS;
        public event EventHandler ButtonCreateNomenclatureClick;
        public event EventHandler ButtonCreateExpressDTClick;
        public event EventHandler ButtonCreateVskladGTDFromFileClick;
        public event EventHandler ButtonProductInformationClick;
        public event EventHandler ButtonPurchaseInvoiceNewClick;
        public event EventHandler ButtonPurchaseInvoiceFromDTClick;
        public event EventHandler ButtonExpenseInvoiceNewClick;
        public event EventHandler ButtonExpenseInvoiceFromDTClick;
        public event EventHandler ButtonReportSTZClick;
        public event EventHandler ButtonPurchaseInvoicePTNewClick;
        public event EventHandler ButtonFindByIdentifierClick;
        public event EventHandler ButtonReceiptBalanceNewClick;
        public event EventHandler ButtonReceiptBalanceFromPTClick;
        public event EventHandler ButtonReceipt77NewClick;
        public event EventHandler ButtonFSExpenseNewClick;
        public event EventHandler ButtonFSExpenseFromDTClick;
        public event EventHandler ButtonFSExpenseFromPTClick;
        public event EventHandler ButtonReportFSClick;
        public event EventHandler ButtonFSFindByIdentifierClick;
        public event EventHandler ButtonCSReceiptNewClick;
        public event EventHandler ButtonCSExpenseNewClick;
        public event EventHandler ButtonCSExpenseFromDTClick;
        public event EventHandler ButtonCSReportsClick;
        public event EventHandler ButtonNomenclatureBookClick; //открыть номенклатурный справочник

        //Двойной щелчок по элементу списка задач.
        private void stackItem_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // A ClickCount of 2 marks a double click, so a single click only selects the item.
            if (e.ClickCount == 2)
            {
                // Tool items go through bExecute_Click. bCreateNew_Click is then called in every
                // case. Of the items listed here, only itemExpressDT has a branch there and none
                // in bExecute_Click, so the express specification is created by this second call.
                // Both handlers get null event args and never read them.
                if (this.itemProductInformation.IsSelected
                    || this.itemReportSTZ.IsSelected
                    || this.itemReportFS.IsSelected
                    || this.itemCSReports.IsSelected
                    || this.itemFindByIdentifier.IsSelected
                    || this.itemFSFindByIdentifier.IsSelected
                    || this.itemExpressDT.IsSelected
                    || itemProductInformation2.IsSelected
                    || this.itemNomenclatureBook.IsSelected)
                    bExecute_Click(sender, null);
                bCreateNew_Click(sender, null);
            }
        }

        /// <summary>
        /// Raises the creation event for the selected item. Some branches return and others fall
        /// through. The later checks test different items, so with one item selected only one event
        /// is raised.
        /// </summary>
        private void bCreateNew_Click(object sender, RoutedEventArgs e)
        {
            if (this.itemFormatDT.IsSelected)
            {
                // The null check keeps the handler from invoking an event with no subscribers,
                // which would throw NullReferenceException.
                if (ButtonCreateDTClick != null)
                    ButtonCreateDTClick(this, new EventArgs());
                return;
            }

            if (itemGoodsTS.IsSelected)
            {
                // The item is enabled for everyone, so the package check sits here. Without
                // IsAllowCC a warning box owned by the main window appears and no event is raised.
                if (LicContext.LicenseData.IsAllowCC == false)
                {
                    MessageBox.Show(Application.Current.MainWindow, "Документ доступен в пакете «Sector ВЭД+».", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (ButtonCreateGoodsTS != null)
                    ButtonCreateGoodsTS(this, new EventArgs());
            }

            // This task needs no licence check at this point; the IsAllowDALRETRO flag already decides
            // whether the item is enabled.
            if (itemNomenclature.IsSelected)
                if (ButtonCreateNomenclatureClick != null)
                    ButtonCreateNomenclatureClick(this, new EventArgs());

            // Экспресс ДТ
            if (this.itemExpressDT.IsSelected)
            {
                // The item can be selected with only the IsAllowDALRETRO flag, but creation also needs
                // IsAllowExpressDT.
                if (LicContext.LicenseData.IsAllowExpressDT == false)
                {
                    MessageBox.Show(Application.Current.MainWindow, "Документ доступен в пакете «Эксперт ВЭД+».", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (ButtonCreateExpressDTClick != null)
                    ButtonCreateExpressDTClick(this, new EventArgs());
                return;
            }

            // The three free zone items each raise their own New event and return.
            if (this.itemPurchaseInvoice.IsSelected)
            {
                if (ButtonPurchaseInvoiceNewClick != null)
                    ButtonPurchaseInvoiceNewClick(this, new EventArgs());
                return;
            }

            if (this.itemPurchaseInvoicePT.IsSelected)
            {
                if (ButtonPurchaseInvoicePTNewClick != null)
                    ButtonPurchaseInvoicePTNewClick(this, new EventArgs());
                return;
            }

            if (this.itemExpenseInvoice.IsSelected)
            {
                if (ButtonExpenseInvoiceNewClick != null)
                    ButtonExpenseInvoiceNewClick(this, new EventArgs());
                return;
            }

            // These branches do not return. The remaining checks still run but test other items.
            if (this.itemReceiptBalance.IsSelected)
                if (ButtonReceiptBalanceNewClick != null)
                    ButtonReceiptBalanceNewClick(this, new EventArgs());

            if (this.itemReceipt77.IsSelected)
                if (ButtonReceipt77NewClick != null)
                    ButtonReceipt77NewClick(this, new EventArgs());

            if (this.itemFSExpense.IsSelected)
                if (ButtonFSExpenseNewClick != null)
                    ButtonFSExpenseNewClick(this, new EventArgs());

            if (this.itemCSReceipt.IsSelected)
                if (ButtonCSReceiptNewClick != null)
                    ButtonCSReceiptNewClick(this, new EventArgs());

            if (this.itemCSExpense.IsSelected)
                if (ButtonCSExpenseNewClick != null)
                    ButtonCSExpenseNewClick(this, new EventArgs());

            // Поступление по импорту (ДТ/ГТД)
            if (itemVskladGTD.IsSelected)
            {
                // Same IsAllowCC check as for the goods item.
                if (LicContext.LicenseData.IsAllowCC == false)
                {
                    MessageBox.Show(Application.Current.MainWindow, "Документ доступен в пакете «Sector ВЭД+».", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (ButtonCreateVskladGTDFromFileClick != null)
                    ButtonCreateVskladGTDFromFileClick(this, new EventArgs());
            }
        }

        /// <summary>
        /// Routes the from-declaration button by selected item. Receipt77 and CSReceipt raise their
        /// NewClick events here. RefreshDetail shows only this button and the open button for those
        /// two.
        /// </summary>
        private void bCreateFromDT_Click(object sender, RoutedEventArgs e)
        {
            if (this.itemPurchaseInvoice.IsSelected)
                if (this.ButtonPurchaseInvoiceFromDTClick != null)
                    this.ButtonPurchaseInvoiceFromDTClick(this, new EventArgs());

            if (this.itemExpenseInvoice.IsSelected)
                if (ButtonExpenseInvoiceFromDTClick != null)
                    ButtonExpenseInvoiceFromDTClick(this, new EventArgs());

            if (this.itemReceipt77.IsSelected)
                if (ButtonReceipt77NewClick != null)
                    ButtonReceipt77NewClick(this, new EventArgs());

            if (this.itemFSExpense.IsSelected)
                if (ButtonFSExpenseFromDTClick != null)
                    ButtonFSExpenseFromDTClick(this, new EventArgs());

            if (this.itemCSReceipt.IsSelected)
                if (ButtonCSReceiptNewClick != null)
                    ButtonCSReceiptNewClick(this, new EventArgs());

            if (this.itemCSExpense.IsSelected)
                if (ButtonCSExpenseFromDTClick != null)
                    ButtonCSExpenseFromDTClick(this, new EventArgs());

            if (itemVskladGTD.IsSelected)
                if (ButtonCreateVskladGTDFromFileClick != null)
                    ButtonCreateVskladGTDFromFileClick(this, new EventArgs());
        }

        /// <summary>
        /// Routes bExecute for tool items, with both tariff reference items sharing one event. When
        /// no listed item is selected, nothing is raised.
        /// </summary>
        private void bExecute_Click(object sender, RoutedEventArgs e)
        {
            if (this.itemProductInformation.IsSelected)
            {
                if (ButtonProductInformationClick != null)
                    ButtonProductInformationClick(this, new EventArgs());
                return;
            }

            if (this.itemProductInformation2.IsSelected)
            {
                if (ButtonProductInformationClick != null)
                    ButtonProductInformationClick(this, new EventArgs());
                return;
            }

            if (this.itemNomenclatureBook.IsSelected)
            {
                if (ButtonNomenclatureBookClick != null)
                    ButtonNomenclatureBookClick(this, new EventArgs());
                return;
            }

            if (this.itemReportSTZ.IsSelected)
            {
                if (ButtonReportSTZClick != null)
                    ButtonReportSTZClick(this, new EventArgs());
                return;
            }

            if (this.itemReportFS.IsSelected)
            {
                if (ButtonReportFSClick != null)
                    ButtonReportFSClick(this, new EventArgs());
                return;
            }

            if (this.itemCSReports.IsSelected)
            {
                if (ButtonCSReportsClick != null)
                    ButtonCSReportsClick(this, new EventArgs());
                return;
            }

            if (this.itemFindByIdentifier.IsSelected)
            {
                if (ButtonFindByIdentifierClick != null)
                    ButtonFindByIdentifierClick(this, new EventArgs());
                return;
            }

            if (this.itemFSFindByIdentifier.IsSelected)
            {
                if (ButtonFSFindByIdentifierClick != null)
                    ButtonFSFindByIdentifierClick(this, new EventArgs());
                return;
            }
        }

        /// <summary>
        /// Maps the selected item to a DocType and asks VRibbon to list saved documents of that
        /// type. Report and reference items have no mapping, so docType stays DocType.None, and
        /// RefreshDetail never shows bOpenFromDB for them. itemReceiptBalance maps to FSReceipt and
        /// itemReceipt77 to FSReceipt77.
        /// </summary>
        private void bOpenFromDB_Click(object sender, RoutedEventArgs e)
        {
            DALRETRO.Domain.Enum.DocType docType = DocType.None;
            if (this.itemFormatDT.IsSelected)
                docType = DocType.FormatDTDocument;
            else if (this.itemGoodsTS.IsSelected)
                docType = DocType.GoodsTS;
            else if (this.itemNomenclature.IsSelected)
                docType = DocType.Nomenclature;
            else if (this.itemExpressDT.IsSelected)
                docType = DocType.ExpressDT;
            else if (this.itemPurchaseInvoice.IsSelected)
                docType = DocType.PurchaseInvoice;
            else if (this.itemPurchaseInvoicePT.IsSelected)
                docType = DocType.PurchaseInvoicePT;
            else if (this.itemExpenseInvoice.IsSelected)
                docType = DocType.ExpenseInvoice;
            else if (this.itemReceiptBalance.IsSelected)
                docType = DocType.FSReceipt;
            else if (this.itemReceipt77.IsSelected)
                docType = DocType.FSReceipt77;
            else if (this.itemFSExpense.IsSelected)
                docType = DocType.FSExpense;
            else if (this.itemCSReceipt.IsSelected)
                docType = DocType.CSReceipt;
            else if (this.itemCSExpense.IsSelected)
                docType = DocType.CSExpense;

            // Поступление по импорту (ДТ/ГТД)
            else if (this.itemVskladGTD.IsSelected)
                docType = DocType.VskladGTD;

            this.VRibbon.OpenDocumentsManager(docType);
        }

        // Для MouseWheel
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Доработка Создать (Новый документ) - для возможности просмотра всех элементов
            ScrollViewer scv = sender as ScrollViewer;
            if (scv == null)
                return;
            // Delta is positive when the wheel turns away from the user, commonly 120 per notch.
            // Example: offset 300 with Delta 120 moves to 180, so the view scrolls up. Turning
            // toward the user gives a negative Delta and scrolls down.
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            // Handling the tunneling preview event stops the wheel event from reaching inner
            // scrollable controls such as the list boxes. The whole page then scrolls instead of
            // one list.
            e.Handled = true;
        }

        /// <summary>
        /// Routes the from-list button, which RefreshDetail shows only for itemReceiptBalance and
        /// itemFSExpense.
        /// </summary>
        private void bCreateFromPT_Click(object sender, RoutedEventArgs e)
        {
            if (itemReceiptBalance.IsSelected)
                if (ButtonReceiptBalanceFromPTClick != null)
                    ButtonReceiptBalanceFromPTClick(this, new EventArgs());

            if (itemFSExpense.IsSelected)
                if (ButtonFSExpenseFromPTClick != null)
                    ButtonFSExpenseFromPTClick(this, new EventArgs());
        }

        #endregion
    }
}
