/*
 * Decides whether the text an importer shows for a spreadsheet cell faithfully renders the stored
 * number under that cell's number format. RuleFor maps a built-in numFmtId, or a custom code from
 * id 164 up via RuleForCode, to a Rule. RuleForCode cuts the code down to its first section and
 * its meaningful body, then sorts it into exact, date, time, zero-padded, scientific or
 * fixed-decimal kinds. Accepts checks dates against dd.MM.yyyy text and zero-padded codes by exact
 * text. For every other kind it parses the shown text and allows the rounding that Tolerance
 * derives from the rule; the test class pins these outcomes with concrete values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;

using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import.Excel;

internal static class NumberDisplayOracle
{
    /// <summary>
    /// Decimals means digits after the point for Decimals and Scientific, but the required text
    /// width for Shown; IntegerDigits and Engineering are only set through Sci and stay 0/false
    /// otherwise.
    /// </summary>
    internal struct Rule
    {
        public RuleKind Kind;
        public int Decimals;
        public int IntegerDigits;
        public bool Engineering;

        /// <summary>
        /// This text goes into the expectation message built by Accepts, so a failed comparison
        /// names the rule it was held to.
        /// </summary>
        public override string ToString() => Kind switch
        {
            RuleKind.Decimals => "Decimals(" + Decimals + ")",
            RuleKind.Scientific => "Scientific(" + IntegerDigits + "." + Decimals + (Engineering ? ",eng" : "") + ")",
            RuleKind.Shown => "Shown(" + Decimals + ")",
            _ => Kind.ToString(),
        };
    }

    internal enum RuleKind
    {
        Exact,
        Decimals,
        Scientific,
        Date,

        /// <summary>ячейка показывает значение ТЕКСТОМ с фиксированной шириной и ВЕДУЩИМИ НУЛЯМИ
        /// (формат 000000000); хранимое значение округляется до целого.</summary>
        Shown,
        Unknown,
    }

    private static Rule Of(RuleKind kind, int decimals = 0) => new() { Kind = kind, Decimals = decimals };

    private static Rule Sci(int integerDigits, int decimals, bool engineering) => new()
    {
        Kind = RuleKind.Scientific,
        IntegerDigits = integerDigits,
        Decimals = decimals,
        Engineering = engineering,
    };

    /// <summary>
    /// A custom code is consulted only when the id is 164 or more and a code was supplied; an id of
    /// 164+ with a null code falls to Unknown, which is checked as an exact number.
    /// </summary>
    public static Rule RuleFor(uint numFmtId, string? customCode) => numFmtId switch
    {
        0 => Of(RuleKind.Exact),
        1 => Of(RuleKind.Decimals, 0),
        2 => Of(RuleKind.Decimals, 2),
        3 => Of(RuleKind.Decimals, 0),
        4 => Of(RuleKind.Decimals, 2),
        9 or 10 or 12 or 13 => Of(RuleKind.Exact), // проценты, дроби — не проверяем
        11 => Sci(1, 2, false),
        14 or 15 or 16 or 17 or 22 => Of(RuleKind.Date),
        // время суток и интервалы — числа в долях дня, сверяются точно
        18 or 19 or 20 or 21 or 45 or 46 or 47 => Of(RuleKind.Exact),
        37 or 38 => Of(RuleKind.Decimals, 0),
        39 or 40 => Of(RuleKind.Decimals, 2),
        48 => Sci(3, 1, true),
        49 => Of(RuleKind.Exact),
        // Встроенные форматы описаны Microsoft Open XML спецификация (§18.8.30). Новый built-in,
        // которого здесь нет, останется Unknown и проверится точным числом — если он округляет,
        // аудит это покажет, а не пропустит.
        _ when numFmtId >= 164 && customCode is not null => RuleForCode(customCode),
        _ => Of(RuleKind.Unknown), // 5–8, 23–36, 41–44, 50–81 — валютные/FE-форматы встроенных ID
    };

    /// <summary>
    /// The order of checks matters: date letters win over time letters, and the all-zeros Shown
    /// test runs before the decimal count, which would otherwise read "000" as Decimals(0).
    /// </summary>
    public static Rule RuleForCode(string formatCode)
    {
        // Only the first section, the one for positive numbers, decides the rule; "#,##0.00_
        // ;[Red]\-#,##0.00\ " is judged by "#,##0.00_ ".
        var firstSection = FirstSection(formatCode);
        // Body drops quoted text, escapes and brackets and reports bracketed [h]/[mm]/[ss]; the
        // result keeps its case for the later checks, and lower is only used for keyword and
        // letter tests.
        var numeric = Body(firstSection, out var elapsed).Trim();
        var lower = numeric.ToLowerInvariant();
        if (lower.Length == 0 || lower == "general" || lower == "@")
        {
            return Of(RuleKind.Exact);
        }

        // For example "dd/mm/yyyy" gives hasDate, while "h:mm" and "mm:ss" give only hasTime.
        DateTimeParts(lower, out var hasDate, out var hasTime);
        if (hasDate)
        {
            return Of(RuleKind.Date);
        }

        // A code with both date and time letters, such as "m/d/yy h:mm", has already returned Date
        // above.
        if (hasTime || elapsed)
        {
            // ВРЕМЯ (16:30) и интервал в часах/минутах/секундах ([h]:mm, [ss].00, mm:ss) — числа,
            // хранимые В ДОЛЯХ ДНЯ; их сверяем как точное число.
            return Of(RuleKind.Exact);
        }

        // 0000000: число выводится как текст с ведущими нулями до ШИРИНЫ КОДА,
        // и сокращённая или сдвинутая строка — потеря данных, её и надо ловить.
        if (numeric.Length > 1 && numeric.All(ch => ch == '0'))
        {
            return Of(RuleKind.Shown, numeric.Length);
        }

        // Scientific only when an e is followed by + or -, and not at position 0. For "0.00E+00":
        // mantissa "0.00", point 1, integer part "0", one digit, two placeholders, giving
        // Sci(1,2,false). For "##0.0E+0": three integer digits and a '#', giving Sci(3,1,true),
        // the same rule as built-in 48.
        var exponent = lower.IndexOf('e');
        if (exponent > 0 && exponent + 1 < lower.Length && (lower[exponent + 1] == '+' || lower[exponent + 1] == '-'))
        {
            var mantissa = numeric.Substring(0, exponent);
            var point = mantissa.IndexOf('.');
            var integerPart = point >= 0 ? mantissa.Substring(0, point) : mantissa;
            var digits = integerPart.Count(ch => "0#?".IndexOf(ch) >= 0);
            return Sci(Math.Max(1, digits), point >= 0 ? Placeholders(mantissa, point) : 0, integerPart.Contains('#') && digits > 1);
        }

        // Dates with '/' have already returned, so a '/' left here marks a fraction such as "#
        // ?/?".
        if (numeric.IndexOfAny("%/".ToCharArray()) >= 0)
        {
            return Of(RuleKind.Exact); // проценты и дроби не несут потерю конечной точности
        }

        // A body with no digit placeholder at all, such as one made only of text, has nothing to
        // round with and stays Unknown.
        if (numeric.IndexOfAny("0#?".ToCharArray()) < 0)
        {
            return Of(RuleKind.Unknown);
        }

        // "#,##0.00" has its point at index 5 and two placeholders after it, so Decimals(2);
        // without a point the format rounds to whole numbers.
        var pointInNumber = numeric.IndexOf('.');
        return Of(RuleKind.Decimals, pointInNumber >= 0 ? Placeholders(numeric, pointInNumber) : 0);
    }

    /// <summary>
    /// Counts only the placeholder characters that directly follow the point and stops at the first
    /// other character; "0.000" gives 3 and "0.00" followed by other text gives 2.
    /// </summary>
    private static int Placeholders(string code, int point)
    {
        var count = 0;
        for (var index = point + 1; index < code.Length && "0#?".IndexOf(code[index]) >= 0; index++)
        {
            count++;
        }
        return count;
    }

    /// <summary>Есть ли в коде части даты/времени (серии y, d, m, h, s).
    /// «m» после «h» или перед «s» — минуты, иначе — месяц (hh:mm ≠ yyyy-mm-dd).</summary>
    private static void DateTimeParts(string lower, out bool hasDate, out bool hasTime)
    {
        // Each run of one letter collapses to one entry first, so "yyyy-mm-dd" becomes y, m, d;
        // the second pass then judges each m by its neighbours in that list.
        hasDate = hasTime = false;
        var runs = new List<char>();
        for (var index = 0; index < lower.Length; index++)
        {
            var ch = lower[index];
            if ("ydmhs".IndexOf(ch) < 0)
            {
                continue;
            }
            while (index + 1 < lower.Length && lower[index + 1] == ch)
            {
                index++;
            }
            runs.Add(ch);
        }

        for (var index = 0; index < runs.Count; index++)
        {
            var run = runs[index];
            if (run is 'y' or 'd')
            {
                hasDate = true;
            }
            else if (run is 'h' or 's')
            {
                hasTime = true;
            }
            else if ((index > 0 && runs[index - 1] == 'h') || (index + 1 < runs.Count && runs[index + 1] == 's'))
            {
                hasTime = true;
            }
            else
            {
                hasDate = true;
            }
        }
    }

    /// <summary>
    /// epsilon is a relative floor of 1e-9 of the value (at least 1e-9), the only slack Exact,
    /// Unknown and Date kinds get. Decimals(0) allows 0.5 plus epsilon, so 12.49 shown as "12"
    /// passes and 12.51 fails. Scientific allows half a unit in the last mantissa place scaled by
    /// the exponent.
    /// </summary>
    public static double Tolerance(Rule rule, double stored)
    {
        var epsilon = 1e-9 * Math.Max(1.0, Math.Abs(stored));
        return rule.Kind switch
        {
            RuleKind.Decimals => 0.5 * Math.Pow(10, -rule.Decimals) + epsilon,
            RuleKind.Scientific => 0.5 * Math.Pow(10, Exponent(rule, stored) - rule.Decimals) + epsilon,
            _ => epsilon,
        };
    }

    /// <summary>
    /// Returns the power of ten of the last integer digit of the mantissa. For 100 under Sci(1,2):
    /// floor(log10 100) = 2, minus 0, so the tolerance is 0.5·10^(2−2) = 0.5. Zero returns 0 early
    /// because Log10(0) is negative infinity.
    /// </summary>
    private static int Exponent(Rule rule, double stored)
    {
        if (stored == 0)
        {
            return 0;
        }

        var exponent = (int)Math.Floor(Math.Log10(Math.Abs(stored)));
        // Engineering rounds the exponent down to a multiple of IntegerDigits: for 1.23456789e8,
        // floor(8/3)·3 = 6, so the tolerance is 0.5·10^(6−1) = 50 000; negative exponents also
        // round down, −4 to −6.
        return rule.Engineering
            ? (int)Math.Floor((double)exponent / rule.IntegerDigits) * rule.IntegerDigits
            : exponent - (rule.IntegerDigits - 1);
    }

    public static bool Accepts(double stored, string? shown, Rule rule, out string expectation)
    {
        switch (rule.Kind)
        {
            case RuleKind.Date:
            {
                // Дату сверяем с каноническим представлением dd.MM.yyyy.
                var date = System.DateTime.FromOADate(stored);
                var canonical = date.ToString("dd.MM.yyyy");
                expectation = "дата " + canonical;
                return shown == canonical;
            }
            case RuleKind.Shown:
            {
                // Rounds half away from zero and pads to the code width: 123 with width 12 gives
                // "000000000123". Any text of another length or with the zeros removed fails the
                // exact string comparison.
                var rounded = Math.Round(stored, MidpointRounding.AwayFromZero);
                var expected = rounded.ToString(new string('0', rule.Decimals), CultureInfo.InvariantCulture);
                expectation = "текст с ведущими нулями '" + expected + "'";
                return shown == expected; // ровно столько, сколько задумано форматом; больше — потеря
            }
            default:
                // Exact and Unknown share this path and so accept only differences within epsilon,
                // which is why "7" is rejected for 7.4172.
                var tolerance = Tolerance(rule, stored);
                expectation = (rule.Kind == RuleKind.Unknown ? "точное число (формат не распознан)" : rule.ToString() + " ±" + tolerance.ToString("G3", CultureInfo.InvariantCulture));
                return Parse(shown, out var value) && Math.Abs(value - stored) <= tolerance;
        }
    }

    /// <summary>
    /// A null shown value is rejected outright. Ordinary and non-breaking spaces, as used for
    /// thousands grouping, are removed before the text is handed to ExcelLoader.GetDouble.
    /// </summary>
    private static bool Parse(string? shown, out double value)
    {
        value = 0;
        return shown is not null && DALRETRO.Infrastructure.Import.ExcelLoader.GetDouble(shown.Replace(" ", "").Replace("\u00A0", ""), out value);
    }

    /// <summary>Первая секция кода — до «;» вне кавычек и экранирования.</summary>
    private static string FirstSection(string code)
    {
        // Quotes toggle a literal region and a backslash outside quotes skips the next character,
        // so an escaped or quoted ';' does not end the section; without a ';' the whole code is
        // returned.
        var inQuotes = false;
        for (var index = 0; index < code.Length; index++)
        {
            if (code[index] == '"')
            {
                inQuotes = !inQuotes;
            }
            else if (code[index] == '\\' && !inQuotes)
            {
                index++;
            }
            else if (code[index] == ';' && !inQuotes)
            {
                return code.Substring(0, index);
            }
        }
        return code;
    }

    /// <summary>Код формата без литералов («…»), экранированных символов (\x), пропусков ширины (_x),
    /// символов заполнения (*x), выражений в скобках и AM/PM — только то, что определяет количество
    /// знаков после запятой, порядок числа и части даты/времени.</summary>
    private static string Body(string code, out bool elapsed)
    {
        // Quoted text and brackets without a closing mark discard the rest of the code. \, _ and *
        // each skip themselves and the next character, so "0.00_ " reduces to "0.00".
        elapsed = false;
        var result = new System.Text.StringBuilder();
        for (var index = 0; index < code.Length; index++)
        {
            var ch = code[index];
            if (ch == '"')
            {
                var close = code.IndexOf('"', index + 1);
                index = close < 0 ? code.Length : close;
                continue;
            }
            if (ch == '\\' || ch == '_' || ch == '*')
            {
                index++;
                continue;
            }
            if (ch == '[')
            {
                var close = code.IndexOf(']', index + 1);
                var inner = (close < 0 ? "" : code.Substring(index + 1, close - index - 1)).ToLowerInvariant();
                // Only a bracket holding one repeated letter from h, m, s counts as elapsed time;
                // "[Red]" and "[$-F800]" are dropped entirely, and "[ss].00" leaves "s.00".
                if (inner.Length > 0 && inner.All(c => c == inner[0]) && "hms".IndexOf(inner[0]) >= 0)
                {
                    elapsed = true; // [h], [mm], [ss] — ИНТЕРВАЛ
                    result.Append(inner[0]); // буква остаётся для разбора даты/времени
                }
                index = close < 0 ? code.Length : close;
                continue;
            }
            // AM/PM и A/P — 12-часовое время: без их удаления «m» из «AM/PM» приняли бы за месяц.
            if (string.Compare(code, index, "AM/PM", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
            {
                index += 4;
                continue;
            }
            if (string.Compare(code, index, "A/P", 0, 3, StringComparison.OrdinalIgnoreCase) == 0)
            {
                index += 2;
                continue;
            }
            result.Append(ch);
        }
        return result.ToString();
    }

    /// <summary>Хранимое значение ячейки разбирается в инвариантной культуре с полной точностью.</summary>
    public static double ParseStored(string raw) =>
        double.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
}

[TestClass]
public class NumberDisplayOracleTests
{
    /// <summary>
    /// Wraps Accepts and discards the expectation text, which only matters in failure messages.
    /// </summary>
    private static bool Accepts(double stored, string? shown, NumberDisplayOracle.Rule rule) =>
        NumberDisplayOracle.Accepts(stored, shown, rule, out _);

    [TestMethod]
    public void TwoDecimalFormat_RejectsLostFraction()
    {
        var rule = NumberDisplayOracle.RuleForCode("#,##0.00");

        Assert.AreEqual(NumberDisplayOracle.RuleKind.Decimals, rule.Kind);
        Assert.AreEqual(2, rule.Decimals);
        // The tests expect both comma and point as the decimal separator in the shown text.
        Assert.IsTrue(Accepts(75.32, "75,32", rule));
        Assert.IsTrue(Accepts(75.32, "75.32", rule));
        Assert.IsFalse(Accepts(75.32, "75", rule), "потеря дробной части");
        Assert.IsFalse(Accepts(75.32, "75,3", rule), "потеря знака");
        Assert.IsFalse(Accepts(75.32, "76", rule));
    }

    [TestMethod]
    public void IntegerFormat_AcceptsRoundingAllowedBySourceFormat()
    {
        // Built-in 3 is Decimals(0), so the tolerance is 0.5 plus the relative epsilon and 12.51
        // lies just outside it.
        var rule = NumberDisplayOracle.RuleFor(3, null);

        Assert.IsTrue(Accepts(12.49, "12", rule));
        Assert.IsFalse(Accepts(12.51, "12", rule));
    }

    [TestMethod]
    public void General_IsExact()
    {
        var rule = NumberDisplayOracle.RuleFor(0, null);

        Assert.AreEqual(NumberDisplayOracle.RuleKind.Exact, rule.Kind);
        // With General the tolerance is only about 1.2e-8 here, so any rounding to fewer digits
        // fails.
        Assert.IsFalse(Accepts(12.49, "12", rule));
        Assert.IsFalse(Accepts(0.49, "0", rule));
        Assert.IsFalse(Accepts(7.4172, "7", rule));
        Assert.IsTrue(Accepts(7.4172, "7,4172", rule));
    }

    [TestMethod]
    public void CustomFormats_AreClassifiedBySourceCode()
    {
        Assert.AreEqual(3, NumberDisplayOracle.RuleForCode("0.000").Decimals);
        // The second section and the escaped characters are ignored; the "00" right after the
        // point gives 2.
        Assert.AreEqual(2, NumberDisplayOracle.RuleForCode("#,##0.00_ ;[Red]\\-#,##0.00\\ ").Decimals);
        Assert.AreEqual(0, NumberDisplayOracle.RuleForCode("#,##0").Decimals);

        // Текст в кавычках — единица измерения, а не число: не портит правило.
        var withUnits = NumberDisplayOracle.RuleForCode("0.00\" kgs\"");
        Assert.AreEqual(NumberDisplayOracle.RuleKind.Decimals, withUnits.Kind);
        Assert.AreEqual(2, withUnits.Decimals);

        Assert.AreEqual(NumberDisplayOracle.RuleKind.Date, NumberDisplayOracle.RuleForCode("dd/mm/yyyy").Kind);
        Assert.AreEqual(NumberDisplayOracle.RuleKind.Exact, NumberDisplayOracle.RuleForCode("General").Kind);
        Assert.AreEqual(NumberDisplayOracle.RuleKind.Exact, NumberDisplayOracle.RuleForCode("@").Kind);
        // A fraction code takes the '/' path and is compared as the stored number.
        Assert.AreEqual(NumberDisplayOracle.RuleKind.Exact, NumberDisplayOracle.RuleForCode("# ?/?").Kind, "дробь — число как хранится");

        Assert.AreEqual(NumberDisplayOracle.RuleKind.Unknown, NumberDisplayOracle.RuleFor(5, null).Kind);
    }

    [TestMethod]
    public void Scientific_ToleranceFollowsMantissaDigitsAndExponent()
    {
        var rule = NumberDisplayOracle.RuleFor(11, null); // 0.00E+00

        // The tolerance is 0.5 at exponent 2, so "1,00E+02" fits while "101,5" (off by 1.5) and
        // "104" do not.
        Assert.IsTrue(Accepts(100, "1,00E+02", rule));
        Assert.IsFalse(Accepts(100, "104", rule), "100 → 104 при 0.00E+00");
        Assert.IsFalse(Accepts(100, "101,5", rule));

        // At −0.000123 the exponent is −4 and the tolerance 0.5e-6, so −1.24E−04, off by 1e-6,
        // fails.
        Assert.IsTrue(Accepts(-0.000123, "-1,23E-04", rule));
        Assert.IsFalse(Accepts(-0.000123, "-1,24E-04", rule));

        var fiveDigits = NumberDisplayOracle.RuleForCode("0.00000E+00");
        Assert.AreEqual(5, fiveDigits.Decimals);
        Assert.IsTrue(Accepts(104, "1,04000E+02", fiveDigits));
        Assert.IsFalse(Accepts(104, "108,16", fiveDigits));
        // Exponent 2 with five decimals gives 0.5·10^−3 = 0.0005, and 104.001 is off by 0.001.
        Assert.IsFalse(Accepts(104, "104,001", fiveDigits), "допуск 0,0005 при порядке 2");

        // Инженерная запись (порядок кратен трём): 123,5E+6 — допуск считается от порядка 10⁶,
        // а не от первой цифры мантиссы.
        var engineering = NumberDisplayOracle.RuleFor(48, null);
        // 123 500 000 is 43 211 from the stored value, inside 50 000; "123,6E+6" is 143 211 away.
        Assert.IsTrue(Accepts(1.23456789e8, "123,5E+6", engineering), "порядок кратен трём: допуск 50 000");
        Assert.IsFalse(Accepts(1.23456789e8, "123,6E+6", engineering));
    }

    [TestMethod]
    public void DurationAndTimeOfDay_AreExactNumbers_CalendarDatesAreDates()
    {
        // Время и интервалы хранятся В ДОЛЯХ ДНЯ и сверяются как точные числа.
        foreach (var code in new[] { "[h]", "[ss].00", "[h]:mm", "[mm]:ss", "mm:ss", "h:mm", "mmss.0", "h:mm AM/PM", "[h]:mm:ss" })
        {
            Assert.AreEqual(NumberDisplayOracle.RuleKind.Exact, NumberDisplayOracle.RuleForCode(code).Kind, code);
        }
        foreach (var numFmtId in new uint[] { 18, 19, 20, 21, 45, 46, 47 })
        {
            Assert.AreEqual(NumberDisplayOracle.RuleKind.Exact, NumberDisplayOracle.RuleFor(numFmtId, null).Kind, "встроенный " + numFmtId);
        }

        // "m/d/yy h:mm" has date letters, so Date wins over time; in the long code the bracket is
        // dropped and the backslashes hide the escaped comma and spaces.
        foreach (var code in new[] { "dd/mm/yyyy", "mmm-yy", "m/d/yy h:mm", "yyyy-mm-dd hh:mm", "[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy", "d.m.yy;@" })
        {
            Assert.AreEqual(NumberDisplayOracle.RuleKind.Date, NumberDisplayOracle.RuleForCode(code).Kind, code);
        }

        // Интервал сверяется как точное число: 0,5 дня принимается только как 0,5.
        var elapsed = NumberDisplayOracle.RuleForCode("[ss].00");
        Assert.IsTrue(Accepts(0.5, "0,5", elapsed));
        // 0.500000003 is off by 3e-9, above the 1e-9 epsilon allowed at this magnitude.
        Assert.IsFalse(Accepts(0.5, "0,500000003", elapsed));
        Assert.IsFalse(Accepts(0.5, "30.12.1899", elapsed));
    }

    [TestMethod]
    public void ZeroPaddedFormat_RequiresLeadingZeros()
    {
        // 0000000000: значение выводится как ТЕКСТ шириной в код.
        var rule = NumberDisplayOracle.RuleForCode("000000000000");

        Assert.AreEqual(NumberDisplayOracle.RuleKind.Shown, rule.Kind);
        Assert.IsTrue(Accepts(123, "000000000123", rule));
        // Eleven digits in a width of 12 gain one leading zero.
        Assert.IsTrue(Accepts(12345678901, "012345678901", rule));

        // Ведущие нули сняты — реальная потеря.
        Assert.IsFalse(Accepts(123, "123", rule));
        // 11-значный код без ведущего нуля — тоже потеря.
        Assert.IsFalse(Accepts(12345678901, "12345678901", rule));
    }

    [TestMethod]
    public void UnknownFormat_IsExact()
    {
        // Неизвестный числовой формат не указывает на разрешённое округление: показанное значение
        // обязано совпадать с хранимым.
        var rule = NumberDisplayOracle.RuleFor(7, null);

        // Unknown keeps only epsilon, so rounding 1234.5 to 1235 is rejected.
        Assert.IsFalse(Accepts(1234.5, "1235", rule));
        Assert.IsTrue(Accepts(1234.5, "1234,5", rule));
    }
}
