/*
 * Holds the text read for one cell with its column and row, and keeps two separate results, key
 * and replace, each made of a state, a message and a value. Setting StrValue reruns the owning
 * ExDataTable's check on the cell. TryConvert is a static helper that reads text as the type of a
 * parameter.
 */
using System;
using System.Data;
using System.Globalization;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.Infrastructure.Vsklad
{
    /// <summary>
    /// One cell of a table imported into a Vsklad document: the text read from the file and,
    /// for each side the column is assigned on (key and replace), the value read from it and the
    /// state of that check.
    /// </summary>
    public class CellDataType
    {
        private string strValue;

        /// <summary>
        /// Writes the field rather than StrValue, so building a cell, as the loader does for each
        /// row, runs no check.
        /// </summary>
        public CellDataType(ExDataColumn column, DataRow row, string value)
        {
            Column = column;
            Row = row;
            strValue = value;
        }

        public ExDataColumn Column { get; private set; }

        public DataRow Row { get; private set; }

        /// <summary>The text of the cell; an edit checks it again.</summary>
        public string StrValue
        {
            get { return strValue; }
            set
            {
                strValue = value;
                // If the column is null or its table is not an ExDataTable, the new text is kept
                // unchecked.
                var table = Column == null ? null : Column.Table as ExDataTable;
                if (table != null)
                    table.ValidateCell(this);
            }
        }

        public ErrortType ErrorKeyType { get; set; }

        public string ErrorKeyContent { get; set; }

        public object KeyValue { get; set; }

        public ErrortType ErrorReplaceType { get; set; }

        public string ErrorReplaceContent { get; set; }

        public object ReplaceValue { get; set; }

        /// <summary>
        /// Reads the text as the type of the parameter; false when it cannot be read. Empty text
        /// gives null.
        /// </summary>
        public static bool TryConvert(string text, ParameterInfo info, out object value)
        {
            value = null;
            // A missing info or parameter type is read as string.
            Type type = info == null || info.ParameterType == null ? typeof(string) : info.ParameterType;
            // Nullable types are unwrapped, so int? is parsed as int.
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            string trimmed = text == null ? string.Empty : text.Trim();
            // A string target takes the trimmed text, even when it is empty, so it never fails.
            if (target == typeof(string))
            {
                value = trimmed;
                return true;
            }
            // For any other type, blank text succeeds with a null value.
            if (trimmed.Length == 0)
                return true;
            // Ordinary and non-breaking spaces are removed and a comma becomes a dot, so "1 234,5"
            // becomes "1234.5".
            string number = trimmed.Replace(" ", string.Empty).Replace('\u00A0'.ToString(), string.Empty).Replace(',', '.');
            if (target == typeof(decimal))
            {
                decimal d;
                // NumberStyles.Number accepts a sign, a decimal point and group separators, but no
                // exponent.
                if (!decimal.TryParse(number, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return false;
                value = d;
                return true;
            }
            if (target == typeof(double))
            {
                double d;
                // NumberStyles.Float accepts an exponent, such as "1.5e3", but no group
                // separators.
                if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return false;
                value = d;
                return true;
            }
            if (target == typeof(int))
            {
                int i;
                // Only whole numbers pass, so "12.0" fails.
                if (!int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    return false;
                value = i;
                return true;
            }
            if (target == typeof(DateTime))
            {
                DateTime date;
                // Dates use the trimmed text, not the number cleanup, and try the ru-RU culture
                // before the invariant one.
                if (!DateTime.TryParse(trimmed, CultureInfo.GetCultureInfo("ru-RU"), DateTimeStyles.None, out date)
                    && !DateTime.TryParse(trimmed, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return false;
                value = date;
                return true;
            }
            if (target == typeof(bool))
            {
                string lower = trimmed.ToLowerInvariant();
                // The comparison ignores case: 1/да/true give true, 0/нет/false give false, and
                // anything else fails.
                if (lower == "1" || lower == "да" || lower == "true")
                    value = true;
                else if (lower == "0" || lower == "нет" || lower == "false")
                    value = false;
                else
                    return false;
                return true;
            }
            // Any other target type cannot be read.
            return false;
        }

        public override string ToString()
        {
            // A null text shows as an empty string.
            return strValue ?? string.Empty;
        }
    }
}
