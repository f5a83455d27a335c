/*
 * Models one product row on the catalog reconciliation screen. The grid's columns tagged with
 * ColumnInfo decide both what is compared and what is copied: visible tagged columns take part,
 * hidden ones are left out. Commands bound to the row and cell buttons add a missing record, copy
 * one cell or a whole row in either direction, show texts, or open the manufacturer catalog. Every
 * change goes through Changed, which recalculates State, raises notifications and asks the owner
 * view to refresh its buttons. Copies toward the catalog check edit permission first and save
 * through the catalog context. Copies toward the product only change the product in memory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using DALRETRO.Helpers;
using DALRETRO.Spr;

namespace DALRETRO.ProductCatalog
{
    using CatalogRecord = DALRETRO.Domain.Models.Catalogs.ProductCatalog;

    /// <summary>
    /// Строка сверки товара документа с номенклатурным справочником: товар, его запись в
    /// справочнике (по артикулу и производителю), состояние сверки и команды кнопок строки и ячеек.
    /// </summary>
    public class ProductCatalogAggregate : INotifyPropertyChanged
    {
        /// <summary>
        /// The grid is read each time the state is calculated, so the result depends on which
        /// columns are visible at that moment.
        /// </summary>
        private readonly GridControl grid;
        private readonly VProductCatalog owner;
        private ProductCatalogState state;
        private Visibility productCatalogVisibility = Visibility.Collapsed;

        /// <summary>
        /// manufacturerObject must not be null. CalcState reads its IsValid whenever the article
        /// and manufacturer are filled in.
        /// </summary>
        public ProductCatalogAggregate(Product product, CatalogRecord productCatalog, ManufacturerObject manufacturerObject, GridControl grid, VProductCatalog owner)
        {
            Product = product;
            ProductCatalog = productCatalog;
            ManufacturerObject = manufacturerObject;
            this.grid = grid;
            this.owner = owner;

            // The cell commands get a GridCellData. CompareText and ShowText get the raw command
            // parameter. The remaining commands ignore their parameter.
            ButtonAddCommand = new DelegateCommand(p => Add());
            ButtonCellDownCommand = new DelegateCommand(p => CellDown(p as GridCellData));
            ButtonCellUpCommand = new DelegateCommand(p => CellUp(p as GridCellData));
            ButtonRowDownCommand = new DelegateCommand(p => RowDown());
            ButtonRowUpCommand = new DelegateCommand(p => RowUp());
            ButtonCompareTextCommand = new DelegateCommand(CompareText);
            ButtonTextCommand = new DelegateCommand(ShowText);
            ButtonSprManufacturerCommand = new DelegateCommand(p => SelectManufacturer());

            // Calculated here so State and DisplayState hold values before the row is first bound.
            CalcState();
        }

        public Product Product { get; }

        /// <summary>
        /// Запись справочника (null — товара в справочнике нет)
        /// </summary>
        public CatalogRecord ProductCatalog { get; set; }

        public ManufacturerObject ManufacturerObject { get; private set; }

        /// <summary>
        /// The setter also raises DisplayState, because the group caption is derived from State.
        /// </summary>
        public ProductCatalogState State
        {
            get => state;
            set
            {
                state = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(DisplayState));
            }
        }

        /// <summary>
        /// Заголовок группы строк по состоянию
        /// </summary>
        public string DisplayState
        {
            get
            {
                // Any other state gets an empty caption.
                switch (State)
                {
                    case ProductCatalogState.Different:
                        return "Данные отличаются от справочника";
                    case ProductCatalogState.Add:
                        return "Нет в справочнике";
                    case ProductCatalogState.Invalid:
                        return "Ошибки";
                    case ProductCatalogState.Equal:
                        return "Соответствуют справочнику";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Видна ли под товаром строка справочника
        /// </summary>
        public Visibility ProductCatalogVisibility
        {
            get => productCatalogVisibility;
            set
            {
                productCatalogVisibility = value;
                OnPropertyChanged();
            }
        }

        public ICommand ButtonAddCommand { get; }
        public ICommand ButtonCellDownCommand { get; }
        public ICommand ButtonCellUpCommand { get; }
        public ICommand ButtonRowDownCommand { get; }
        public ICommand ButtonRowUpCommand { get; }
        public ICommand ButtonCompareTextCommand { get; }
        public ICommand ButtonTextCommand { get; }
        public ICommand ButtonSprManufacturerCommand { get; }

        /// <summary>
        /// Состояние сверки: без артикула, производителя или с производителем не из справочника —
        /// ошибка; без записи в справочнике — добавление; иначе сравниваются параметры видимых колонок.
        /// </summary>
        public void CalcState()
        {
            // Invalid is checked before Add, so a product with no article is an error even when it
            // has no record. Because of short-circuiting, ManufacturerObject.IsValid is read only
            // when both texts are filled in.
            if (string.IsNullOrWhiteSpace(Product.Article) || string.IsNullOrWhiteSpace(Product.Manufacturer) || !ManufacturerObject.IsValid)
                State = ProductCatalogState.Invalid;
            else if (ProductCatalog == null)
                State = ProductCatalogState.Add;
            else
                State = GetColumns(grid).Where(c => c.Visible).Select(c => (ColumnInfo)c.Tag)
                    .All(ci => IsEqualParameter(ci.ParameterType, ci.UserFieldName, ci.UserFieldType))
                    ? ProductCatalogState.Equal
                    : ProductCatalogState.Different;
        }

        /// <summary>
        /// Совпадает ли параметр товара с записью справочника
        /// </summary>
        public bool IsEqualParameter(ParameterType parameterType, string userFieldName, UserColumnType userFieldType)
        {
            // Without a record, no parameter counts as equal.
            if (ProductCatalog == null)
                return false;

            switch (parameterType)
            {
                case ParameterType.UserField:
                    // String user fields are compared as text, with null equal to empty. Other
                    // user field types are left to IsEqualUserField.
                    if (userFieldType == UserColumnType.String)
                        return SameText(UserFieldsHelper.GetData(Product.UserFieldsObject, userFieldName, false) as string,
                            UserFieldsHelper.GetData(ProductCatalog.UserFieldsObject, userFieldName, false) as string);
                    return UserFieldsHelper.IsEqualUserField(Product.UserFieldsObject, ProductCatalog.UserFieldsObject, userFieldName);
                default:
                    // Parameter types that GetText does not list throw an exception here.
                    return SameText(GetProductText(parameterType), GetCatalogText(parameterType));
            }
        }

        /// <summary>
        /// Product and catalog values are passed in the same order, so one switch in GetText serves
        /// both sides.
        /// </summary>
        private string GetProductText(ParameterType parameterType) => GetText(parameterType, Product.Article, Product.Manufacturer, Product.ArticleDT,
            Product.Model, Product.Brand, Product.Trademark, Product.Name, Product.TnvedCode, Product.DopCode, Product.GoodyName);

        private string GetCatalogText(ParameterType parameterType) => GetText(parameterType, ProductCatalog.Article, ProductCatalog.Manufacturer, ProductCatalog.ArticleDT,
            ProductCatalog.Model, ProductCatalog.Brand, ProductCatalog.Trademark, ProductCatalog.Name, ProductCatalog.TnvedCode, ProductCatalog.DopCode, ProductCatalog.GoodyName);

        private static string GetText(ParameterType parameterType, string article, string manufacturer, string articleDT, string model, string brand,
            string trademark, string name, string tnvedCode, string dopCode, string goodyName)
        {
            switch (parameterType)
            {
                case ParameterType.Article: return article;
                case ParameterType.Manufacturer: return manufacturer;
                case ParameterType.ArticleDT: return articleDT;
                case ParameterType.ProductModel: return model;
                case ParameterType.ProductBrand: return brand;
                case ParameterType.Trademark: return trademark;
                case ParameterType.Name: return name;
                case ParameterType.TnvedCode: return tnvedCode;
                case ParameterType.DopCode: return dopCode;
                case ParameterType.GoodyName: return goodyName;
                default: throw new Exception("Неопределен тип параметра.");
            }
        }

        /// <summary>
        /// Пустое значение и отсутствие значения считаются равными
        /// </summary>
        private static bool SameText(string first, string second)
        {
            // The comparison is ordinal and case-sensitive: null equals "", but "abc" does not
            // equal "ABC".
            return string.Equals(first ?? string.Empty, second ?? string.Empty);
        }

        #region Колонки сверки

        private static IEnumerable<GridColumn> GetColumns(GridControl grid)
        {
            // Columns whose Tag is not a ColumnInfo never take part in comparing or copying.
            return grid.Columns.Where(c => c.Tag is ColumnInfo);
        }

        /// <summary>
        /// Колонки, исключённые из синхронизации (скрытые)
        /// </summary>
        public static List<ColumnInfo> GetHiddenColumns(GridControl grid)
        {
            // Hidden tagged columns are the parameters left out of synchronisation.
            return GetColumns(grid).Where(c => !c.Visible).Select(c => (ColumnInfo)c.Tag).ToList();
        }

        public static bool ExistsColumn(GridControl grid, ParameterType parameterType)
        {
            // Checks only that the column exists, visible or not.
            return GetColumns(grid).Any(c => ((ColumnInfo)c.Tag).ParameterType == parameterType);
        }

        /// <summary>
        /// Скопировать в запись справочника данные товара: ключ (артикул, производитель) и параметры
        /// колонок, не исключённых из синхронизации
        /// </summary>
        public static void AssignProductCatalogFromProduct(CatalogRecord productCatalog, Product product, GridControl grid)
        {
            // The key is always copied, even when the Article or Manufacturer column is hidden.
            productCatalog.Article = product.Article;
            productCatalog.Manufacturer = product.Manufacturer;
            // Only visible columns are copied, so hidden parameters keep the record's current
            // values.
            foreach (var columnInfo in GetColumns(grid).Where(c => c.Visible).Select(c => (ColumnInfo)c.Tag))
                CopyToCatalog(columnInfo, product, productCatalog);
        }

        /// <summary>
        /// Скопировать в товар данные записи справочника по колонкам, не исключённым из синхронизации
        /// </summary>
        public static void AssignProductFromProductCatalog(Product product, CatalogRecord productCatalog, GridControl grid)
        {
            // Toward the product the key is never copied; only the visible non-key parameters are.
            foreach (var columnInfo in GetColumns(grid).Where(c => c.Visible).Select(c => (ColumnInfo)c.Tag))
                CopyToProduct(columnInfo, productCatalog, product);
        }

        private static void CopyToCatalog(ColumnInfo columnInfo, Product product, CatalogRecord productCatalog)
        {
            switch (columnInfo.ParameterType)
            {
                case ParameterType.Article:
                case ParameterType.Manufacturer:
                    // The key is copied by the caller; a cell of the key is not copied on its own.
                    break;
                case ParameterType.ArticleDT:
                    productCatalog.ArticleDT = product.ArticleDT;
                    break;
                case ParameterType.ProductModel:
                    productCatalog.Model = product.Model;
                    break;
                case ParameterType.ProductBrand:
                    productCatalog.Brand = product.Brand;
                    break;
                case ParameterType.Trademark:
                    productCatalog.Trademark = product.Trademark;
                    break;
                case ParameterType.Name:
                    productCatalog.Name = product.Name;
                    break;
                // The code is copied together with its tree and unit, so the three values stay
                // consistent in the record.
                case ParameterType.TnvedCode:
                    productCatalog.TnvedTree = product.TnvedTree;
                    productCatalog.TnvedCode = product.TnvedCode;
                    productCatalog.TnvedUnit = product.TnvedUnit;
                    break;
                // The extra code is copied along with TnvedDopCode for the same reason.
                case ParameterType.DopCode:
                    productCatalog.TnvedDopCode = product.TnvedDopCode;
                    productCatalog.DopCode = product.DopCode;
                    break;
                case ParameterType.GoodyName:
                    productCatalog.GoodyName = product.GoodyName;
                    break;
                case ParameterType.UserField:
                    // The user field value is read from the product and written to the record
                    // unchanged.
                    UserFieldsHelper.SetData(productCatalog.UserFieldsObject, columnInfo.UserFieldName,
                        UserFieldsHelper.GetData(product.UserFieldsObject, columnInfo.UserFieldName, false));
                    break;
                default:
                    // An unknown parameter type stops the copy with an exception, and nothing is
                    // saved.
                    throw new Exception("Неопределен тип параметра.");
            }
        }

        private static void CopyToProduct(ColumnInfo columnInfo, CatalogRecord productCatalog, Product product)
        {
            switch (columnInfo.ParameterType)
            {
                // The product's key is never overwritten from the record.
                case ParameterType.Article:
                case ParameterType.Manufacturer:
                    break;
                case ParameterType.ArticleDT:
                    product.ArticleDT = productCatalog.ArticleDT;
                    break;
                case ParameterType.ProductModel:
                    product.Model = productCatalog.Model;
                    break;
                case ParameterType.ProductBrand:
                    product.Brand = productCatalog.Brand;
                    break;
                case ParameterType.Trademark:
                    product.Trademark = productCatalog.Trademark;
                    break;
                case ParameterType.Name:
                    product.Name = productCatalog.Name;
                    break;
                case ParameterType.TnvedCode:
                    product.TnvedTree = productCatalog.TnvedTree;
                    product.TnvedCode = productCatalog.TnvedCode;
                    product.TnvedUnit = productCatalog.TnvedUnit;
                    break;
                case ParameterType.DopCode:
                    product.TnvedDopCode = productCatalog.TnvedDopCode;
                    product.DopCode = productCatalog.DopCode;
                    break;
                case ParameterType.GoodyName:
                    product.GoodyName = productCatalog.GoodyName;
                    break;
                case ParameterType.UserField:
                    UserFieldsHelper.SetData(product.UserFieldsObject, columnInfo.UserFieldName,
                        UserFieldsHelper.GetData(productCatalog.UserFieldsObject, columnInfo.UserFieldName, false));
                    break;
                default:
                    throw new Exception("Неопределен тип параметра.");
            }
        }

        #endregion

        #region Команды

        /// <summary>
        /// The window that holds the owner view; it is null when the view is not in a window.
        /// </summary>
        private Window OwnerWindow => WindowHelper.GetWindow(owner);

        /// <summary>
        /// The catalog context is fetched again on each use instead of being kept.
        /// </summary>
        private static ProductCatalogContext CatalogContext => Context.GetProductCatalogContext();

        /// <summary>
        /// Добавить товар в справочник
        /// </summary>
        private void Add()
        {
            // Without permission to edit the catalog, nothing is created.
            if (!EditSprChecker.CheckAllowEditSpr(OwnerWindow))
                return;

            var productCatalog = new CatalogRecord();
            AssignProductCatalogFromProduct(productCatalog, Product, grid);
            // ManufacturerID comes from the lookup and is null if the manufacturer was not found.
            productCatalog.ManufacturerID = ManufacturerObject.ManufacturerID;
            // The record is saved before it is attached to the row. If the save throws, the row
            // keeps no record and its state does not change.
            CatalogContext.SaveProductCatalog(productCatalog);
            ProductCatalog = productCatalog;
            Product.IsExistsInNomenclature = true;
            Changed();
        }

        /// <summary>
        /// Значение ячейки товара — в справочник
        /// </summary>
        private void CellDown(GridCellData cell)
        {
            // A tagged column and an existing record are required. The permission check comes
            // after these cheap checks.
            if (!(cell?.Column?.Tag is ColumnInfo columnInfo) || ProductCatalog == null)
                return;
            if (!EditSprChecker.CheckAllowEditSpr(OwnerWindow))
                return;

            // Only this one parameter is copied into the record, which is then saved as modified.
            CopyToCatalog(columnInfo, Product, ProductCatalog);
            SaveCatalog();
            Changed();
        }

        /// <summary>
        /// Значение ячейки справочника — в товар
        /// </summary>
        private void CellUp(GridCellData cell)
        {
            // There is no permission check here, because only the product in memory changes.
            if (!(cell?.Column?.Tag is ColumnInfo columnInfo) || ProductCatalog == null)
                return;

            CopyToProduct(columnInfo, ProductCatalog, Product);
            Changed();
        }

        private void RowDown()
        {
            // Thanks to short-circuiting, permission is checked only when a record exists.
            if (ProductCatalog == null || !EditSprChecker.CheckAllowEditSpr(OwnerWindow))
                return;

            // The key and all visible parameters are written into the existing record.
            AssignProductCatalogFromProduct(ProductCatalog, Product, grid);
            SaveCatalog();
            Changed();
        }

        private void RowUp()
        {
            if (ProductCatalog == null)
                return;

            // Nothing is saved here; the change stays on the product until it is saved elsewhere.
            AssignProductFromProductCatalog(Product, ProductCatalog, grid);
            Changed();
        }

        /// <summary>
        /// Текст товара и справочника рядом (параметр — колонка и данные ячейки)
        /// </summary>
        private void CompareText(object parameter)
        {
            var values = parameter as object[];
            // The parameter must be an object[] with a GridColumn first. User fields are excluded
            // because GetText would throw for them.
            if (!((values?.ElementAtOrDefault(0) as GridColumn)?.Tag is ColumnInfo columnInfo) || columnInfo.ParameterType == ParameterType.UserField)
                return;

            // When there is no record, the catalog part is left empty.
            var text = "Товар:" + Environment.NewLine + GetProductText(columnInfo.ParameterType)
                       + Environment.NewLine + Environment.NewLine
                       + "Справочник:" + Environment.NewLine + (ProductCatalog == null ? string.Empty : GetCatalogText(columnInfo.ParameterType));
            new TextWindow(text) { Owner = OwnerWindow }.ShowDialog();
        }

        /// <summary>
        /// Полный текст значения (параметр — колонка и значение)
        /// </summary>
        private void ShowText(object parameter)
        {
            var values = parameter as object[];
            // The second element is the value to show. Without one, the window opens empty.
            new TextWindow(values?.ElementAtOrDefault(1)?.ToString() ?? string.Empty) { Owner = OwnerWindow }.ShowDialog();
        }

        /// <summary>
        /// Справочник производителей, открытый на производителе товара; после него производитель
        /// ищется в справочнике заново.
        /// </summary>
        private void SelectManufacturer()
        {
            // The nested initializer sets Visibility on the window's existing panelManufacturer.
            var window = new ManufacturersWindow
            {
                Owner = OwnerWindow,
                panelManufacturer = { Visibility = Visibility.Visible }
            };
            window.SetOriginalManufacturer(Product.Manufacturer);
            window.ShowDialog();

            // The lookup runs again whatever the dialog result, because the manufacturer catalog
            // may have changed. The property setter is private and raises nothing, so the change
            // is announced by hand.
            ManufacturerObject = new ManufacturerObject(Product.Manufacturer, Context.SessionManager.Catalogs.ManufacturerCatalog.GetManufacturers());
            OnPropertyChanged(nameof(ManufacturerObject));
            Changed();
        }

        private void SaveCatalog()
        {
            // The record is marked Modified before it is saved by its ID.
            ProductCatalog.State = PersistentState.Modified;
            CatalogContext.SaveProductCatalogByID(ProductCatalog);
        }

        private void Changed()
        {
            // The state is recalculated first, so the handlers notified next see the new State.
            CalcState();
            OnPropertyChanged(nameof(ProductCatalog));
            // Tells the owner view that a synchronisation happened and asks it to update its
            // buttons.
            owner.IsSyncDetected = true;
            owner.OnNeedRefreshStateButtons();
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
