/*
 * Turns simple values into culture-independent text and back, so that files written on one machine
 * read the same on another. ConvertToString writes dates in the round-trip "o" form, booleans as
 * "1"/"0" and numbers with the invariant culture. ConvertFromString reverses this for a target
 * type, unwrapping Nullable<T> first. IsSimpleType tells a caller which property types use this
 * single-value form.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace DALRETRO.Core
{
    /// <summary>
    /// Converts simple values to and from their invariant text form, as stored in XML files and
    /// user-field XML.
    /// </summary>
    public static class Converter
    {
        public static string ConvertToString(object value)
        {
            if (value == null)
                return null;

            switch (value)
            {
                // The cases are tried in order. bool does not implement IFormattable, so it needs
                // its own case to be written as "1"/"0" rather than "True"/"False".
                case string s:
                    return s;
                case DateTime dt:
                    return dt.ToString("o", CultureInfo.InvariantCulture);
                case bool b:
                    return b ? "1" : "0";
                case Enum e:
                    return e.ToString();
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
            }

            return value.ToString();
        }

        public static object ConvertFromString(string value, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            var isNullable = underlying != null || !type.IsValueType;
            var target = underlying ?? type;

            // A string target gets the text back unchanged, null and whitespace included, before
            // any blank-value handling.
            if (target == typeof(string))
                return value;

            // Blank text gives null for Nullable<T> and reference types, and the default value for
            // other value types; an int target gives 0.
            if (string.IsNullOrWhiteSpace(value))
                return isNullable ? null : Activator.CreateInstance(target);

            value = value.Trim();

            if (target == typeof(bool))
            {
                // "1" and "0" are read first to match what ConvertToString writes; other text such
                // as "True" goes to bool.Parse.
                if (value == "1") return true;
                if (value == "0") return false;
                return bool.Parse(value);
            }

            if (target == typeof(decimal))
                return decimal.Parse(value.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture);

            if (target == typeof(double))
                return double.Parse(value.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture);

            if (target == typeof(float))
                return float.Parse(value.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture);

            if (target == typeof(DateTime))
                return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

            if (target == typeof(Guid))
                return Guid.Parse(value);

            if (target.IsEnum)
                return Enum.Parse(target, value);

            if (target == typeof(TimeSpan))
                return TimeSpan.Parse(value, CultureInfo.InvariantCulture);

            // Types not handled above but implementing IConvertible, such as int or long, go
            // through Convert.ChangeType; anything else uses the type's TypeConverter.
            if (typeof(IConvertible).IsAssignableFrom(target))
                return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);

            return TypeDescriptor.GetConverter(target).ConvertFromInvariantString(value);
        }

        /// <summary>
        /// True for the types written as a single text value.
        /// </summary>
        public static bool IsSimpleType(Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            // decimal, DateTime, Guid and TimeSpan are not primitive types, so they are listed
            // separately; Nullable<T> is judged by its T.
            return target.IsPrimitive || target.IsEnum || target == typeof(string) || target == typeof(decimal)
                || target == typeof(DateTime) || target == typeof(Guid) || target == typeof(TimeSpan);
        }
    }
}
