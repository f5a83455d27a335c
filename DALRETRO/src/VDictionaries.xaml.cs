/*
 * Shows a list of catalogs and, for the chosen entry, a header, a description and an icon.
 * Double-clicking an entry or pressing the create button opens the matching catalog window, with
 * OwnerWindow as its owner. The nomenclature window is modeless and kept as a single instance in a
 * field: a repeat request brings the open window to the front instead of creating another. Every
 * other catalog opens as a modal dialog and blocks until it is closed.
 */
using DevExpress.Xpf.Ribbon;
using DALRETRO.Spr;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DALRETRO
{
    /// <summary>
    /// Окно для работы со справочниками и прочей дополнительной информации
    /// </summary>
    public partial class VDictionaries
    {
        public VDictionaries()
        {
            InitializeComponent();
            // Selects the first entry, so the window starts with an item chosen rather than with
            // an empty selection.
            listBox.SelectedIndex = 0;
            Info.LicContext.LicenseDataChanged += LicContext_LicenseDataChanged;
        }

        private void LicContext_LicenseDataChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Окно-владелец для открываемых справочников
        /// </summary>
        public Window OwnerWindow;

        /// <summary>
        /// Окно с номенклатурами (синглтон)
        /// </summary>
        private NomenclatureWindow nomenclatureWindow;

        /// <summary>
        /// Only forwards to RefreshDetail. The sender is passed on but never read there.
        /// </summary>
        private void ListBox_SelectionChanged_1(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            RefreshDetail(sender);
        }

        /// <summary>
        /// Finds the selected entry by comparing listBox.SelectedItem by reference with each named
        /// list item in turn, and fills the header, description and image for the first match.
        /// Images are loaded from relative pack URIs inside the DALRETRO assembly's resources.
        /// </summary>
        private void RefreshDetail(object sender)
        {
            // For example, choosing the manufacturers entry fails this test and the next one, then
            // matches the third branch and shows "Производители" with manufacturer_32x32.png.
            if (listBox.SelectedItem == itemNomenclature)
            {
                textHeader.Text = "Номенклатурный справочник";
                textDescription.Text =
                    "Справочник товаров, заполняемый пользователем. Содержит данные об идентификаторе товара (например, артикул), фирме производителе, код ТНВЭД, наименование товара, а также некоторые пользовательские параметры. \r\nТакже, хранит данные о сопроводительных документах, «привязанных» к товару.\r\n";
                image.Source =
                    new BitmapImage(new Uri(@"/DALRETRO;component/Images/products_catalog_32x32.png", UriKind.Relative));
            }
            else if (listBox.SelectedItem == itemProductDocuments)
            {
                textHeader.Text = "Сопроводительные документы";
                textDescription.Text =
                    "Справочник «Сопроводительные документы» заполняется пользователем. Документы, внесенные в базу, «привязываются» к товарам «Номенклатурного справочника» и, при необходимости, выгружаются в декларацию на товары.";
                image.Source =
                    new BitmapImage(new Uri(@"/DALRETRO;component/Images/product_documents_32x32.png", UriKind.Relative));
            }
            else if (listBox.SelectedItem == itemManufacturers)
            {
                textHeader.Text = "Производители";
                textDescription.Text =
                    "Заполняемый пользователем справочник.\r\nДанные о производителе товара являются обязательными при заполнении «Номенклатурного справочника».";
                image.Source =
                    new BitmapImage(new Uri(@"/DALRETRO;component/Images/manufacturer_32x32.png", UriKind.Relative));
            }
            else if (listBox.SelectedItem == itemCurrency)
            {
                textHeader.Text = "Курсы валют";
                textDescription.Text =
                    "Справочник курсов валют, обновляемый автоматически с сайта Национального банка РК. ";
                image.Source =
                    new BitmapImage(new Uri(@"/DALRETRO;component/Images/currency_32x32.png", UriKind.Relative));
            }
            else if (listBox.SelectedItem == itemTnvedTree)
            {
                textHeader.Text = "ТН ВЭД";
                textDescription.Text =
                    "ТН ВЭД в виде дерева или в виде таблицы. Справочник содержит актуальную информацию на " +
                    "текущий период времени, с возможностью посмотреть устаревшие коды. Интеллектуальный поиск кода по наименованию товара. " +
                    "Вся информация по тарифному и нетарифному регулированию и товарам, входящим в перечень изъятий ВТО. Не редактируется Пользователем.";
                image.Source = new BitmapImage(new Uri(@"/DALRETRO;component/Images/tnved_tree_32x32.png",
                    UriKind.Relative));
            }
            else if (listBox.SelectedItem == itemEnsTruIdentifiers)
            {
                textHeader.Text = "Справочник ЕНС ТРУ";
                textDescription.Text = "Справочник товаров, заполняемый пользователем. Содержит данные об идентификаторе товара, наименовании по ЕНС ТРУ и описании товара. " +
                                       "Используется как помощник при заполнении идентификатора товаров в приходных документах раздела " +
                                       "«Свободный склад (СС/СТЗ)». При использовании с включенной настройкой «Проверять идентификатор в приходе по ЕНС ТРУ» на идентификаторы в приходуемых товарах будет накладываться дополнительный контроль, " +
                                       "который позволит провести документ только в том случае, когда все идентификаторы на приходуемых товарах соответствуют значениям данного справочника.";
                image.Source = new BitmapImage(new Uri(@"/DALRETRO;component/Images/FillIdentifiers_32x32.png",
                    UriKind.Relative));
            }
            else if (listBox.SelectedItem == itemMnrProductCompliance)
            {
                textHeader.Text = "Разрешительные документы (МНР)";
                textDescription.Text = "Справочник товаров, заполняемый пользователем. Хранит данные по МНР и документам для товаров по артикулу. При появлению в документе артикула, который находится в данном справочнике будут заполнены соответствующие поля в документе.";
                // This branch loads a 64x64 image, while every other branch uses a 32x32 one.
                image.Source = new BitmapImage(new Uri(@"/DALRETRO;component/Images/mnr_product_compliance_64x64.png",
                    UriKind.Relative));
            }
            else
            {
                // Reached when nothing is selected or the selection matches none of the known
                // items. All three detail fields are then cleared, so no earlier entry's text
                // stays on screen.
                textHeader.Text = string.Empty;
                textDescription.Text = string.Empty;
                image.Source = null;
            }
        }

        /// <summary>
        /// Treats a double click as a request to open the selected catalog. A single click has
        /// ClickCount 1 and does nothing. A third rapid click reports 3, so it does not open the
        /// window a second time.
        /// </summary>
        private void stackItem_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // Nulls are safe to pass because bCreate_Click never reads its sender or event
                // arguments.
                bCreate_Click(null, null);
            }
        }

        /// <summary>
        /// Chooses the window to open from the IsSelected flags of the list items, checked in the
        /// same order as in RefreshDetail. If no item is selected, no branch matches and nothing
        /// opens.
        /// </summary>
        private void bCreate_Click(object sender, RoutedEventArgs e)
        {
            if (itemNomenclature.IsSelected)
            {
                // The field is non-null only while a nomenclature window is open. The Closed
                // handler resets it to null, so the next request creates a fresh window instead of
                // activating a closed one. Show returns at once, so this window stays usable
                // meanwhile.
                if (nomenclatureWindow == null)
                {
                    nomenclatureWindow = new NomenclatureWindow { Owner = OwnerWindow };
                    nomenclatureWindow.Closed += (s, a) => { nomenclatureWindow = null; };
                    nomenclatureWindow.Show();
                }
                else nomenclatureWindow.Activate();
            }
            else if (itemProductDocuments.IsSelected)
            {
                OpenProductDocumentsWindow();
            }
            else if (itemManufacturers.IsSelected)
            {
                // ShowDialog blocks here until the manufacturers window closes. Each request
                // builds a new window, so no state carries over between openings.
                var w = new ManufacturersWindow { Owner = OwnerWindow };
                w.ShowDialog();
            }
            else if (itemCurrency.IsSelected)
            {
                var w = new CurrencyRatesWindow { Owner = OwnerWindow };
                w.ShowDialog();
            }
            else if (itemTnvedTree.IsSelected)
            {
                // Builds three separate collections for the tree window from the session's
                // TnvedTree catalog: GetAllOrdered, GetAll10Ordered, and GetAll10Before with
                // today's date. Each is copied into its own ObservableCollection, so every opening
                // queries the catalog again.
                var tnvedTreeCatalog = AppServices.Context.SessionManager.Catalogs.TnvedTree;
                var tnved = new System.Collections.ObjectModel.ObservableCollection<Domain.Models.Catalogs.TnvedTree>(tnvedTreeCatalog.GetAllOrdered());
                var tnved10 = new System.Collections.ObjectModel.ObservableCollection<Domain.Models.Catalogs.TnvedTree>(tnvedTreeCatalog.GetAll10Ordered());
                var dateAct = new System.Collections.ObjectModel.ObservableCollection<Domain.Models.Catalogs.TnvedTree>(tnvedTreeCatalog.GetAll10Before(DateTime.Today));

                // The initializer configures the window for browsing only. It collapses the
                // gridButtons panel, sets Date to today, empties both product-info strings, and
                // turns off IsShowProductInfo and IsShowTnvedTree.
                var w = new TnvedWindow(tnved, tnved10, dateAct) {
                    Owner = OwnerWindow,
                    gridButtons = { Visibility = Visibility.Collapsed },
                    Date = DateTime.Today, TnvedForProductInfo = "", ProductNameForProductInfo = "",
                    IsShowProductInfo = false, IsShowTnvedTree = false
                                                         };
                w.ShowDialog();
            }
            else if (itemEnsTruIdentifiers.IsSelected)
            {
                var w = new EnsTruIdentifierWindow { Owner = OwnerWindow };
                w.ShowDialog();
            }
            else if (itemMnrProductCompliance.IsSelected)
            {
                var w = new MnrProductComplianceWindow { Owner = OwnerWindow };
                w.ShowDialog();
            }

        }

        /// <summary>
        /// Opens the accompanying-documents catalog as a modal dialog owned by OwnerWindow.
        /// </summary>
        private void OpenProductDocumentsWindow() 
        {
            // Null is passed as the only constructor argument. Each call creates a new window.
            var w = new ProductDocuments.ProductDocumentsWindow(null) { Owner = OwnerWindow };
            w.ShowDialog();
        }
    }
}
