/*
 * Fuzzes the loader with generated workbooks, one per consecutive seed. Generate builds a workbook
 * with random sheets, views, styles, links and cells, and FillSheet records each cell value's kind
 * and number-display rule in GeneratedBook. RunCase loads the bytes and checks the sheet list, the
 * default sheet and the default sheet's grid against what was generated. SameValue compares values
 * through NumberDisplayOracle. Failures are reduced to coordinate-free signatures, and the test
 * keeps the first seed, first details and hit count for each signature.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Infrastructure.Import.Utils;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import.Excel
{
    /// <summary>
    /// Фаззинг валидных, но нестандартных .xlsx. Генератор строит книгу,
    /// ожидаемый лист выбирается по получившейся книге, а для каждого
    /// значения правило вывода числа берётся из генератора —
    /// см. <see cref="NumberDisplayOracle"/>. Режим:
    /// DALRETRO_EXCEL_FUZZ_SEED, DALRETRO_EXCEL_FUZZ_ITERATIONS.
    /// Сигнатура: тип исключения + кадр в коде проекта; для нарушения данных —
    /// виды нарушений без координат.
    /// </summary>
    [TestClass]
    public class ExcelLoaderFuzzTests
    {
        /// <summary>
        /// Returns the fallback when the variable is unset or is not an integer, because
        /// int.TryParse then fails.
        /// </summary>
        private static int EnvInt(string name, int fallback)
        {
            int value;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out value) ? value : fallback;
        }

        [TestMethod]
        [TestCategory("Fuzz")]
        public void GeneratedSpecValidWorkbooks_LoadWithoutLosingText()
        {
            // With the defaults, seeds 10022 through 10321 are run, and the same seeds give the
            // same workbooks on every run.
            var seedFrom = EnvInt("DALRETRO_EXCEL_FUZZ_SEED", 10022);
            var iterations = EnvInt("DALRETRO_EXCEL_FUZZ_ITERATIONS", 300);
            var signatures = new Dictionary<string, Tuple<int, string, int>>();

            for (var n = 0; n < iterations; n++)
            {
                var seed = seedFrom + n;
                string signature, details;
                if (!RunCase(seed, out signature, out details))
                {
                    Tuple<int, string, int> known;
                    // The first failing seed and its details are kept, and later hits only raise
                    // the count. For example, if seeds 10030 and 10041 share a signature, the
                    // entry is (10030, its details, 2).
                    signatures[signature] = signatures.TryGetValue(signature, out known)
                        ? Tuple.Create(known.Item1, known.Item2, known.Item3 + 1)
                        : Tuple.Create(seed, details, 1);
                }
            }

            if (signatures.Count > 0)
            {
                Assert.Fail("Нарушены инварианты загрузчика ({0} сигнатур из {1} прогонов, seed {2}..{3}):\r\n{4}",
                    signatures.Count, iterations, seedFrom, seedFrom + iterations - 1,
                    string.Join("\r\n", signatures.Select(
                        kv => string.Format("[{0}× seed={1}] {2}\r\n    {3}", kv.Value.Item3, kv.Value.Item1, kv.Key, kv.Value.Item2))));
            }
        }

        /// <summary>
        /// Returns false when loading throws or any check fails, with a signature for grouping and
        /// details for the report.
        /// </summary>
        private static bool RunCase(int seed, out string signature, out string details)
        {
            var generated = Generate(new Random(seed));
            signature = null;
            details = null;
            ExcelLoaderHarness.Loaded loaded;
            try
            {
                loaded = ExcelLoaderHarness.Load(generated.Book.ToBytes());
            }
            catch (Exception exception)
            {
                while (exception.InnerException != null) exception = exception.InnerException;
                // Takes the first stack line from the project's own code. Without such a line the
                // frame is empty, and the signature is just the type name.
                var frame = (exception.StackTrace ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim()).FirstOrDefault(s => s.Contains("DALRETRO.")) ?? "";
                var cut = frame.IndexOf(") ", StringComparison.Ordinal);
                signature = exception.GetType().Name + " @ " + (cut > 0 ? frame.Substring(0, cut + 1) : frame);
                details = generated.Features + " :: " + exception.Message;
                return false;
            }
            var failures = new List<string>();

            // Every declared sheet, hidden ones included, must be reported in declaration order.
            var declaredSheets = generated.Book.Sheets.Select(s => s.Name).ToList();
            if (!declaredSheets.SequenceEqual(loaded.Sheets))
            {
                failures.Add("листы: ожидалось [" + string.Join(",", declaredSheets)
                             + "], получено [" + string.Join(",", loaded.Sheets) + "]");
            }

            if (loaded.DefaultSheet != generated.ExpectedDefault.Name)
            {
                failures.Add("лист по умолчанию: ожидался '" + generated.ExpectedDefault.Name
                             + "', получен '" + loaded.DefaultSheet + "'");
            }

            // When the default sheet is wrong, the grid is still checked against the sheet the
            // loader actually chose. A wrong default then yields only the default-sheet failure,
            // not a flood of data failures. An unknown name falls back to the expected sheet.
            var expected = ExcelLoaderHarness.ExpectedGrid(
                loaded.DefaultSheet == generated.ExpectedDefault.Name
                    ? generated.ExpectedDefault
                    : generated.Book.Sheets.FirstOrDefault(s => s.Name == loaded.DefaultSheet) ?? generated.ExpectedDefault);
            var actual = loaded.Grid();

            // Uses KindOf and RuleOf, which find a cell's kind and rule by its text; this works
            // because UniqueText keeps values distinct.
            foreach (var cell in expected)
            {
                string value;
                if (!actual.TryGetValue(cell.Key, out value))
                    failures.Add("потеряно " + cell.Key.Item2 + "[" + cell.Key.Item1 + "]='" + cell.Value + "'");
                else if (!SameValue(cell.Value, value, generated.KindOf(cell.Value), generated.RuleOf(cell.Value)))
                    failures.Add("искажено " + cell.Key.Item2 + "[" + cell.Key.Item1 + "]: '" + cell.Value
                                 + "' → '" + value + "'");
            }
            // Cells present in the loaded grid but never generated are reported as extra.
            foreach (var extra in actual.Keys.Except(expected.Keys))
                failures.Add("лишнее " + extra.Item2 + "[" + extra.Item1 + "]='" + actual[extra] + "'");

            if (failures.Count == 0) return true;

            // Сигнатура без номеров: прогоны одной ошибки дают одну строку.
            signature = "нарушение данных: " + string.Join(" | ",
                failures.Select(p => p.Split(' ')[0] + (p.StartsWith("лист") ? " " + p.Split(':')[0] : "")).Distinct());
            // Only the first four failures go into the details, which keeps one case's report
            // short.
            details = generated.Features + " :: " + string.Join("; ", failures.Take(4));
            return false;
        }

        /// <summary>
        /// Exact equality always passes. Numbers are checked by the oracle against the generator's
        /// rule. Other values fall to a numeric comparison only when they are not shared strings.
        /// </summary>
        private static bool SameValue(string expected, string actual, XlsxFixture.CellKind kind,
            NumberDisplayOracle.Rule rule)
        {
            if (expected == actual) return true;

            // Число ожидается в том виде, какой ему задаёт формат ячейки;
            // правило берётся из генератора, а не из загрузчика.
            if (kind == XlsxFixture.CellKind.Number)
            {
                string why;
                return NumberDisplayOracle.Accepts(NumberDisplayOracle.ParseStored(expected), actual, rule, out why);
            }

            // Инлайн-строка, похожая на число с одним разделителем, сравнивается по значению.
            double a, e;
            // An inline "12.50" read back as "12.5" passes. "1.2.3" splits into three parts and
            // must match exactly, and a shared string is never compared numerically.
            return kind != XlsxFixture.CellKind.SharedString
                && expected.Split(',', '.').Length == 2
                && ExcelLoader.GetDouble(expected, out a) && ExcelLoader.GetDouble(actual, out e)
                && Math.Abs(a - e) < 1e-9;
        }

        // Пользовательские числовые форматы с литералами, единицами, временем
        // и экспонентой; получают номера начиная со 165.
        private static readonly string[] LiteralLetterFormats =
        {
            "0.00\" kgs\"", "0.000\\m", "#,##0.00\" sum\";[Red]-#,##0.00\" sum\"",
            // «_m» — отступ шириной буквы, а не сама буква.
            "0.00_m",
            // Форматы времени и экспоненты: буквы в них — коды формата, а не текст.
            "[h]:mm", "mm:ss", "h:mm AM/PM", "[ss].00", "0.00E+00", "##0.0E+0", "0.00000E+00"
        };

        /// <summary>
        /// Names with spaces, an ampersand, parentheses, an apostrophe and CJK characters. Because
        /// all entries are distinct, the shuffled pick never gives two sheets the same name.
        /// </summary>
        private static readonly string[] SheetNamePool =
        {
            "Лист1", "Sheet1", "Инвойс", "Упаковочный лист", "PL & CI",
            "Спецификация (2)", "数据", "Tab 'A'", "Итог", "ДТ_47", "Weights-Places"
        };

        /// <summary>
        /// Mixes Cyrillic, Latin, digits, punctuation, XML-special characters, Kazakh letters and
        /// CJK. The run of spaces makes spaces more likely in generated text.
        /// </summary>
        private static readonly string Alphabet =
            "абвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ" +
            "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789" +
            "      .,;:-_/\\()[]{}%№#+*=<>&\"'!?" +
            "ӘәҒғҚқҢңӨөҰұҮүҺһІі中文字";

        /// <summary>
        /// Produces 1 to 23 characters from Alphabet. A whitespace-only result gets an "x" prefix,
        /// so every value has at least one visible character.
        /// </summary>
        private static string RandomText(Random rnd)
        {
            var builder = new StringBuilder();
            var length = rnd.Next(1, 24);
            for (var i = 0; i < length; i++) builder.Append(Alphabet[rnd.Next(Alphabet.Length)]);
            if (rnd.Next(20) == 0) builder.Append("📦");   // суррогатная пара
            var text = builder.ToString();
            return text.Trim().Length == 0 ? "x" + text : text;
        }

        /// <summary>
        /// Holds the generated workbook together with what the checks need. Kinds and Rules are
        /// keyed by cell text, so each text must occur only once in the whole workbook.
        /// </summary>
        private sealed class GeneratedBook
        {
            public XlsxFixture Book;
            public XlsxFixture.SheetSpec ExpectedDefault;
            public readonly Dictionary<string, XlsxFixture.CellKind> Kinds = new Dictionary<string, XlsxFixture.CellKind>();
            // Правило для каждого значения выводится из числового формата его
            // ячейки в этой же книге — ключ тот же, что у Kinds.
            public readonly Dictionary<string, NumberDisplayOracle.Rule> Rules = new Dictionary<string, NumberDisplayOracle.Rule>();
            public string Features;

            public NumberDisplayOracle.Rule RuleOf(string text)
            {
                NumberDisplayOracle.Rule rule;
                // An unknown text gets the rule for format 0 with no format code.
                return Rules.TryGetValue(text, out rule) ? rule : NumberDisplayOracle.RuleFor(0u, null);
            }

            public XlsxFixture.CellKind KindOf(string text)
            {
                XlsxFixture.CellKind kind;
                // An unknown text counts as a shared string, which leaves SameValue only exact
                // equality.
                return Kinds.TryGetValue(text, out kind) ? kind : XlsxFixture.CellKind.SharedString;
            }
        }

        private static GeneratedBook Generate(Random rnd)
        {
            var book = new XlsxFixture();
            var generated = new GeneratedBook { Book = book };
            var features = new List<string>();

            // One to four sheets, with names shuffled by random sort keys.
            var sheetCount = rnd.Next(1, 5);
            foreach (var name in SheetNamePool.OrderBy(_ => rnd.Next()).Take(sheetCount))
            {
                // Единственный лист не скрывается.
                book.AddSheet(name).Hidden = sheetCount > 1 && rnd.Next(6) == 0;
            }

            // workbookViews опускаются примерно в трети случаев.
            book.WithBookViews = rnd.Next(10) < 7;
            if (!book.WithBookViews) features.Add("noBookViews");

            // Активный лист бывает и за счётным диапазоном — загрузчик обязан
            // откатиться к первому.
            var tabPick = rnd.Next(4);
            // A quarter of cases give null, a quarter an index at or past the end, and half a
            // valid index. With 3 sheets, pick 1 gives 3 or 4, so the expected default falls back
            // to the first sheet.
            book.ActiveTab = tabPick == 0
                ? (uint?)null
                : (tabPick == 1 ? (uint?)(sheetCount + rnd.Next(0, 2)) : (uint?)rnd.Next(sheetCount));
            features.Add("activeTab=" + (book.ActiveTab.HasValue ? book.ActiveTab.Value.ToString() : "null") + "/" + sheetCount);

            // r= и индекс строки опускаются независимо:
            // без них ссылки выводятся координатами из порядка элементов.
            book.OmitCellReferences = rnd.Next(8) == 0;
            book.OmitRowIndexes = rnd.Next(8) == 0;
            if (book.OmitCellReferences) features.Add("noCellRef");
            if (book.OmitRowIndexes) features.Add("noRowIndex");

            // Без styles.xml стили не заявлены вовсе — покрываются оба варианта.
            if (rnd.Next(10) < 6)
            {
                // Style index 0 always has format 0. Up to three more entries get no id, built-in
                // 49, custom 164, 0 again, or one of the literal-letter ids.
                book.CellXfs = new List<XlsxFixture.CellXf> { new XlsxFixture.CellXf { NumFmtId = 0 } };
                var extra = rnd.Next(0, 4);
                for (var i = 0; i < extra; i++)
                {
                    var pick = rnd.Next(5);
                    book.CellXfs.Add(new XlsxFixture.CellXf
                    {
                        NumFmtId = pick == 0 ? (uint?)null : (pick == 1 ? (uint?)49 : (pick == 2 ? (uint?)164 : (pick == 3 ? (uint?)0 : (uint?)(165 + rnd.Next(LiteralLetterFormats.Length)))))
                    });
                }
                // A custom format is registered only when some style uses its id, so ids 164 and
                // 165 onward appear in NumberFormats only as needed.
                if (book.CellXfs.Any(x => x.NumFmtId == 164)) book.NumberFormats[164] = "@";
                for (uint i = 0; i < LiteralLetterFormats.Length; i++)
                    if (book.CellXfs.Any(x => x.NumFmtId == 165 + i))
                        book.NumberFormats[165 + i] = LiteralLetterFormats[i];
                // Lists each style's format id in order, with "_" for a style that has none, for
                // example "xfs=0,_,49".
                features.Add("xfs=" + string.Join(",", book.CellXfs.Select(x => x.NumFmtId.HasValue ? x.NumFmtId.Value.ToString() : "_")));
            }
            else features.Add("noStyles");

            // Ссылка на внешнюю книгу с некорректным адресом.
            if (rnd.Next(5) == 0)
            {
                // In one case out of five, adds an external-link target that is not a well-formed
                // address.
                book.ExternalLinkTargets.Add(@"file:///\\https:\host.example\Docs\" + rnd.Next(1000) + ".xls");
                features.Add("badExternalLink");
            }

            foreach (var sheet in book.Sheets) FillSheet(rnd, book, sheet, generated, features);

            // ActiveTab counts only when bookViews are written and the index is in range; hidden
            // flags are not consulted. In every other case the first sheet is expected.
            generated.ExpectedDefault = book.WithBookViews && book.ActiveTab.HasValue
                                        && book.ActiveTab.Value < book.Sheets.Count
                ? book.Sheets[(int)book.ActiveTab.Value]
                : book.Sheets[0];
            // Distinct is needed because FillSheet can add the same feature, such as
            // "styleOutOfRange", many times.
            generated.Features = string.Join(" ", features.Distinct());
            return generated;
        }

        private static void FillSheet(Random rnd, XlsxFixture book, XlsxFixture.SheetSpec sheet,
            GeneratedBook generated, List<string> features)
        {
            // One sheet in twenty is left with no cells.
            if (rnd.Next(20) == 0) { features.Add("emptySheet"); return; }

            var rowCount = rnd.Next(1, 40);
            var columns = rnd.Next(10) == 0 ? rnd.Next(26, 60) : rnd.Next(1, 12);   // иногда до столбцов AA и дальше
            var rowIndex = 0;
            for (var r = 0; r < rowCount; r++)
            {
                // Без индексов строк строки идут подряд, иначе — с пропусками.
                rowIndex += book.OmitRowIndexes ? 1 : rnd.Next(1, 3);
                var cellCount = rnd.Next(1, columns + 1);
                for (var c = 0; c < cellCount; c++)
                {
                    // Пропуски ячеек возможны только при явных ссылках r=.
                    if (!book.OmitCellReferences && rnd.Next(4) == 0) continue;

                    // Roughly 60% of cells are shared strings, 30% inline strings and 10% numbers.
                    var pick = rnd.Next(10);
                    var kind = pick < 6 ? XlsxFixture.CellKind.SharedString
                               : (pick < 9 ? XlsxFixture.CellKind.InlineString : XlsxFixture.CellKind.Number);
                    // Numbers are either two-decimal values from 0.01 to 999.99 or integers from 0
                    // to 999999, in invariant culture.
                    var text = kind == XlsxFixture.CellKind.Number
                        ? (rnd.Next(3) == 0 ? (rnd.Next(1, 100000) / 100.0).ToString(CultureInfo.InvariantCulture)
                                            : rnd.Next(0, 1000000).ToString(CultureInfo.InvariantCulture))
                        : RandomText(rnd);

                    // Значения уникальны: по тексту находятся вид и правило ячейки.
                    text = UniqueText(generated, text, kind);

                    uint? style = null;
                    // About one styled cell in twenty can get an index up to three past the last
                    // style, which references a style that does not exist.
                    if (book.CellXfs != null && rnd.Next(3) == 0) style = (uint)rnd.Next(book.CellXfs.Count + (rnd.Next(20) == 0 ? 3 : 0));
                    if (style.HasValue && style.Value >= book.CellXfs.Count) features.Add("styleOutOfRange");
                    // A missing style, a style out of range or a style without a format id all
                    // count as format 0.
                    var numFmtId = style.HasValue && style.Value < book.CellXfs.Count
                        ? (int)(book.CellXfs[(int)style.Value].NumFmtId ?? 0)
                        : 0;
                    string formatCode;
                    // Built-in ids such as 0 and 49 are not in NumberFormats, so formatCode stays
                    // null for them.
                    book.NumberFormats.TryGetValue((uint)numFmtId, out formatCode);
                    // Правило вывода числа считается здесь, где формат ячейки уже выбран.
                    generated.Rules[text] = NumberDisplayOracle.RuleFor((uint)numFmtId, formatCode);
                    if (numFmtId >= 165) features.Add("literalLetterFormat");

                    // Column numbers start at 1 for c = 0, so cells sit at consecutive columns
                    // from the first, apart from the skipped ones.
                    sheet.Cells[CellHelper.ExcelColumnFromNumber(c + 1) + rowIndex] =
                        new XlsxFixture.CellSpec
                        {
                            Text = text,
                            Kind = kind,
                            StyleIndex = style,
                            RichText = kind == XlsxFixture.CellKind.SharedString && rnd.Next(5) == 0
                        };
                }
            }

            // Гиперссылка с битым адресом на первую ячейку листа.
            if (rnd.Next(5) == 0 && sheet.Cells.Count > 0)
            {
                // Takes the first key of the cell dictionary, so the link goes on a cell that
                // exists.
                sheet.Hyperlinks.Add(new KeyValuePair<string, string>(
                    sheet.Cells.Keys.First(), "http://[bad host " + rnd.Next(100) + "]/"));
                features.Add("badHyperlink");
            }
        }

        /// <summary>
        /// Makes the value unique across every sheet and kind, then records its kind. A repeated
        /// number becomes its integer part plus an increasing salt, so "12.34" turns into "13",
        /// then "14". A repeated text gets "~1", then "~2".
        /// </summary>
        private static string UniqueText(GeneratedBook generated, string text, XlsxFixture.CellKind kind)
        {
            var candidate = text;
            var salt = 0;
            while (generated.Kinds.ContainsKey(candidate))
            {
                candidate = kind == XlsxFixture.CellKind.Number
                    ? (long.Parse(text.Split('.')[0]) + ++salt).ToString(CultureInfo.InvariantCulture)
                    : text + "~" + ++salt;
            }
            generated.Kinds[candidate] = kind;
            return candidate;
        }
    }
}
