using System;
using System.Globalization;
using System.Windows.Data;
using DALRETRO.AppServices;

namespace DALRETRO.Converters
{
    /// <summary>
    /// Сумма в национальной валюте — текст: разряды через пробел, два знака после запятой и
    /// название валюты ("1 024,57 тенге"), независимо от культуры. Не сумма остаётся как есть.
    /// </summary>
    public class DecimalToStringConverter : IValueConverter
    {
        private static readonly NumberFormatInfo AmountFormat = new NumberFormatInfo
        {
            NumberGroupSeparator = " ",
            NumberDecimalSeparator = ",",
            NumberDecimalDigits = 2
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is decimal))
            {
                return value;
            }

            // The national currency follows the program's country, as the currency library does.
            var currency = Context.IsKeyKirgiz ? "сом" : "тенге";
            return ((decimal)value).ToString("N", AmountFormat) + " " + currency;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
