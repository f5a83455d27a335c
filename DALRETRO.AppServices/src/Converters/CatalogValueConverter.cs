using System;
using System.Globalization;
using System.Windows.Data;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Значение редактора-списка справочника: элемент справочника <typeparamref name="T"/> или null
    /// (текст, не ставший элементом, значением не считается)
    /// </summary>
    public abstract class CatalogValueConverter<T> : IValueConverter where T : class
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as T;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as T;
        }
    }

    /// <summary>
    /// Страна в редакторе стран
    /// </summary>
    public class CountryValueConveter : CatalogValueConverter<DALRETRO.Domain.Models.Catalogs.Country>
    {
    }

    /// <summary>
    /// Преференция в редакторе преференций
    /// </summary>
    public class PreferenceValueConverter : CatalogValueConverter<DALRETRO.Domain.Models.Catalogs.Preference>
    {
    }

    /// <summary>
    /// Единица измерения в редакторе единиц
    /// </summary>
    public class UnitValueConverter : CatalogValueConverter<DALRETRO.Domain.Models.Catalogs.Unit>
    {
    }
}
