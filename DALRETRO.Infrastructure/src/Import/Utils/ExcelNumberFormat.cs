using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DALRETRO.Infrastructure.Import.Utils
{
    /// <summary>
    /// Renders a stored cell number as the text the import reads, by the cell's number format:
    /// a date as dd.MM.yyyy; a zero-padded code with its leading zeros; a number with the decimals,
    /// digit grouping (no-break space) and exponent of the format, with a comma decimal
    /// separator. Literal text, colours, fills and padding of the format are left out and the sign
    /// is always kept, so the text stays a number. Times, durations, percents, fractions and
    /// formats without digit placeholders give the stored number itself.
    /// </summary>
    public static class ExcelNumberFormat
    {
        private static readonly NumberFormatInfo Number = new NumberFormatInfo
        {
            NumberDecimalSeparator = ",",
            NumberGroupSeparator = "\u00A0",
            NumberGroupSizes = new[] { 3 },
            NegativeSign = "-",
            PositiveSign = "+"
        };

        /// <summary>Built-in formats (ECMA-376 §18.8.30) that change how a number reads.</summary>
        private static readonly Dictionary<int, string> BuiltIn = new Dictionary<int, string>
        {
            { 0, "General" }, { 1, "0" }, { 2, "0.00" }, { 3, "#,##0" }, { 4, "#,##0.00" },
            { 9, "0%" }, { 10, "0.00%" }, { 11, "0.00E+00" }, { 12, "# ?/?" }, { 13, "# ??/??" },
            { 14, "mm-dd-yy" }, { 15, "d-mmm-yy" }, { 16, "d-mmm" }, { 17, "mmm-yy" },
            { 18, "h:mm AM/PM" }, { 19, "h:mm:ss AM/PM" }, { 20, "h:mm" }, { 21, "h:mm:ss" },
            { 22, "m/d/yy h:mm" }, { 37, "#,##0 ;(#,##0)" }, { 38, "#,##0 ;[Red](#,##0)" },
            { 39, "#,##0.00;(#,##0.00)" }, { 40, "#,##0.00;[Red](#,##0.00)" }, { 45, "mm:ss" },
            { 46, "[h]:mm:ss" }, { 47, "mmss.0" }, { 48, "##0.0E+0" }, { 49, "@" }
        };

        /// <summary>The code of a built-in format id; General for ids without a fixed code.</summary>
        public static string BuiltInCode(int numFmtId)
        {
            string code;
            if (BuiltIn.TryGetValue(numFmtId, out code))
                return code;
            // 27-36 and 50-58 are the East Asian date formats.
            if ((numFmtId >= 27 && numFmtId <= 36) || (numFmtId >= 50 && numFmtId <= 58))
                return "dd.mm.yyyy";
            return "General";
        }

        /// <summary>Whether the format shows a calendar date.</summary>
        public static bool IsDateFormat(string formatCode)
        {
            bool elapsed;
            var body = Body(FirstSection(formatCode ?? string.Empty), out elapsed).Trim().ToLowerInvariant();
            if (body.Length == 0 || body == "general" || body == "@")
                return false;
            bool hasDate, hasTime;
            DateTimeParts(body, out hasDate, out hasTime);
            return hasDate;
        }

        /// <summary>The stored number as a plain number (up to 15 significant digits).</summary>
        public static string General(double value)
        {
            return value.ToString("G15", Number);
        }

        public static string Date(DateTime date)
        {
            return date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>Renders the number by the format code; date1904 shifts serial dates by 1462 days.</summary>
        public static string Format(double value, string formatCode, bool date1904 = false)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return General(value);

            bool elapsed;
            var body = Body(FirstSection(formatCode ?? string.Empty), out elapsed).Trim();
            var lower = body.ToLowerInvariant();
            if (lower.Length == 0 || lower == "general" || lower == "@")
                return General(value);

            bool hasDate, hasTime;
            DateTimeParts(lower, out hasDate, out hasTime);
            if (hasDate)
            {
                var serial = date1904 ? value + 1462 : value;
                // The range DateTime.FromOADate accepts.
                if (serial > -657435.0 && serial < 2958466.0)
                    return Date(DateTime.FromOADate(serial));
                return General(value);
            }
            // Times of day and durations are fractions of a day: the number itself is read.
            if (hasTime || elapsed)
                return General(value);

            if (body.Length > 1 && IsAll(body, '0'))
                return Math.Round(value, MidpointRounding.AwayFromZero).ToString(body, CultureInfo.InvariantCulture);

            var exponent = lower.IndexOf('e');
            if (exponent > 0 && exponent + 1 < lower.Length && (lower[exponent + 1] == '+' || lower[exponent + 1] == '-'))
                return Scientific(value, body.Substring(0, exponent), body.Substring(exponent + 2));

            // Percents and fractions: the stored number is read, not the shown one.
            if (body.IndexOf('%') >= 0 || body.IndexOf('/') >= 0)
                return General(value);

            if (body.IndexOfAny(new[] { '0', '#', '?' }) < 0)
                return General(value);

            return Fixed(value, body);
        }

        private static string Fixed(double value, string body)
        {
            var point = body.IndexOf('.');
            var integerPart = point >= 0 ? body.Substring(0, point) : body;
            var integerZeros = Count(integerPart, '0');
            var grouping = false;
            // A comma between digit placeholders groups thousands; trailing commas are ignored.
            var firstPlaceholder = integerPart.IndexOfAny(new[] { '0', '#', '?' });
            var lastPlaceholder = integerPart.LastIndexOfAny(new[] { '0', '#', '?' });
            if (firstPlaceholder >= 0)
            {
                var comma = integerPart.IndexOf(',', firstPlaceholder);
                grouping = comma >= 0 && comma < lastPlaceholder;
            }

            var net = new StringBuilder();
            net.Append(grouping ? "#,##" : string.Empty);
            net.Append('0', Math.Max(1, integerZeros));
            if (point >= 0)
            {
                var required = 0;
                var optional = 0;
                for (var i = point + 1; i < body.Length && "0#?".IndexOf(body[i]) >= 0; i++)
                {
                    if (body[i] == '0' && optional == 0)
                        required++;
                    else
                        optional++;
                }
                if (required + optional > 0)
                {
                    net.Append('.');
                    net.Append('0', required);
                    net.Append('#', optional);
                }
            }

            return DropNegativeZero(value.ToString(net.ToString(), Number));
        }

        private static string Scientific(double value, string mantissa, string exponentPart)
        {
            var point = mantissa.IndexOf('.');
            var integerPart = point >= 0 ? mantissa.Substring(0, point) : mantissa;
            var integerDigits = Math.Max(1, CountAny(integerPart, "0#?"));
            var engineering = integerPart.IndexOf('#') >= 0 && integerDigits > 1;
            var decimals = 0;
            if (point >= 0)
                for (var i = point + 1; i < mantissa.Length && "0#?".IndexOf(mantissa[i]) >= 0; i++)
                    decimals++;
            var exponentDigits = Math.Max(1, CountAny(exponentPart, "0#?"));

            var exponent = 0;
            var scaled = value;
            if (value != 0)
            {
                var order = (int)Math.Floor(Math.Log10(Math.Abs(value)));
                exponent = engineering
                    ? (int)Math.Floor((double)order / integerDigits) * integerDigits
                    : order - (integerDigits - 1);
                scaled = Math.Round(value / Math.Pow(10, exponent), decimals, MidpointRounding.AwayFromZero);
                // Rounding may carry into one more integer digit: 9,999 becomes 1,00E+01.
                var step = engineering ? integerDigits : 1;
                if (Math.Abs(scaled) >= Math.Pow(10, engineering ? integerDigits : integerDigits))
                {
                    exponent += step;
                    scaled = Math.Round(value / Math.Pow(10, exponent), decimals, MidpointRounding.AwayFromZero);
                }
            }

            var text = scaled.ToString("0" + (decimals > 0 ? "." + new string('0', decimals) : string.Empty), Number);
            return DropNegativeZero(text) + "E" + (exponent < 0 ? "-" : "+")
                   + Math.Abs(exponent).ToString(new string('0', exponentDigits), CultureInfo.InvariantCulture);
        }

        private static string DropNegativeZero(string text)
        {
            if (text.StartsWith("-", StringComparison.Ordinal))
            {
                foreach (var ch in text)
                    if (ch >= '1' && ch <= '9')
                        return text;
                return text.Substring(1);
            }
            return text;
        }

        private static bool IsAll(string text, char ch)
        {
            foreach (var c in text)
                if (c != ch)
                    return false;
            return true;
        }

        private static int Count(string text, char ch)
        {
            var count = 0;
            foreach (var c in text)
                if (c == ch)
                    count++;
            return count;
        }

        private static int CountAny(string text, string chars)
        {
            var count = 0;
            foreach (var c in text)
                if (chars.IndexOf(c) >= 0)
                    count++;
            return count;
        }

        /// <summary>The first section of the code: up to a ";" outside quotes and escapes.</summary>
        private static string FirstSection(string code)
        {
            var inQuotes = false;
            for (var i = 0; i < code.Length; i++)
            {
                if (code[i] == '"')
                    inQuotes = !inQuotes;
                else if (!inQuotes && code[i] == '\\')
                    i++;
                else if (!inQuotes && code[i] == ';')
                    return code.Substring(0, i);
            }
            return code;
        }

        /// <summary>
        /// The code without literals ("..." and \x), padding (_x), fills (*x), bracketed colours,
        /// conditions and locales, and AM/PM markers; [h], [m] and [s] set elapsed.
        /// </summary>
        private static string Body(string code, out bool elapsed)
        {
            elapsed = false;
            var body = new StringBuilder();
            for (var i = 0; i < code.Length; i++)
            {
                var ch = code[i];
                switch (ch)
                {
                    case '"':
                        var close = code.IndexOf('"', i + 1);
                        i = close < 0 ? code.Length : close;
                        break;
                    case '\\':
                    case '_':
                    case '*':
                        i++;
                        break;
                    case '[':
                        var end = code.IndexOf(']', i + 1);
                        var inner = (end < 0 ? code.Substring(i + 1) : code.Substring(i + 1, end - i - 1)).ToLowerInvariant();
                        if (inner.Length > 0 && (IsAll(inner, 'h') || IsAll(inner, 'm') || IsAll(inner, 's')))
                        {
                            elapsed = true;
                            // The letter stays, so "[h]:mm" reads its "mm" as minutes.
                            body.Append(inner[0]);
                        }
                        i = end < 0 ? code.Length : end;
                        break;
                    default:
                        if (string.Compare(code, i, "AM/PM", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
                            i += 4;
                        else if (string.Compare(code, i, "A/P", 0, 3, StringComparison.OrdinalIgnoreCase) == 0)
                            i += 2;
                        else
                            body.Append(ch);
                        break;
                }
            }
            return body.ToString();
        }

        /// <summary>
        /// Finds the date and time parts among the runs of y, d, m, h and s: an "m" run after an
        /// "h" run or before an "s" run is minutes, any other is the month.
        /// </summary>
        private static void DateTimeParts(string lower, out bool hasDate, out bool hasTime)
        {
            hasDate = hasTime = false;
            if (lower == "general")
                return;
            var runs = new List<char>();
            for (var i = 0; i < lower.Length; i++)
            {
                var ch = lower[i];
                if ("ydmhs".IndexOf(ch) < 0)
                    continue;
                while (i + 1 < lower.Length && lower[i + 1] == ch)
                    i++;
                runs.Add(ch);
            }

            for (var i = 0; i < runs.Count; i++)
            {
                var run = runs[i];
                if (run == 'y' || run == 'd')
                    hasDate = true;
                else if (run == 'h' || run == 's')
                    hasTime = true;
                else if ((i > 0 && runs[i - 1] == 'h') || (i + 1 < runs.Count && runs[i + 1] == 's'))
                    hasTime = true;
                else
                    hasDate = true;
            }
        }
    }
}
