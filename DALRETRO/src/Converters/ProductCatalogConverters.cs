/*
 * Converters for the products and catalog grid: two fixed button hints, the visibility of the text
 * compare button, the cell text, and the warning icon and tooltip for a TN VED code or additional
 * code missing from the classifier. The two warning converters share ProductCatalogWarning.Get,
 * which reads the row item and the column from a multi-binding, so the icon and the tooltip text
 * agree. Every ConvertBack throws, so these converters support one-way use only.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Grid;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.ProductCatalog;

namespace DALRETRO.Converters
{
    using CatalogRecord = DALRETRO.Domain.Models.Catalogs.ProductCatalog;

    /// <summary>
    /// Подсказка кнопки ячейки "значение товара — в справочник"
    /// </summary>
    public class GridCellDataDownToHint : IValueConverter
    {
        /// <summary>
        /// The bound value is ignored, so every cell gets the same hint; the same holds for the
        /// hint converter below.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "Перенести значение в номенклатурный справочник";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Подсказка кнопки ячейки "значение справочника — в товар"
    /// </summary>
    public class GridCellDataUpToHint : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "Перенести значение в товар";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Кнопка просмотра и сравнения текста видна у колонок длинного текста (наименования)
    /// </summary>
    public class ProductCatalogCompareButtonVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The column carries its ColumnInfo in Tag. A value that is not a column, or a column
            // without ColumnInfo, gives a null parameter type and therefore a collapsed button.
            // Only the Name and GoodyName columns show the button.
            var parameterType = ((value as ColumnBase)?.Tag as ColumnInfo)?.ParameterType;
            return parameterType == ParameterType.Name || parameterType == ParameterType.GoodyName ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Значение параметра товара или справочника — текст ячейки
    /// </summary>
    public class ProductCatalogObjectToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null becomes an empty string, so the cell shows nothing. Other values use their own
            // ToString, and the culture argument is not applied.
            return value?.ToString() ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Ошибка значения в ячейке товара или справочника: код ТН ВЭД или дополнительный код, которых
    /// нет в классификаторе. Значения: товар (или запись справочника) и колонка.
    /// </summary>
    public class ProductCatalogWarningVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The icon is visible exactly when Get returns a message; Get decides which cases
            // produce one.
            return ProductCatalogWarning.Get(values) == null ? Visibility.Collapsed : Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Текст ошибки значения в ячейке (см. ProductCatalogWarningVisibilityConverter)
    /// </summary>
    public class ProductCatalogStatusToToolTipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the message itself, or null when there is no error, so the tooltip has no
            // content in that case.
            return ProductCatalogWarning.Get(values);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Параметр команды из нескольких привязок: колонка и значение (или данные ячейки)
    /// </summary>
    public class ProductCatalogParametersWrapperConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // ToArray gives the command its own copy of the bound values rather than the array
            // passed to Convert. A null array stays null.
            return values?.ToArray();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shared by the warning visibility and tooltip converters, so both apply the same rule.
    /// </summary>
    internal static class ProductCatalogWarning
    {
        /// <summary>
        /// Текст ошибки или null
        /// </summary>
        public static string Get(object[] values)
        {
            // values[0] is the row item and values[1] is the column. ElementAtOrDefault returns
            // null instead of throwing when the binding supplies fewer values.
            var parameterType = ((values?.ElementAtOrDefault(1) as ColumnBase)?.Tag as ColumnInfo)?.ParameterType;
            var item = values?.ElementAtOrDefault(0);

            string tnvedCode = null, dopCode = null;
            bool hasTnvedTree = false, hasDopCode = false;
            // Products and catalog records are read through the same four members. Only the
            // presence of the tree object and the additional-code object is checked: a null object
            // is treated as the code not being found.
            if (item is Product product)
            {
                tnvedCode = product.TnvedCode;
                hasTnvedTree = product.TnvedTree != null;
                dopCode = product.DopCode;
                hasDopCode = product.TnvedDopCode != null;
            }
            else if (item is CatalogRecord productCatalog)
            {
                tnvedCode = productCatalog.TnvedCode;
                hasTnvedTree = productCatalog.TnvedTree != null;
                dopCode = productCatalog.DopCode;
                hasDopCode = productCatalog.TnvedDopCode != null;
            }
            else
            {
                // Any other row type gets no warning.
                return null;
            }

            // A warning needs all three conditions: the column is the TN VED code column, the code
            // text is not blank, and no TnvedTree is attached. For example, a product with a
            // non-blank TnvedCode and a null TnvedTree warns in the TnvedCode column but not in
            // any other column.
            if (parameterType == ParameterType.TnvedCode && !string.IsNullOrWhiteSpace(tnvedCode) && !hasTnvedTree)
                return "Код ТН ВЭД не найден в классификаторе";
            // The same rule applies to the additional code, checked against TnvedDopCode. A blank
            // code never warns.
            if (parameterType == ParameterType.DopCode && !string.IsNullOrWhiteSpace(dopCode) && !hasDopCode)
                return "Дополнительный код не найден в классификаторе";
            return null;
        }
    }
}
