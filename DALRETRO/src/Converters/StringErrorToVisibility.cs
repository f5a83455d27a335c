using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DALRETRO.Converters
{
    /// <summary>
    /// Текст ошибки ячейки — видимость значка ошибки: виден, когда текст не пустой
    /// </summary>
    public class StringErrorToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
