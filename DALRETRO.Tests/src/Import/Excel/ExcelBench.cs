/*
 * Defines an Excel number-format benchmark as a fixed table of cases. Each case pairs a stored
 * value and a format code with the text Excel shows for it. ExpectationFor turns one case into
 * what an import must produce: date text, the shown text, the exact stored number, or a number
 * within a tolerance taken from the shown digits. Workbook writes every case passed to it into a
 * one-sheet fixture, one styled cell per case. The two methods are independent and keep no state
 * between calls. The comma decimal marker in ExcelDecimalSeparator, the ShownNumber pattern and
 * the texts in Cases all assume the same comma-decimal display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace DALRETRO.Tests.Import.Excel
{
    /// <summary>
    /// Test-side contract of the OOXML-sample benchmark: the case table, the per-case expectation and
    /// the workbook fixture built from the cases.
    /// </summary>
    internal static class ExcelBench
    {
        /// <summary>The decimal separator in the text this runner's Excel shows.</summary>
        internal const string ExcelDecimalSeparator = ",";

        /// <summary>Tolerance for a value that must be read exactly: one part in 10^9, never below 1e-9.</summary>
        static double Epsilon(double v)
        {
            // For v = 1234.565 this gives 1.234565e-6, and for any |v| up to 1, such as 0.5, it
            // stays at 1e-9. The check is therefore relative for large values and absolute for
            // small ones.
            return 1e-9 * Math.Max(1, Math.Abs(v));
        }

        /// <summary>What the import of a case must yield: its date text, its shown text, its exact
        /// stored value, or the displayed number within half a unit of its last shown digit.</summary>
        public static BenchExpectation ExpectationFor(BenchCase c)
        {
            // Every branch below starts from this stored double. Only the date branch and the
            // tolerance use it directly.
            double v = c.Stored;
            // Date cases ignore the format code and the Excel text. The serial is turned into a
            // day-first date with the time dropped. For D01 and D03, 45000 and 45000.75 both give
            // "15.03.2023".
            if (c.Expect == BenchExpect.Date)
                return new BenchExpectation
                {
                    Mode = BenchExpectation.Kind.DateText,
                    Text = DateTime.FromOADate(v).ToString("dd.MM.yyyy"),
                };
            // The expectation is the text Excel displayed, unchanged. The H22 rows use this
            // branch, so "000000000123" must come back with its leading zeros.
            if (c.Expect == BenchExpect.Shown)
                return new BenchExpectation { Mode = BenchExpectation.Kind.ShownText, Text = c.ExcelText };
            // The match is taken before the exact or displayed choice because a failed match also
            // forces the exact branch.
            Match m = ShownNumber.Match(c.ExcelText);
            // In these cases the shown digits do not round the stored value. T01 stores 0.5 and
            // shows "12", and N01 stores 0.1234 and shows "12%". Format id 0 (General) and 49
            // ("@") are also treated this way, so N05 must keep 12345678901234567 although
            // "1,23457E+16" is shown.
            bool timing = c.Group == "duration" || c.Group == "time-of-day"
                        || c.NumFmtId == 0 || c.NumFmtId == 49
                        || c.Format.Contains("%") || c.Format.Contains("/");
            // A text with no digit at all, such as the "   -   " that H01a shows for zero, gives
            // no precision to work from, so it too falls back to the exact value.
            bool exact = timing || !m.Success;
            // PrecisionUnknown is set only for the no-digit fallback. The timing cases produce
            // ExactNumber with it left false. Both use the tight Epsilon tolerance around the
            // stored value.
            if (exact)
                return new BenchExpectation
                {
                    Mode = BenchExpectation.Kind.ExactNumber,
                    Tolerance = Epsilon(v),
                    PrecisionUnknown = !timing,
                };
            // Group 1 holds the digits after the comma. For "75,32 kgs" it is "32", giving 2; for
            // "1 234 568" the group is absent, giving 0.
            int fracDigits = m.Groups[1].Success ? m.Groups[1].Value.Length : 0;
            // Group 2 is the signed exponent after E. The invariant parse accepts the sign, so
            // "E+02" gives 2 and "E-04" gives -4. Without an E it is 0.
            int exp = m.Groups[2].Success ? int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
            // The tolerance is half a unit in the last shown digit, plus Epsilon. R01 "-1 234,57"
            // gives 0.005 plus about 1.2e-6. E03 "123,5E+6" gives 0.5 × 10^5 = 50000 plus about
            // 0.12. E04 "-1,23E-04" gives 5e-7 plus 1e-9.
            return new BenchExpectation
            {
                Mode = BenchExpectation.Kind.DisplayedNumber,
                Tolerance = 0.5 * Math.Pow(10, exp - fracDigits) + Epsilon(v),
            };
        }

        /// <summary>One sheet, one cell per case in column A; custom format codes get ids from 164 on.</summary>
        public static XlsxFixture Workbook(BenchCase[] cases)
        {
            // Style index 0 is a plain General entry, so the styles added for the cases start at
            // index 1.
            var wb = new XlsxFixture { CellXfs = new List<XlsxFixture.CellXf> { new XlsxFixture.CellXf { NumFmtId = 0 } } };
            // Every case lands on this single sheet. An empty array yields the sheet with no cells
            // and only the default style.
            XlsxFixture.SheetSpec ws = wb.AddSheet("bench");
            // Ids for custom codes are handed out here in table order. The NumFmtId written in the
            // table for a custom case is not used, so several cases can list the same number, such
            // as 164 on L01 and H01a, without a clash.
            uint nextCustom = 164;
            // Case i goes to row i + 1, so the row order matches the order of the array.
            for (int i = 0; i < cases.Length; i++)
            {
                // Read once here; both the format lookup and the cell write below use this case.
                BenchCase c = cases[i];
                // Built-in cases keep their table id, such as 14 or 46, and add no entry to
                // NumberFormats.
                uint id = c.NumFmtId;
                if (c.Custom)
                {
                    // many cases repeat one code: reuse its id instead of writing duplicate numFmts
                    uint existing = wb.NumberFormats.Where(f => f.Value == c.Format).Select(f => f.Key).FirstOrDefault();
                    // FirstOrDefault on a uint yields 0 when no entry holds this exact code. Ids
                    // allocated here start at 164, so 0 never names one of them.
                    if (existing == 0)
                    {
                        // The first new code gets 164 and the next 165. For example, in a run over
                        // Cases, L01 gets 164 and L02 gets 165. Only an identical string is
                        // reused: H12's "#,##0.00_ " takes the id given to R07. C01's custom
                        // "mm:ss" gets a new id even though T06 uses the built-in id 45 for the
                        // same text.
                        uint cid = nextCustom++;
                        // The code is stored once under its new id, which later equal codes then
                        // find.
                        wb.NumberFormats[cid] = c.Format;
                        existing = cid;
                    }
                    // From here on the built-in and custom paths both end with a single id for the
                    // style.
                    id = existing;
                }
                // A new style entry is added for every case, even when the format repeats. The
                // list grows by one per case, so the index of this entry is always i + 1.
                wb.CellXfs.Add(new XlsxFixture.CellXf { NumFmtId = id });
                // Count - 1 is the style just added. Case 0 goes to A1 with style 1, case 1 to A2
                // with style 2, and so on. Every cell is written as a number, whatever the format;
                // the date cases included.
                ws.Set("A" + (i + 1), c.Value, XlsxFixture.CellKind.Number, (uint)(wb.CellXfs.Count - 1));
            }
            // The caller gets the fixture with its styles, number formats and the single sheet
            // filled in.
            return wb;
        }

        /// <summary>
        /// Group 1 is the fraction after the comma and group 2 is the signed exponent. The integer
        /// part may contain ordinary spaces, no-break spaces or narrow no-break spaces as group
        /// separators. Matching starts at the first digit, so any leading minus, "$" or padding is
        /// skipped. These parts do not affect the tolerance.
        /// </summary>
        static readonly Regex ShownNumber = new Regex(@"\d[\d\u00A0\u202F ]*(?:" + Regex.Escape(",") + @"(\d+))?(?:E([+-]\d+))?"); // digits + this runner's decimal marker

        /// <summary>
        /// Each row lists a case name, the stored value as text, a format id and its code, whether
        /// the code is custom, the expected kind, a group and the text Excel displayed. The harvest
        /// rows come in sets a to d with the values 0, 75.319999999999993, -1234.5678 and 0.004.
        /// Each set puts one format through its positive, negative and zero sections and a value
        /// that rounds to zero. Row order fixes each case's cell and the ids handed to custom
        /// codes.
        /// </summary>
        internal static readonly BenchCase[] Cases = new BenchCase[]
        {
            new BenchCase("L01", "75.32", 164, "0.00\" kgs\"", true, BenchExpect.Number, "literal", "75,32 kgs"),
            new BenchCase("L02", "75.32", 165, "0.000\\m", true, BenchExpect.Number, "literal", "75,320m"),
            new BenchCase("L03", "75.32", 166, "#,##0.00\" sum\";[Red]-#,##0.00\" sum\"", true, BenchExpect.Number, "literal", "75,32 sum"),
            new BenchCase("L04", "-75.32", 166, "#,##0.00\" sum\";[Red]-#,##0.00\" sum\"", true, BenchExpect.Number, "literal", "-75,32 sum"),
            new BenchCase("L05", "75.32", 167, "0.00_m", true, BenchExpect.Number, "literal", "75,32 "),
            new BenchCase("L06", "75.32", 168, "0.00*s", true, BenchExpect.Number, "literal", "75,32sssssssssssssssssssssssss"),
            new BenchCase("L07", "75.32", 169, "[Blue]0.00", true, BenchExpect.Number, "literal", "75,32"),
            new BenchCase("L08", "75.32", 170, "#,##0\" шт.\"", true, BenchExpect.Number, "literal", "75 шт."),
            new BenchCase("T01", "0.5", 171, "[h]", true, BenchExpect.Number, "duration", "12"),
            new BenchCase("T02", "0.5", 172, "[ss].00", true, BenchExpect.Number, "duration", "43200,00"),
            new BenchCase("T03", "0.5", 173, "[h]:mm", true, BenchExpect.Number, "duration", "12:00"),
            new BenchCase("T04", "1.75", 46, "[h]:mm:ss", false, BenchExpect.Number, "duration", "42:00:00"),
            new BenchCase("T05", "0.5", 174, "[mm]:ss", true, BenchExpect.Number, "duration", "720:00"),
            new BenchCase("T06", "0.5", 45, "mm:ss", false, BenchExpect.Number, "time-of-day", "00:00"),
            new BenchCase("T07", "0.5", 20, "h:mm", false, BenchExpect.Number, "time-of-day", "12:00"),
            new BenchCase("T08", "0.0123", 47, "mmss.0", false, BenchExpect.Number, "time-of-day", "17:42,7"),
            new BenchCase("T09", "0.75", 18, "h:mm AM/PM", false, BenchExpect.Number, "time-of-day", "6:00 PM"),
            new BenchCase("D01", "45000", 175, "dd/mm/yyyy", true, BenchExpect.Date, "date", "15.03.2023"),
            new BenchCase("D02", "45000", 176, "[$-419]d mmmm yyyy\" г.\"", true, BenchExpect.Date, "date", "15 Март 2023 г."),
            new BenchCase("D03", "45000.75", 177, "yyyy-mm-dd hh:mm", true, BenchExpect.Date, "date", "2023-03-15 18:00"),
            new BenchCase("D04", "45000", 17, "mmm-yy", false, BenchExpect.Date, "date", "март.23"),
            new BenchCase("D05", "45000", 14, "m/d/yyyy", false, BenchExpect.Date, "date", "15.03.2023"),
            new BenchCase("D06", "45000.5", 22, "m/d/yy h:mm", false, BenchExpect.Date, "date", "15.03.2023 12:00"),
            new BenchCase("D07", "45000", 178, "d.m.yy;@", true, BenchExpect.Date, "date", "15.3.23"),
            new BenchCase("E01", "100", 11, "0.00E+00", false, BenchExpect.Number, "scientific", "1,00E+02"),
            new BenchCase("E02", "104", 179, "0.00000E+00", true, BenchExpect.Number, "scientific", "1,04000E+02"),
            new BenchCase("E03", "123456789", 48, "##0.0E+0", false, BenchExpect.Number, "scientific", "123,5E+6"),
            new BenchCase("E04", "-0.000123", 11, "0.00E+00", false, BenchExpect.Number, "scientific", "-1,23E-04"),
            new BenchCase("R01", "-1234.565", 4, "#,##0.00", false, BenchExpect.Number, "rounding", "-1 234,57"),
            new BenchCase("R02", "2.675", 2, "0.00", false, BenchExpect.Number, "rounding", "2,68"),
            new BenchCase("R03", "0.125", 2, "0.00", false, BenchExpect.Number, "rounding", "0,13"),
            new BenchCase("R04", "-0.5", 1, "0", false, BenchExpect.Number, "rounding", "-1"),
            new BenchCase("R05", "-0.4", 1, "0", false, BenchExpect.Number, "rounding", "0"),
            new BenchCase("R06", "1234567.891", 3, "#,##0", false, BenchExpect.Number, "rounding", "1 234 568"),
            new BenchCase("R07", "75.319999999999993", 180, "#,##0.00_ ", true, BenchExpect.Number, "rounding", "75,32 "),
            new BenchCase("N01", "0.1234", 9, "0%", false, BenchExpect.Number, "other", "12%"),
            new BenchCase("N02", "0.5", 12, "# ?/?", false, BenchExpect.Number, "other", " 1/2"),
            new BenchCase("N03", "75.32", 0, "General", false, BenchExpect.Number, "other", "75,32"),
            new BenchCase("N04", "1E-07", 0, "General", false, BenchExpect.Number, "other", "0,0000001"),
            new BenchCase("N05", "12345678901234567", 0, "General", false, BenchExpect.Number, "other", "1,23457E+16"),
            new BenchCase("N06", "75.32", 49, "@", false, BenchExpect.Number, "other", "75,32"),
            new BenchCase("C01", "0.5", 181, "mm:ss", true, BenchExpect.Number, "time-of-day", "00:00"),
            new BenchCase("C02", "0.5", 182, "h:mm", true, BenchExpect.Number, "time-of-day", "12:00"),
            new BenchCase("C03", "1.75", 183, "[h]:mm:ss", true, BenchExpect.Number, "duration", "42:00:00"),
            new BenchCase("C04", "0.0123", 184, "mmss.0", true, BenchExpect.Number, "time-of-day", "1742,7"),
            new BenchCase("C05", "45000", 185, "mmm-yy", true, BenchExpect.Date, "date", "март-23"),
            new BenchCase("C06", "45000", 186, "m/d/yyyy", true, BenchExpect.Date, "date", "3.15.2023"),
            new BenchCase("C07", "45000.5", 187, "m/d/yy h:mm", true, BenchExpect.Date, "date", "3.15.23 12:00"),
            new BenchCase("C08", "100", 188, "0.00E+00", true, BenchExpect.Number, "scientific", "1,00E+02"),
            new BenchCase("C09", "-0.5", 189, "0", true, BenchExpect.Number, "rounding", "-1"),
            new BenchCase("C10", "0.1234", 190, "0%", true, BenchExpect.Number, "other", "12%"),
            new BenchCase("C11", "0.5", 191, "# ?/?", true, BenchExpect.Number, "other", " 1/2"),
            new BenchCase("H01a", "0", 164, "_ * #,##0.00_ ;_ * \\-#,##0.00_ ;_ * \"-\"??_ ;_ @_ ", true, BenchExpect.Number, "harvest", "                                                           -   "),
            new BenchCase("H01b", "75.319999999999993", 164, "_ * #,##0.00_ ;_ * \\-#,##0.00_ ;_ * \"-\"??_ ;_ @_ ", true, BenchExpect.Number, "harvest", "                                                     75,32 "),
            new BenchCase("H01c", "-1234.5678", 164, "_ * #,##0.00_ ;_ * \\-#,##0.00_ ;_ * \"-\"??_ ;_ @_ ", true, BenchExpect.Number, "harvest", "                                              -1 234,57 "),
            new BenchCase("H01d", "0.004", 164, "_ * #,##0.00_ ;_ * \\-#,##0.00_ ;_ * \"-\"??_ ;_ @_ ", true, BenchExpect.Number, "harvest", "                                                       0,00 "),
            new BenchCase("H02a", "0", 165, "_ * #\\ ##0.00_ ;_ * \\-#\\ ##0.00_ ;_ * \"-\"??_ ;_ @_ ", true, BenchExpect.Number, "harvest", "                                                           -   "),
            new BenchCase("H02b", "75.319999999999993", 165, "_ * #\\ ##0.00_ ;_ * \\-#\\ ##0.00_ ;_ * \"-\"??_ ;_ @_ ", true, BenchExpect.Number, "harvest", "                                                     75,32 "),
            new BenchCase("H02c", "-1234.5678", 165, "_ * #\\ ##0.00_ ;_ * \\-#\\ ##0.00_ ;_ * \"-\"??_ ;_ @_ ", true, BenchExpect.Number, "harvest", "                                              -1 234,57 "),
            new BenchCase("H02d", "0.004", 165, "_ * #\\ ##0.00_ ;_ * \\-#\\ ##0.00_ ;_ * \"-\"??_ ;_ @_ ", true, BenchExpect.Number, "harvest", "                                                       0,00 "),
            new BenchCase("H03a", "0", 166, "_-\"$\"* #,##0.00_-;\\-\"$\"* #,##0.00_-;_-\"$\"* \"-\"??_-;_-@_-", true, BenchExpect.Number, "harvest", " $                                                        -   "),
            new BenchCase("H03b", "75.319999999999993", 166, "_-\"$\"* #,##0.00_-;\\-\"$\"* #,##0.00_-;_-\"$\"* \"-\"??_-;_-@_-", true, BenchExpect.Number, "harvest", " $                                                 75,32 "),
            new BenchCase("H03c", "-1234.5678", 166, "_-\"$\"* #,##0.00_-;\\-\"$\"* #,##0.00_-;_-\"$\"* \"-\"??_-;_-@_-", true, BenchExpect.Number, "harvest", "-$                                            1 234,57 "),
            new BenchCase("H03d", "0.004", 166, "_-\"$\"* #,##0.00_-;\\-\"$\"* #,##0.00_-;_-\"$\"* \"-\"??_-;_-@_-", true, BenchExpect.Number, "harvest", " $                                                    0,00 "),
            new BenchCase("H04a", "0", 167, "_-* #,##0.00\\ _₸_-;\\-* #,##0.00\\ _₸_-;_-* \"-\"??\\ _₸_-;_-@_-", true, BenchExpect.Number, "harvest", "                                                         -     "),
            new BenchCase("H04b", "75.319999999999993", 167, "_-* #,##0.00\\ _₸_-;\\-* #,##0.00\\ _₸_-;_-* \"-\"??\\ _₸_-;_-@_-", true, BenchExpect.Number, "harvest", "                                                   75,32   "),
            new BenchCase("H04c", "-1234.5678", 167, "_-* #,##0.00\\ _₸_-;\\-* #,##0.00\\ _₸_-;_-* \"-\"??\\ _₸_-;_-@_-", true, BenchExpect.Number, "harvest", "-                                            1 234,57   "),
            new BenchCase("H04d", "0.004", 167, "_-* #,##0.00\\ _₸_-;\\-* #,##0.00\\ _₸_-;_-* \"-\"??\\ _₸_-;_-@_-", true, BenchExpect.Number, "harvest", "                                                     0,00   "),
            new BenchCase("H05a", "0", 168, "_-* #,##0.00\\ _₽_-;\\-* #,##0.00\\ _₽_-;_-* \"-\"??\\ _₽_-;_-@_-", true, BenchExpect.Number, "harvest", "                                                         -     "),
            new BenchCase("H05b", "75.319999999999993", 168, "_-* #,##0.00\\ _₽_-;\\-* #,##0.00\\ _₽_-;_-* \"-\"??\\ _₽_-;_-@_-", true, BenchExpect.Number, "harvest", "                                                   75,32   "),
            new BenchCase("H05c", "-1234.5678", 168, "_-* #,##0.00\\ _₽_-;\\-* #,##0.00\\ _₽_-;_-* \"-\"??\\ _₽_-;_-@_-", true, BenchExpect.Number, "harvest", "-                                            1 234,57   "),
            new BenchCase("H05d", "0.004", 168, "_-* #,##0.00\\ _₽_-;\\-* #,##0.00\\ _₽_-;_-* \"-\"??\\ _₽_-;_-@_-", true, BenchExpect.Number, "harvest", "                                                     0,00   "),
            new BenchCase("H06a", "0", 169, "_(\"$\"* #,##0.00_);_(\"$\"* \\(#,##0.00\\);_(\"$\"* \"-\"??_);_(@_)", true, BenchExpect.Number, "harvest", " $                                                        -   "),
            new BenchCase("H06b", "75.319999999999993", 169, "_(\"$\"* #,##0.00_);_(\"$\"* \\(#,##0.00\\);_(\"$\"* \"-\"??_);_(@_)", true, BenchExpect.Number, "harvest", " $                                                 75,32 "),
            new BenchCase("H06c", "-1234.5678", 169, "_(\"$\"* #,##0.00_);_(\"$\"* \\(#,##0.00\\);_(\"$\"* \"-\"??_);_(@_)", true, BenchExpect.Number, "harvest", " $                                          (1 234,57)"),
            new BenchCase("H06d", "0.004", 169, "_(\"$\"* #,##0.00_);_(\"$\"* \\(#,##0.00\\);_(\"$\"* \"-\"??_);_(@_)", true, BenchExpect.Number, "harvest", " $                                                    0,00 "),
            new BenchCase("H07a", "0", 170, "_(\\$* #,##0.00_);_(\\$* \\(#,##0.00\\);_(\\$* \\-??_);_(@_)", true, BenchExpect.Number, "harvest", " $                                                        -   "),
            new BenchCase("H07b", "75.319999999999993", 170, "_(\\$* #,##0.00_);_(\\$* \\(#,##0.00\\);_(\\$* \\-??_);_(@_)", true, BenchExpect.Number, "harvest", " $                                                 75,32 "),
            new BenchCase("H07c", "-1234.5678", 170, "_(\\$* #,##0.00_);_(\\$* \\(#,##0.00\\);_(\\$* \\-??_);_(@_)", true, BenchExpect.Number, "harvest", " $                                          (1 234,57)"),
            new BenchCase("H07d", "0.004", 170, "_(\\$* #,##0.00_);_(\\$* \\(#,##0.00\\);_(\\$* \\-??_);_(@_)", true, BenchExpect.Number, "harvest", " $                                                    0,00 "),
            new BenchCase("H08a", "0", 171, "\"$      \"#,##0_);\"($    \"#,##0\\)", true, BenchExpect.Number, "harvest", "$      0 "),
            new BenchCase("H08b", "75.319999999999993", 171, "\"$      \"#,##0_);\"($    \"#,##0\\)", true, BenchExpect.Number, "harvest", "$      75 "),
            new BenchCase("H08c", "-1234.5678", 171, "\"$      \"#,##0_);\"($    \"#,##0\\)", true, BenchExpect.Number, "harvest", "($    1 235)"),
            new BenchCase("H08d", "0.004", 171, "\"$      \"#,##0_);\"($    \"#,##0\\)", true, BenchExpect.Number, "harvest", "$      0 "),
            new BenchCase("H09a", "45000.75", 172, "[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy", true, BenchExpect.Date, "harvest-date", "среда, 15 март 2023 г."),
            new BenchCase("H10a", "0", 49, "@", false, BenchExpect.Number, "harvest", "0"),
            new BenchCase("H10b", "75.319999999999993", 49, "@", false, BenchExpect.Number, "harvest", "75,32"),
            new BenchCase("H10c", "-1234.5678", 49, "@", false, BenchExpect.Number, "harvest", "-1234,5678"),
            new BenchCase("H10d", "0.004", 49, "@", false, BenchExpect.Number, "harvest", "0,004"),
            new BenchCase("H11a", "0", 173, "#,##0_);* \\(#,##0\\);\\-", true, BenchExpect.Number, "harvest", "-"),
            new BenchCase("H11b", "75.319999999999993", 173, "#,##0_);* \\(#,##0\\);\\-", true, BenchExpect.Number, "harvest", "75 "),
            new BenchCase("H11c", "-1234.5678", 173, "#,##0_);* \\(#,##0\\);\\-", true, BenchExpect.Number, "harvest", "                                                   (1 235)"),
            new BenchCase("H11d", "0.004", 173, "#,##0_);* \\(#,##0\\);\\-", true, BenchExpect.Number, "harvest", "0 "),
            new BenchCase("H12a", "0", 174, "#,##0.00_ ", true, BenchExpect.Number, "harvest", "0,00 "),
            new BenchCase("H12b", "75.319999999999993", 174, "#,##0.00_ ", true, BenchExpect.Number, "harvest", "75,32 "),
            new BenchCase("H12c", "-1234.5678", 174, "#,##0.00_ ", true, BenchExpect.Number, "harvest", "-1 234,57 "),
            new BenchCase("H12d", "0.004", 174, "#,##0.00_ ", true, BenchExpect.Number, "harvest", "0,00 "),
            new BenchCase("H13a", "0", 175, "#,##0.00_);* \\(#,##0.00\\);\\-", true, BenchExpect.Number, "harvest", "-"),
            new BenchCase("H13b", "75.319999999999993", 175, "#,##0.00_);* \\(#,##0.00\\);\\-", true, BenchExpect.Number, "harvest", "75,32 "),
            new BenchCase("H13c", "-1234.5678", 175, "#,##0.00_);* \\(#,##0.00\\);\\-", true, BenchExpect.Number, "harvest", "                                             (1 234,57)"),
            new BenchCase("H13d", "0.004", 175, "#,##0.00_);* \\(#,##0.00\\);\\-", true, BenchExpect.Number, "harvest", "0,00 "),
            new BenchCase("H14a", "0", 176, "#,##0.00_р_.", true, BenchExpect.Number, "harvest", "0,00  "),
            new BenchCase("H14b", "75.319999999999993", 176, "#,##0.00_р_.", true, BenchExpect.Number, "harvest", "75,32  "),
            new BenchCase("H14c", "-1234.5678", 176, "#,##0.00_р_.", true, BenchExpect.Number, "harvest", "-1 234,57  "),
            new BenchCase("H14d", "0.004", 176, "#,##0.00_р_.", true, BenchExpect.Number, "harvest", "0,00  "),
            new BenchCase("H15a", "0", 177, "#,##0.000", true, BenchExpect.Number, "harvest", "0,000"),
            new BenchCase("H15b", "75.319999999999993", 177, "#,##0.000", true, BenchExpect.Number, "harvest", "75,320"),
            new BenchCase("H15c", "-1234.5678", 177, "#,##0.000", true, BenchExpect.Number, "harvest", "-1 234,568"),
            new BenchCase("H15d", "0.004", 177, "#,##0.000", true, BenchExpect.Number, "harvest", "0,004"),
            new BenchCase("H16a", "0", 1, "0", false, BenchExpect.Number, "harvest", "0"),
            new BenchCase("H16b", "75.319999999999993", 1, "0", false, BenchExpect.Number, "harvest", "75"),
            new BenchCase("H16c", "-1234.5678", 1, "0", false, BenchExpect.Number, "harvest", "-1235"),
            new BenchCase("H16d", "0.004", 1, "0", false, BenchExpect.Number, "harvest", "0"),
            new BenchCase("H17a", "0", 178, "0_ ", true, BenchExpect.Number, "harvest", "0 "),
            new BenchCase("H17b", "75.319999999999993", 178, "0_ ", true, BenchExpect.Number, "harvest", "75 "),
            new BenchCase("H17c", "-1234.5678", 178, "0_ ", true, BenchExpect.Number, "harvest", "-1235 "),
            new BenchCase("H17d", "0.004", 178, "0_ ", true, BenchExpect.Number, "harvest", "0 "),
            new BenchCase("H18a", "0", 179, "0.00_);[Red]\\(0.00\\)", true, BenchExpect.Number, "harvest", "0,00 "),
            new BenchCase("H18b", "75.319999999999993", 179, "0.00_);[Red]\\(0.00\\)", true, BenchExpect.Number, "harvest", "75,32 "),
            new BenchCase("H18c", "-1234.5678", 179, "0.00_);[Red]\\(0.00\\)", true, BenchExpect.Number, "harvest", "(1234,57)"),
            new BenchCase("H18d", "0.004", 179, "0.00_);[Red]\\(0.00\\)", true, BenchExpect.Number, "harvest", "0,00 "),
            new BenchCase("H19a", "0", 180, "0.00;[Red]0.00", true, BenchExpect.Number, "harvest", "0,00"),
            new BenchCase("H19b", "75.319999999999993", 180, "0.00;[Red]0.00", true, BenchExpect.Number, "harvest", "75,32"),
            new BenchCase("H19c", "-1234.5678", 180, "0.00;[Red]0.00", true, BenchExpect.Number, "harvest", "1234,57"),
            new BenchCase("H19d", "0.004", 180, "0.00;[Red]0.00", true, BenchExpect.Number, "harvest", "0,00"),
            new BenchCase("H20a", "0", 181, "0.000", true, BenchExpect.Number, "harvest", "0,000"),
            new BenchCase("H20b", "75.319999999999993", 181, "0.000", true, BenchExpect.Number, "harvest", "75,320"),
            new BenchCase("H20c", "-1234.5678", 181, "0.000", true, BenchExpect.Number, "harvest", "-1234,568"),
            new BenchCase("H20d", "0.004", 181, "0.000", true, BenchExpect.Number, "harvest", "0,004"),
            new BenchCase("H21a", "0", 182, "0.00000", true, BenchExpect.Number, "harvest", "0,00000"),
            new BenchCase("H21b", "75.319999999999993", 182, "0.00000", true, BenchExpect.Number, "harvest", "75,32000"),
            new BenchCase("H21c", "-1234.5678", 182, "0.00000", true, BenchExpect.Number, "harvest", "-1234,56780"),
            new BenchCase("H21d", "0.004", 182, "0.00000", true, BenchExpect.Number, "harvest", "0,00400"),
            new BenchCase("H22a", "123", 183, "000000000000", true, BenchExpect.Shown, "harvest-zero-padded", "000000000123"),
            new BenchCase("H22b", "12345678901", 183, "000000000000", true, BenchExpect.Shown, "harvest-zero-padded", "012345678901"),
            new BenchCase("H23a", "45000.75", 184, "dd/mm/yy\\ h:mm;@", true, BenchExpect.Date, "harvest-date", "15.03.23 18:00"),
            new BenchCase("H24a", "0", 0, "General", false, BenchExpect.Number, "harvest", "0"),
            new BenchCase("H24b", "75.319999999999993", 0, "General", false, BenchExpect.Number, "harvest", "75,32"),
            new BenchCase("H24c", "-1234.5678", 0, "General", false, BenchExpect.Number, "harvest", "-1234,5678"),
            new BenchCase("H24d", "0.004", 0, "General", false, BenchExpect.Number, "harvest", "0,004"),
        };
    }
}
