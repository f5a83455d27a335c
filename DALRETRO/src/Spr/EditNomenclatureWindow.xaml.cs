/*
 * Edits one product catalog entry in a modal dialog. The constructor binds most editors to
 * properties of the passed ProductCatalog object and fills the manufacturer text from the
 * manufacturer catalog. The manufacturer can only be changed through the picker dialog, which
 * writes both the name and the ID back to the object. OK trims and checks the manufacturer and
 * identifier, then rejects the entry if a different catalog record already has the same
 * manufacturer ID and article. The window only sets DialogResult, so the caller decides what to do
 * with the edited object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DALRETRO.Domain;
using DALRETRO.Domain.Catalog.Internal;
using DALRETRO.Domain.Models.Catalogs;
using System.Collections.ObjectModel;
using DALRETRO.AppServices;
using DALRETRO.CommonControls;
using DALRETRO.Helpers;


namespace DALRETRO.Spr
{
  using ProductCatalog = DALRETRO.Domain.Models.Catalogs.ProductCatalog;
  /// <summary>
  /// Interaction logic for editNomenclatureWindow.xaml
  /// </summary>
  public partial class EditNomenclatureWindow : DevExpress.Xpf.Core.DXWindow
  {
    // Входной параметр
    private readonly ProductCatalog productCatalog;

    // Признак создания новой номенклатуры
    private bool isNew = false;

    /// <summary>
    /// The manufacturer editor is filled once here and is not bound, so its text changes only in
    /// this constructor and in bManufacturer_Click.
    /// </summary>
    public EditNomenclatureWindow(ProductCatalog productCatalog, bool isNew)
    {
      this.InitializeComponent();
      WindowHelper.SetSmallIcon(this);

      // Саоранить переданные данные
      this.productCatalog = productCatalog;
      this.isNew = isNew;

      // производитель
      if (productCatalog.ManufacturerID.HasValue)
      {
        // Если указан - считаем вывод с кешом
        Manufacturer manufacturer = Context.SessionManager.Catalogs.ManufacturerCatalog.GetManufacturerByID(productCatalog.ManufacturerID.Value);
        // проверим что загрузилось (вдруг на справочнике удалили производителя)
        if (manufacturer != null) { eManufacturer.Text = manufacturer.ManufacturerName.Name; }
      }

      // Индентификатор
      eArticle.MaxLength = 50;
      // Each binding uses the passed object as its Source rather than a DataContext, so every
      // editor reads from productCatalog directly.
      eArticle.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("Article") { Source = productCatalog });

      // ТНВЭД - код ТНВЭД и дата включения в справочник  
      eTnved.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("TnvedCode") { Source = productCatalog });
      // A Binding with no Path hands the whole productCatalog to the TNVED editor, alongside the
      // code bound through EditValue.
      eTnved.SetBinding(VProductCatalogTnvedEdit.ProductProperty, new System.Windows.Data.Binding() { Source = productCatalog });
      TnvedTreeCatalog tnvedTreeCatalog = Context.SessionManager.Catalogs.TnvedTree;
      // Three fresh collections are passed: the 10-digit codes, all codes, and the 10-digit codes
      // from GetAll10Before with today's date, plus this window.
      eTnved.SetParameters(new ObservableCollection<TnvedTree>(tnvedTreeCatalog.GetAll10Ordered()),
                           new ObservableCollection<TnvedTree>(tnvedTreeCatalog.GetAllOrdered()),
                           new ObservableCollection<TnvedTree>(tnvedTreeCatalog.GetAll10Before(DateTime.Today.Date)),
                           this);

      // Доп. код 
      eDopCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("DopCode") { Source = productCatalog });
      // As with TNVED, the additional-code editor gets the whole object through a pathless binding
      // as well as the DopCode value.
      eDopCode.SetBinding(VProductCatalogDopCodeEdit.ProductProperty, new System.Windows.Data.Binding() { Source = productCatalog });
      eDopCode.SetParameters(this);

      // Наименование
      eName.MaxLength = 1000;
      eName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("Name") { Source = productCatalog });

      // Наименование для ДТ
      eGoodyName.MaxLength = 1250;
      eGoodyName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("GoodyName") { Source = productCatalog });

      // Модель
      eModel.MaxLength = 100;
      eModel.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("Model") { Source = productCatalog });

      // Код товарного знака
      eBrand.MaxLength = 50;
      eBrand.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("Brand") { Source = productCatalog });

      // Товарный знак
      eTrademark.MaxLength = 250;
      eTrademark.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("Trademark") { Source = productCatalog });

      // Пользовательские доп. поля 1..5
      vUserFieldsEdit.SetData(Context.GetUserFields(), productCatalog.UserFieldsObject);

      // Артикул для ДТ
      eArticleDT.MaxLength = 255;
      eArticleDT.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding("ArticleDT") { Source = productCatalog });

      // Focus starts on the manufacturer field, the first value that OK requires.
      eManufacturer.Focus();

      // здесь забираем все проперти которые были назначены для всяческих вызовов когах нажимали код ТН ВЭД
      this.Closed += (s, e) => eTnved.UnlinkPropertyChanged();
    }

    #region Кнопки Ок и Отмена
    /// <summary>
    /// Null editor text counts as empty, and surrounding spaces are trimmed before each check.
    /// </summary>
    private void bOK_Click(object sender, RoutedEventArgs e)
    {
      string manufacturer = eManufacturer.Text == null ? string.Empty : eManufacturer.Text.Trim();
      string article = eArticle.Text == null ? string.Empty : eArticle.Text.Trim();

      // Manufacturer is checked before the identifier, so only the first missing field is reported
      // and focused.
      if (manufacturer.Length == 0)
      {
        DevExpress.Xpf.Core.DXMessageBox.Show(this, "Введите производителя.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
        eManufacturer.Focus();
        return;
      }

      if (article.Length == 0)
      {
        DevExpress.Xpf.Core.DXMessageBox.Show(this, "Введите идентификатор.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
        eArticle.Focus();
        return;
      }

      // The lookup uses the stored ManufacturerID, not the typed text, together with the trimmed
      // article.
      ProductCatalog parent = Context.GetProductCatalogContext().GetProductCatalogByKey(productCatalog.ManufacturerID, article);
      // A match on the same record is the entry being edited. For example, editing entry 7 and
      // finding entry 7 passes, while finding entry 9 is rejected.
      if (parent != null)
        if (!parent.ID.Equals(productCatalog.ID))
        {
          DevExpress.Xpf.Core.DXMessageBox.Show(this, "В номенклатурном справочнике уже существует запись с такими производителем и артикулом.", "Внмиание!", MessageBoxButton.OK, MessageBoxImage.Warning);
          eManufacturer.Focus();
          return;
        }

      // Setting DialogResult closes the modal window, and ShowDialog returns true to the caller.
      this.DialogResult = true;
    }

    private void bCancel_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
    }
    #endregion

    /// <summary>
    /// Opening the TNVED catalog is handled entirely by the editor control.
    /// </summary>
    private void bTnved_Click(object sender, RoutedEventArgs e)
    {
      eTnved.OpenTnvedSpr();
    }

    private void bDopCode_Click(object sender, RoutedEventArgs e)
    {
      eDopCode.OpenSpr();
    }

    /// <summary>
    /// The manufacturer catalog opens with both the edit and select panels visible, positioned on
    /// the current manufacturer if one is set.
    /// </summary>
    private void bManufacturer_Click(object sender, RoutedEventArgs e)
    {
      ManufacturersWindow manufacturersWindow = new ManufacturersWindow()
      {
        panelEditButtons = { Visibility = Visibility.Visible },
        panelSelectButtons = { Visibility = Visibility.Visible },
      };

      if (productCatalog.ManufacturerID.HasValue)
        manufacturersWindow.Navigate(productCatalog.ManufacturerID.Value);

      manufacturersWindow.Owner = this;

      bool? result = manufacturersWindow.ShowDialog();
      // Any result other than true, including closing the window, leaves the product unchanged.
      if (result == true)
      {
        Manufacturer manufacturer = manufacturersWindow.SelectedManufacturer;
        // The name, the editor text and the ID are all updated together, so the displayed
        // manufacturer and the ManufacturerID used by the OK duplicate check stay consistent.
        productCatalog.Manufacturer = manufacturer.ManufacturerName.Name;
        eManufacturer.Text = productCatalog.Manufacturer;
        productCatalog.ManufacturerID = manufacturer.ID;
      }
    }

  }
}
