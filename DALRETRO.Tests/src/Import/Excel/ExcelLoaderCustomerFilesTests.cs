/*
 * Regression tests load real customer workbooks through the loader harness and check them two
 * ways: against hard-coded expected goods tables (codes, unit codes, quantities, totals), and cell
 * by cell against the workbook's own sheet XML as read by RawSheetReader. CompareWithXml does the
 * cell-by-cell work for one sheet. It loads the table grid and the raw cells. It maps each numeric
 * cell's style index to a number format, and it asks NumberDisplayOracle whether the loaded text
 * is an acceptable display of the stored value. Text cells must match exactly, and cells present
 * on only one side are reported. Fixture resolves file names against a directory from an
 * environment variable and turns a missing directory or file into an inconclusive result rather
 * than a failure. Cell and Number read the loaded table by zero-based row index and column letter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Infrastructure.Import.Utils;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import.Excel
{
    /// <summary>
    /// Регрессия на реальных файлах клиентов. Каждая ячейка каждого листа сравнивается с XML файла,
    /// числа — по оракулу <see cref="NumberDisplayOracle"/>.
    /// Каталог с файлами задаётся переменной окружения DALRETRO_10022_FIXTURES_DIRECTORY.
    /// </summary>
    [TestClass]
    public class ExcelLoaderCustomerFilesTests
    {
        #region Оракул для сломанного файла

        /// <summary>
        /// Both names are resolved through Fixture, so the files must sit directly in the fixture
        /// directory; the second holds the same data and serves as the reference copy in the
        /// comparison test.
        /// </summary>
        internal const string BrokenWithoutBookViews = "ВЭД_ANDREW_ВЕСА_МЕСТА_ИСПРАВЛЕНО.xlsx";
        internal const string SameDataResaved = "файл клиента.xlsx";

        /// <summary>
        /// Entry i describes good i+1, which is on loaded row i+1 because row 0 is the header; the
        /// unit and quantity arrays below use the same indexing.
        /// </summary>
        internal static readonly string[] AndrewTnved =
        { "8517711900", "8529108000", "8544200000", "8536691000",
          "8536691000", "8544200000", "8536691000", "8544200000", "8544200000",
          "8544200000", "8536691000", "8544200000", "8536304000", "8544200000",
          "8544200000", "8544200000", "8544200000", "8544421000", "3926909709",
          "3926909709", "3926909709", "3926909709", "400811000" };

        /// <summary>
        /// Unit codes are compared as text, so leading zeros such as in "006" must survive loading.
        /// </summary>
        internal static readonly string[] AndrewUnits =
        { "796", "796", "796", "796", "796", "006", "796", "006", "006",
          "006", "796", "006", "796", "796", "796", "796", "796", "796",
          "796", "796", "796", "796", "796" };

        /// <summary>
        /// Quantities go through Number, which rounds to six places, so these whole decimals
        /// compare exactly with parsed values.
        /// </summary>
        internal static readonly decimal[] AndrewQty =
        { 22, 11, 65, 22, 22, 500, 31, 1920, 320, 325, 62, 500, 54, 43, 11, 40, 63,
          33, 45, 210, 1520, 255, 44 };

        internal const decimal AndrewNettoTotal = 4190278.000m / 1000m;
        internal const decimal AndrewBruttoTotal = 56215.00m / 10m;

        /// <summary>
        /// Имена листов читаются из файла без <c>bookViews</c>; каждая ячейка каждого листа
        /// сравнивается с XML файла.
        /// </summary>
        [TestMethod, TestCategory("Integration")]
        public void FileWithoutBookViews_EveryCellMatchesFileXml()
        {
            string path = Fixture(BrokenWithoutBookViews);
            // CollectionAssert.AreEqual is order-sensitive, so the sheet names must come back in
            // this order.
            string[] sheets = RawSheetReader.SheetNames(path).ToArray();
            CollectionAssert.AreEqual(
                new[] { "Лист1", "Проверка упаковочного" }, sheets);

            foreach (string sheet in sheets)
                AssertLoaderMatchesXml(path, sheet);
        }

        [TestMethod, TestCategory("Integration")]
        public void FileWithoutBookViews_KeepsGoodsAndIdentifiers()
        {
            // With null as the sheet name the harness chooses the sheet itself, and the next
            // assertion expects that choice to be the first sheet.
            ExcelLoaderHarness.Loaded table = ExcelLoaderHarness.Load(
                Fixture(BrokenWithoutBookViews), null);

            Assert.AreEqual("Лист1", table.DefaultSheet);
            // 37 = 1 header row + 23 goods + 1 totals row + 12 document-list rows.
            Assert.AreEqual(37, table.Table.Rows.Count,
                            "заголовок, 23 товара, итог, 12 строк перечня документов");
            Assert.AreEqual("ед. измерения", Cell(table, 0, "G"));

            for (int i = 0; i < AndrewTnved.Length; i++)
            {
                int row = i + 1;
                // Column A holds the running number, which is formatted with the invariant culture
                // so that good 1 reads "1".
                Assert.AreEqual((i + 1).ToString(CultureInfo.InvariantCulture), Cell(table, row, "A"),
                                "№ в строке " + row);
                Assert.AreEqual(AndrewTnved[i], Cell(table, row, "C"), "код ТН ВЭД, товар " + (i + 1));
                Assert.AreEqual(AndrewUnits[i], Cell(table, row, "G"), "код единицы, товар " + (i + 1));
                Assert.AreEqual(AndrewQty[i], Number(Cell(table, row, "F")), "количество, товар " + (i + 1));
            }

            Assert.AreEqual(AndrewNettoTotal, Number(Cell(table, 24, "I")));
            Assert.AreEqual(AndrewBruttoTotal, Number(Cell(table, 24, "J")));

            // The second sheet is loaded separately by name, which shows that a named sheet loads
            // even though the default one is Лист1.
            Assert.AreEqual(10, ExcelLoaderHarness.Load(Fixture(BrokenWithoutBookViews), "Проверка упаковочного")
                .Table.Rows.Count);
        }

        [TestMethod, TestCategory("Integration")]
        public void FileWithoutBookViews_MatchesResavedCopyExceptKnownUnitCodeLoss()
        {
            string broken = Fixture(BrokenWithoutBookViews);
            string resaved = Fixture(SameDataResaved);

            // Grid keys are (zero-based row, column letter); the label built below adds one to the
            // row to get the sheet address.
            Dictionary<Tuple<int, string>, string> afterBreak = ExcelLoaderHarness.Load(broken, null).Grid();
            Dictionary<Tuple<int, string>, string> afterResave = ExcelLoaderHarness.Load(resaved, null).Grid();

            // The raw kinds from the sheet XML decide whether two differing texts may still be
            // accepted as the same number.
            Dictionary<Tuple<int, string>, RawSheetReader.RawKind> kindInBroken = Kinds(broken, "Лист1");
            Dictionary<Tuple<int, string>, RawSheetReader.RawKind> kindInResaved = Kinds(resaved, "Лист1");

            // AreEquivalent ignores order; equal key sets are also what lets the
            // afterBreak[cell.Key] lookup below succeed for every key.
            CollectionAssert.AreEquivalent(
                afterResave.Keys.ToList(), afterBreak.Keys.ToList(),
                "заполненные ячейки должны совпадать");

            var onlyInResaved = new List<string>();
            var differences = new List<string>();
            foreach (KeyValuePair<Tuple<int, string>, string> cell in afterResave)
            {
                string fromBroken = afterBreak[cell.Key];
                if (fromBroken == cell.Value)
                    continue;

                // Numeric tolerance applies only when both files store the cell as a number; a
                // text cell that merely looks numeric must still match exactly.
                bool bothNumbers = kindInBroken[cell.Key] == RawSheetReader.RawKind.Number
                                   && kindInResaved[cell.Key] == RawSheetReader.RawKind.Number;
                if (bothNumbers && SameNumber(fromBroken, cell.Value))
                    continue;

                // For example, key (6, "G") becomes "G7".
                string where = cell.Key.Item2 + (cell.Key.Item1 + 1);
                // A known difference: the broken file keeps the text "006" where the resaved copy
                // has 6. These cells are collected apart and must form exactly the expected set.
                if (fromBroken == "006" && cell.Value == "6")
                    onlyInResaved.Add(where);
                else
                    differences.Add(where + ": копия '" + cell.Value + "', исходный '" + fromBroken + "'");
            }

            Assert.AreEqual(0, differences.Count, string.Join("; ", differences));
            // AreEquivalent makes this both a lower and an upper bound: no other cell may show
            // this change, and each listed cell must show it.
            CollectionAssert.AreEquivalent(
                new[] { "G7", "G9", "G10", "G11", "G13" }, onlyInResaved,
                "в копии клиента коды единиц «006» стали числом 6 ровно в этих ячейках");
        }

        #endregion

        #region Оракул для файла со сломанной структурой книги

        internal const string BrokenExternalLinks = "Эксель для Д-СЕКТОР PO57 FTK 40 BBU.xlsx";

        /// <summary>
        /// These are sheet names in workbook order. They are also used to load each sheet by name,
        /// and Po57Rows holds the expected row count at the same index.
        /// </summary>
        internal static readonly string[] Po57Sheets =
        { "Номера документов", "Д-СЕКТОР", "Коды доков и сертификаты",
          "Список документов предыдщей пос", "Приемопередатчики разрешения",
          "Annex 1.1. to the Contract", "Configuration", "Site List" };

        private static readonly int[] Po57Rows = { 31, 14, 26, 50, 4, 210, 82, 79 };

        /// <summary>
        /// As in the first region, entry i is good i+1 on loaded row i+1. Sums carry fractions,
        /// which Number keeps because it rounds only to six places.
        /// </summary>
        internal static readonly string[] Po57Tnved =
        { "8517790009", "8517790009", "8517699000", "8504403008", "8517790009",
          "8517620003", "8544421000", "8544700000", "8544499509", "8544421000",
          "8544429007", "7326909807", "8504403008" };

        internal static readonly string[] Po57Units =
        { "796", "796", "796", "796", "796", "796", "796", "796", "796", "796", "006",
          "796", "796" };

        internal static readonly string[] Po57PartNumbers =
        { "180000471208", "180000470870", "180000470222", "180000387833", "180000471098",
          "180000458346", "180000545505", "180000437063", "180000452693", "180000545511",
          "180000103371V2", "180000389771", "180000397111" };

        internal static readonly decimal[] Po57Qty =
        { 40, 40, 46, 46, 46, 46, 46, 92, 46, 184, 230, 46, 46 };

        internal static readonly decimal[] Po57Sum =
        { 7417.2m, 137766, 49347.88m, 3014.84m, 1022.12m, 689.08m, 39.94m, 21.99m,
          489.64m, 242.5m, 22.43m, 612.26m, 5464.34m };

        /// <summary>
        /// Имена всех листов книги читаются из файла; каждая ячейка каждого листа сравнивается
        /// с XML файла так же, как для <see cref="BrokenWithoutBookViews"/>.
        /// </summary>
        [TestMethod, TestCategory("Integration")]
        public void FileWithMalformedExternalLinks_EveryCellMatchesFileXml()
        {
            string path = Fixture(BrokenExternalLinks);
            CollectionAssert.AreEqual(
                Po57Sheets, RawSheetReader.SheetNames(path));

            foreach (string sheet in Po57Sheets)
                AssertLoaderMatchesXml(path, sheet);
        }

        /// <summary>
        /// Проверка самого оракула на реальной ячейке: верное значение принимается,
        /// а значение с потерянной или искажённой долей даёт ровно одно расхождение по числу.
        /// </summary>
        [TestMethod, TestCategory("Integration")]
        public void XmlOracle_RejectsLostFraction_OnRealCell()
        {
            string path = Fixture(BrokenExternalLinks);
            const string Annex = "Annex 1.1. to the Contract";

            List<string> unknown;
            int checkedCells;
            // The first call proves the untouched comparison passes when S12 carries the value
            // written with a comma as the decimal separator. The out values are not inspected
            // here.
            Assert.AreEqual(0, CompareWithXml(path, Annex,
                                              new Dictionary<string, string> { { "S12", "75,32" } },
                                              out unknown, out checkedCells).Count,
                            "верное значение по формату ячейки");
            // Each variant must yield exactly one finding, and it must be the numeric finding for
            // S12. This shows the tampered cell is caught and no other cell is affected.
            foreach (string lostFraction in new[] { "75", "75,3", "76" })
            {
                List<string> findings = CompareWithXml(path, Annex,
                                                       new Dictionary<string, string> { { "S12", lostFraction } },
                                                       out unknown, out checkedCells);
                Assert.AreEqual(1, findings.Count, lostFraction + ": " + string.Join("; ", findings));
                StringAssert.StartsWith(findings[0], "число S12:", findings[0]);
            }
        }

        [TestMethod, TestCategory("Integration")]
        public void FileWithMalformedExternalLinks_KeepsEverySheetAndGoods()
        {
            string path = Fixture(BrokenExternalLinks);
            ExcelLoaderHarness.Loaded table = ExcelLoaderHarness.Load(path, null);

            CollectionAssert.AreEqual(Po57Sheets, table.Sheets);
            Assert.AreEqual("Д-СЕКТОР", table.DefaultSheet, "в файле activeTab=1");

            // Each sheet is loaded on its own, so a row count mismatch names the sheet in the
            // failure message.
            for (int i = 0; i < Po57Sheets.Length; i++)
                Assert.AreEqual(Po57Rows[i], ExcelLoaderHarness.Load(path, Po57Sheets[i]).Table.Rows.Count,
                                "строк на листе «" + Po57Sheets[i] + "»");

            // Row 0 is the header row of the default sheet. The goods loop below starts at row 1.
            Assert.AreEqual("Код ТНВЭД / HS code", Cell(table, 0, "G"));
            Assert.AreEqual("Ед. изм.", Cell(table, 0, "I"));

            for (int i = 0; i < Po57Tnved.Length; i++)
            {
                int row = i + 1;
                Assert.AreEqual((i + 1).ToString(CultureInfo.InvariantCulture), Cell(table, row, "A"));
                Assert.AreEqual(Po57PartNumbers[i], Cell(table, row, "E"), "партномер, товар " + (i + 1));
                Assert.AreEqual(Po57Tnved[i], Cell(table, row, "G"), "код ТН ВЭД, товар " + (i + 1));
                Assert.AreEqual(Po57Units[i], Cell(table, row, "I"), "код единицы, товар " + (i + 1));
                Assert.AreEqual(Po57Qty[i], Number(Cell(table, row, "J")), "количество, товар " + (i + 1));
                Assert.AreEqual(Po57Sum[i], Number(Cell(table, row, "K")), "сумма, товар " + (i + 1));
            }
        }

        #endregion

        #region Макросный файл Сектора

        internal const string MacroEnabled = "тест для Сектора.xlsm";

        /// <summary>
        /// Файл с макросами (xlsm): единственный лист загружается, коды ТН ВЭД в столбце I —
        /// ровно 10 цифр; каждая ячейка сверяется с XML файла.
        /// </summary>
        [TestMethod, TestCategory("Integration")]
        public void MacroEnabledFile_LoadsWithTnvedCodesInOneColumn()
        {
            string path = Fixture(MacroEnabled);
            ExcelLoaderHarness.Loaded table = ExcelLoaderHarness.Load(path, null);

            CollectionAssert.AreEqual(new[] { "Лист2" }, table.Sheets);
            Assert.AreEqual(96, table.Table.Rows.Count);
            // Row 5 holds the column header; codes start at row 7.
            StringAssert.StartsWith(Cell(table, 5, "I"), "код ТН ВЭД");
            Assert.AreEqual("3925908009", Cell(table, 7, "I"));
            Assert.AreEqual("3926909709", Cell(table, 8, "I"));

            // Rows 6 to Count-1 are scanned; with 96 rows that is 90 rows, of which 77 must be
            // non-empty. Blank cells are skipped, so empty rows do not count as codes.
            var codes = Enumerable.Range(6, table.Table.Rows.Count - 6)
                .Select(r => Cell(table, r, "I")).Where(c => !string.IsNullOrEmpty(c)).ToList();
            Assert.AreEqual(77, codes.Count, "кодов ТН ВЭД в столбце I");
            // Comparing with an empty list rather than asserting a count makes a failure print the
            // offending codes.
            CollectionAssert.AreEqual(new string[0],
                                      codes.Where(c => c.Length != 10 || !c.All(char.IsDigit)).ToList(),
                                      "коды ТН ВЭД — ровно 10 цифр");

            AssertLoaderMatchesXml(path, "Лист2");
        }

        #endregion

        #region Помощники оракула

        /// <summary>
        /// Unrecognised formats are only printed, not failed. The checkedCells guard stops a sheet
        /// that yields no comparable cells from passing with zero differences. Only the first 15
        /// differences go into the message, to keep it readable.
        /// </summary>
        internal static void AssertLoaderMatchesXml(string path, string sheet)
        {
            List<string> unknownFormats;
            int checkedCells;
            List<string> differences = CompareWithXml(path, sheet, null, out unknownFormats, out checkedCells);

            if (unknownFormats.Count > 0)
                Console.WriteLine("«" + sheet + "»: форматы, не распознанные оракулом (проверены строго): "
                                  + string.Join(", ", unknownFormats));
            Assert.IsTrue(checkedCells > 0, "«" + sheet + "»: не проверено ни одной ячейки");
            Assert.AreEqual(0, differences.Count,
                            "«" + sheet + "»: " + string.Join("; ", differences.Take(15)));
        }

        /// <summary>
        /// Сравнивает загруженную таблицу с ячейками файла. Текстовые ячейки сравниваются дословно,
        /// числовые — по оракулу <see cref="NumberDisplayOracle"/> с учётом формата ячейки.
        /// Также отмечаются потерянные и лишние ячейки.
        /// </summary>
        /// <param name="tamper">
        /// Подмена значений загруженной таблицы по адресу ячейки (например «S12») — для проверки
        /// самого оракула (<see cref="XmlOracle_RejectsLostFraction_OnRealCell"/>); может быть null.
        /// </param>
        internal static List<string> CompareWithXml(string path, string sheet,
                                                    IDictionary<string, string> tamper,
                                                    out List<string> unknownFormats, out int checkedCells)
        {
            // Four reads of the same file: the loaded grid, the raw cells of the sheet, a list
            // mapping a cell style index to its numFmtId, and custom format codes by numFmtId.
            Dictionary<Tuple<int, string>, string> grid = ExcelLoaderHarness.Load(path, sheet).Grid();
            List<RawSheetReader.RawCell> raw = RawSheetReader.Cells(path, sheet);
            List<uint> styles = RawSheetReader.CellNumberFormats(path);
            Dictionary<uint, string> named = RawSheetReader.CustomNumberFormats(path);

            // Tampering edits the loaded grid before any comparison. Single throws unless exactly
            // one raw cell has that address, which is built as column + row number, e.g. "S" + 12.
            if (tamper != null)
                foreach (KeyValuePair<string, string> replace in tamper)
                {
                    RawSheetReader.RawCell cell = raw.Single(c => c.Column + c.RowNumber == replace.Key);
                    // The grid key uses RowPosition, not the one-based RowNumber used in the
                    // address.
                    grid[Tuple.Create(cell.RowPosition, cell.Column)] = replace.Value;
                }

            var findings = new List<string>();
            var unknown = new HashSet<string>();
            // Seen records every raw position in a known column, including ones the loader
            // dropped, so the final pass reports only grid cells with no raw counterpart.
            var seen = new HashSet<Tuple<int, string>>();
            checkedCells = 0;

            foreach (RawSheetReader.RawCell cell in raw)
            {
                // Columns outside CellHelper.ColumnsDictionary are neither checked nor marked as
                // seen, so a grid entry in such a column would be reported as extra.
                if (!CellHelper.ColumnsDictionary.ContainsKey(cell.Column))
                    continue;
                var at = Tuple.Create(cell.RowPosition, cell.Column);
                seen.Add(at);
                string label = cell.Column + cell.RowNumber;

                string loaded;
                // A raw cell missing from the grid is a finding only if its value is not blank
                // after trimming. Missing cells never count toward checkedCells.
                if (!grid.TryGetValue(at, out loaded))
                {
                    if (cell.Value.Trim().Length > 0)
                        findings.Add("потеряно " + label + "='" + cell.Value + "'");
                    continue;
                }
                checkedCells++;

                if (cell.Kind == RawSheetReader.RawKind.Text)
                {
                    // This uses ordinal string equality, so case, whitespace and separators must
                    // match exactly.
                    if (loaded != cell.Value)
                        findings.Add("текст " + label + ": в файле '" + cell.Value
                                     + "', загружено '" + loaded + "'");
                    continue;
                }
                // Raw kinds other than text and number are counted as checked but not compared.
                if (cell.Kind != RawSheetReader.RawKind.Number)
                    continue;

                // A missing or out-of-range style index falls back to numFmtId 0.
                uint numFmtId = cell.StyleIndex.HasValue && cell.StyleIndex.Value < (uint)styles.Count
                                    ? styles[(int)cell.StyleIndex.Value] : 0u;
                string formatCode;
                // On a miss TryGetValue leaves formatCode null. That is the case for ids with no
                // custom code, and RuleFor then receives only the id.
                named.TryGetValue(numFmtId, out formatCode);
                NumberDisplayOracle.Rule rule = NumberDisplayOracle.RuleFor(numFmtId, formatCode);
                // An unknown rule is recorded for the report but still passed to Accepts, so the
                // cell is compared rather than skipped.
                if (rule.Kind == NumberDisplayOracle.RuleKind.Unknown)
                    unknown.Add(numFmtId + (formatCode == null ? "" : " «" + formatCode + "»"));

                string expectation;
                // Accepts judges the loaded text against the parsed stored value under the rule,
                // and it returns the expected display used in the finding.
                if (!NumberDisplayOracle.Accepts(NumberDisplayOracle.ParseStored(cell.Value), loaded, rule,
                                                 out expectation))
                    findings.Add("число " + label + ": в файле " + cell.Value + " (формат " + numFmtId
                                 + (formatCode == null ? "" : " «" + formatCode + "»") + ", ожидается "
                                 + expectation + "), загружено '" + loaded + "'");
            }

            // The row is reported one-based as a table row, not as a sheet row number.
            foreach (Tuple<int, string> position in grid.Keys.Where(k => !seen.Contains(k)))
                findings.Add("лишнее: строка таблицы " + (position.Item1 + 1) + ", столбец " + position.Item2
                             + "='" + grid[position] + "'");

            // Sorting makes the printed list stable from run to run.
            unknownFormats = unknown.OrderBy(u => u).ToList();
            return findings;
        }

        private static Dictionary<Tuple<int, string>, RawSheetReader.RawKind> Kinds(string path, string sheet)
        {
            // ToDictionary throws if the reader returns two cells at the same position.
            return RawSheetReader.Cells(path, sheet).ToDictionary(
                c => Tuple.Create(c.RowPosition, c.Column), c => c.Kind);
        }

        #endregion

        #region Общие помощники

        internal static string Fixture(string name)
        {
            string directory = Environment.GetEnvironmentVariable("DALRETRO_10022_FIXTURES_DIRECTORY");
            // Assert.Inconclusive throws, so execution continues only when the directory is set
            // and, below, when the file exists.
            if (string.IsNullOrEmpty(directory))
                Assert.Inconclusive("DALRETRO_10022_FIXTURES_DIRECTORY не задана");

            string file = Path.Combine(directory, name);
            if (!File.Exists(file))
                Assert.Inconclusive("нет файла " + file);
            return file;
        }

        internal static string Cell(ExcelLoaderHarness.Loaded loaded, int row, string column)
        {
            // The explicit cast fails for any cell whose value is not a CellDataType.
            return ((CellDataType)loaded.Table.Rows[row][column]).StrValue;
        }

        internal static decimal Number(string text)
        {
            double value;
            // An unparsable text fails the test here instead of returning a value.
            Assert.IsTrue(ExcelLoader.GetDouble(text, out value), "не число: '" + text + "'");
            // Rounding to six places removes double conversion noise. For example, a parsed value
            // close to 4190.278 becomes exactly 4190.278m and equals AndrewNettoTotal.
            return Math.Round((decimal)value, 6);
        }

        private static bool SameNumber(string a, string b)
        {
            double da, db;
            // This returns false if either text fails to parse. Otherwise it uses an absolute
            // tolerance of 1e-9, so only differences in representation, not in value, are
            // forgiven.
            return ExcelLoader.GetDouble(a, out da) && ExcelLoader.GetDouble(b, out db)
                                                    && Math.Abs(da - db) < 1E-09;
        }

        #endregion
    }
}
