/*
 * Chooses the cell template for the product catalog grid by checking a row's data in a fixed
 * priority order: empty article, empty manufacturer, invalid manufacturer reference, then the
 * catalog state. The first failing check wins, so these validity problems hide the Equal, Add or
 * Different state entirely. For a Different row, the column's ColumnInfo lets a single cell use
 * the equal template when that parameter matches the dictionary. Any state other than these three
 * is passed to the base selector.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.ProductCatalog
{
    /// <summary>
    /// Выбор шаблона ячейки таблицы каталога продуктов.
    /// </summary>
    public class ProductCatalogTemplateSelector : DataTemplateSelector
    {
        // Шаблоны ячеек каталога продуктов
        private DataTemplate equalTemplate;
        private DataTemplate addTemplate;
        private DataTemplate differentTemplate;
        private DataTemplate invalidStatusArticleEmptyTemplate;
        private DataTemplate invalidStatusManufacturerEmptyTemplate;
        private DataTemplate invalidStatusManufacturerSprTemplate;

        /// <summary>
        /// Установка шаблонов ячеек.
        /// </summary>
        public ProductCatalogTemplateSelector(DataTemplate equalTemplate, DataTemplate addTemplate, DataTemplate differentTemplate,
            DataTemplate invalidStatusArticleEmptyTemplate, DataTemplate invalidStatusManufacturerEmptyTemplate, DataTemplate invalidStatusManufacturerSprTemplate)
        {
            // The six templates are stored without checks and returned exactly as given, so a null
            // passed here becomes the template for every cell that reaches that case.
            this.equalTemplate = equalTemplate;
            this.addTemplate = addTemplate;
            this.differentTemplate = differentTemplate;
            this.invalidStatusArticleEmptyTemplate = invalidStatusArticleEmptyTemplate;
            this.invalidStatusManufacturerEmptyTemplate = invalidStatusManufacturerEmptyTemplate;
            this.invalidStatusManufacturerSprTemplate = invalidStatusManufacturerSprTemplate;
        }

        /// <summary>
        /// Выбрать шаблон ячейки таблицы.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Ячейка
            EditGridCellData cell = (EditGridCellData)item;

            // Строка каталога продуктов
            ProductCatalogAggregate productCatalogAggregate = cell.RowData.Row as ProductCatalogAggregate;

            // Данные колонки
            ColumnInfo ci = cell.Column.Tag as ColumnInfo;

            // Артикул не заполнен
            if (productCatalogAggregate.Product.Article == null || productCatalogAggregate.Product.Article.Trim().Length == 0)
                return invalidStatusArticleEmptyTemplate;

            // The manufacturer is checked only after the article, so a row with both fields blank
            // shows the article template. Whitespace-only text such as "  " counts as empty once
            // trimmed.
            if (productCatalogAggregate.Product.Manufacturer == null || productCatalogAggregate.Product.Manufacturer.Trim().Length == 0)
                return invalidStatusManufacturerEmptyTemplate;


            // Статус каталога
            ProductCatalogState status = productCatalogAggregate.State;
            // The manufacturer check comes before any state test, so a row whose state is Equal or
            // Add still shows the invalid-manufacturer template when its manufacturer object is
            // not valid.
            if (!productCatalogAggregate.ManufacturerObject.IsValid)
                return invalidStatusManufacturerSprTemplate;


            // Данные совпадают
            if (status == ProductCatalogState.Equal)
                return equalTemplate;

            // Данных нет в справочнике
            if (status == ProductCatalogState.Add)
                return addTemplate;


            // Значение параметра совпадает со справочником
            if (status == ProductCatalogState.Different && ci != null && productCatalogAggregate.IsEqualParameter(ci.ParameterType, ci.UserFieldName, ci.UserFieldType))
                return equalTemplate;
            
            // Данные отличаются
            if (status == ProductCatalogState.Different)
                return differentTemplate;

            // Остальные состояния
            return base.SelectTemplate(item, container);
        }
    }
}
