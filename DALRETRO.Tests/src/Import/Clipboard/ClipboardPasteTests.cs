/*
 * Checks that pasted tables come out as the right grid of cell strings. RTF is either built by
 * hand or read from fixture files, parsed on an STA thread through RtfLoader and ClipboardTable,
 * and then compared cell by cell with an expected string matrix. Sta, PasteRtf, Describe and
 * AssertMatrix form the shared pipeline that most tests go through. The integration tests also
 * check the RTF result against a tab-separated text copy, parsed by ParseExcelTsv, and against
 * ten-digit codes read from a workbook. Tests that call KnownIssue end as Inconclusive unless an
 * environment variable turns them on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Documents;
using DALRETRO.Infrastructure.Import;
using DALRETRO.Infrastructure.Helper;
using static DALRETRO.Infrastructure.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DALRETRO.Tests.Import.Excel;

namespace DALRETRO.Tests.Import.Clipboard
{
    /// <summary>
    /// Вставка буфера обмена с клиентских файлов (#10024). Обычный путь -
    /// <c>Clipboard.GetDataObject()</c> -> <c>ClipboardTable.Read</c>; здесь те же
    /// шаги без настоящего буфера (в нём одновременно лежат и rtf, и текст).
    /// </summary>
    [TestClass]
    public class ClipboardPasteTests
    {
        /// <summary>
        /// Preamble opens the RTF group and leaves it open, so each test string has to end with "}"
        /// to close it.
        /// </summary>
        const string Preamble = "{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Arial;}}";
        /// <summary>
        /// Starts a row of four cells whose right edges sit at 1000, 2000, 3000 and 4000 twips;
        /// Header adds the No/Name/Qty/Code text row on top of it.
        /// </summary>
        const string FourColumns = "\\trowd\\cellx1000\\cellx2000\\cellx3000\\cellx4000";
        const string Header =
            FourColumns +
            "\\pard\\intbl No\\cell Name\\cell Qty\\cell Code\\cell\\row ";

        /// <summary>
        /// Разбор и <c>RtfLoader.GetBlock</c> делают то же, что в
        /// предпросмотре: WPF-объект RichTextBox живёт только в STA.
        /// </summary>
        internal static T Sta<T>(Func<T> action)
        {
            // The lambda writes to result and error, and the test thread reads them only after
            // Join, so both values are complete when read.
            var result = default(T);
            Exception error = null;
            var thread = new Thread(() =>
            {
                // Exceptions are caught inside the thread because an unhandled exception on a
                // worker thread ends the process instead of failing the test.
                try { result = action(); }
                catch (Exception e) { error = e; }
            });
            // The apartment state has to be set before Start; setting it on a thread that is
            // already running throws.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // The worker's exception is rethrown on the test thread as an assertion failure, with
            // the original kept as the inner exception.
            if (error != null) throw new AssertFailedException(
                "ошибка в STA-потоке: " + error.GetType().Name + ": " + error.Message, error);
            return result;
        }

        internal static List<string[]> PasteRtf(string rtf)
        {
            // WithoutBlankRows runs on the list after the STA thread has returned it, so only the
            // parsing needs the STA thread.
            return ClipboardTable.WithoutBlankRows(Sta(() =>
            {
                // Checking for a Table first means a malformed RTF string fails with its own
                // message, not with a confusing matrix mismatch.
                Assert.IsInstanceOfType(RtfLoader.GetBlock(rtf), typeof(Table),
                    "в RTF должна быть таблица");
                // The two format names imitate a clipboard that offers both RTF and Unicode text,
                // while only the RTF payload is passed in.
                return ClipboardTable.Read(new[] { "Rich Text Format", "UnicodeText" }, null, rtf, null);
            }));
        }

        internal static string Describe(IEnumerable<string[]> rows)
        {
            // Rows are joined with " ¶ " and cells with "|", and CR/LF are escaped so a message
            // stays on one line; {"1","a\nb"} becomes [1|a\nb] with a literal backslash-n.
            return string.Join(" ¶ ", rows.Select(r =>
                "[" + string.Join("|", r.Select(c =>
                    c.Replace("\r", "\\r").Replace("\n", "\\n"))) + "]"));
        }

        internal static void AssertMatrix(string[][] expected, List<string[]> actual)
        {
            // The message is built once so that every failure shows both whole matrices.
            var detail = "\r\nожидалось: " + Describe(expected) + "\r\nполучено:  " + Describe(actual);
            // Row count and then each row's length are checked before any cell, so actual[i][j] is
            // never indexed out of range; positions in the messages are 1-based.
            Assert.AreEqual(expected.Length, actual.Count, "строк" + detail);
            for (var i = 0; i < expected.Length; i++)
            {
                Assert.AreEqual(expected[i].Length, actual[i].Length,
                    "столбцов в строке " + (i + 1) + detail);
                for (var j = 0; j < expected[i].Length; j++)
                    Assert.AreEqual(expected[i][j], actual[i][j],
                        "строка " + (i + 1) + ", столбец " + (j + 1) + detail);
            }
        }

        [TestMethod]
        public void Rtf_WithoutMerges_KeepsEveryPosition()
        {
            // Baseline case: the empty Qty cell still produces "", so Code stays in the fourth
            // position.
            var rows = PasteRtf(
                Preamble + Header +
                FourColumns +
                "\\pard\\intbl 1\\cell Long name\\cell \\cell 7326909209\\cell\\row }");

            AssertMatrix(new[]
            {
                new[] { "No", "Name", "Qty", "Code" },
                new[] { "1", "Long name", "", "7326909209" }
            }, rows);
        }

        /// <summary>
        /// #10022: PasteHandler видел четыре занятых столбца, а Qty в данных не было -
        /// код уезжал в Qty.
        /// </summary>
        [TestMethod]
        public void Rtf_HorizontalMergeInTheMiddle_KeepsCodeColumn()
        {
            // clmgf on the second cell and clmrg on the third merge Name and Qty, but the row
            // still has four \cell marks; the expected result keeps Code fourth and Qty empty.
            var rows = PasteRtf(
                Preamble + Header +
                "\\trowd\\cellx1000\\clmgf\\cellx2000\\clmrg\\cellx3000\\cellx4000" +
                "\\pard\\intbl 1\\cell Long name\\cell \\cell 7326909209\\cell\\row }");

            AssertMatrix(new[]
            {
                new[] { "No", "Name", "Qty", "Code" },
                new[] { "1", "Long name", "", "7326909209" }
            }, rows);
        }

        [TestMethod]
        public void Rtf_HorizontalMergeAtTheEnd_KeepsTrailingPosition()
        {
            // The merge covers the last two cells, and the covered trailing position still has to
            // appear as "" so the row stays four cells wide.
            var rows = PasteRtf(
                Preamble + Header +
                "\\trowd\\cellx1000\\cellx2000\\clmgf\\cellx3000\\clmrg\\cellx4000" +
                "\\pard\\intbl 1\\cell Name\\cell Wide\\cell \\cell\\row }");

            AssertMatrix(new[]
            {
                new[] { "No", "Name", "Qty", "Code" },
                new[] { "1", "Name", "Wide", "" }
            }, rows);
        }

        [TestMethod]
        public void Rtf_VerticalMerge_KeepsNextRowAligned()
        {
            // clvmgf starts a vertical merge in column 1 and clvmrg continues it, so the second
            // row's first position is "" and Second and its code stay in columns 2 and 3.
            var rows = PasteRtf(
                Preamble +
                "\\trowd\\clvmgf\\cellx1000\\cellx2000\\cellx3000" +
                "\\pard\\intbl Group\\cell First\\cell 7326909209\\cell\\row " +
                "\\trowd\\clvmrg\\cellx1000\\cellx2000\\cellx3000" +
                "\\pard\\intbl \\cell Second\\cell 3925908009\\cell\\row }");

            AssertMatrix(new[]
            {
                new[] { "Group", "First", "7326909209" },
                new[] { "", "Second", "3925908009" }
            }, rows);
        }

        [TestMethod]
        public void Rtf_RectangularMerge_SkipsAllCoveredPositions()
        {
            // The clmgf/clmrg pair combined with clvmgf then clvmrg makes a 2×2 block over columns
            // 1–2 and rows 2–3; the three covered positions must each come out as "".
            var rows = PasteRtf(
                Preamble +
                "\\trowd\\cellx1000\\cellx2000\\cellx3000\\pard\\intbl No\\cell Name\\cell Code\\cell\\row " +
                "\\trowd\\clmgf\\clvmgf\\cellx1000\\clmrg\\clvmgf\\cellx2000\\cellx3000" +
                "\\pard\\intbl Block\\cell \\cell 7326909209\\cell\\row " +
                "\\trowd\\clmgf\\clvmrg\\cellx1000\\clmrg\\clvmrg\\cellx2000\\cellx3000" +
                "\\pard\\intbl \\cell \\cell 3925908009\\cell\\row }");

            AssertMatrix(new[]
            {
                new[] { "No", "Name", "Code" },
                new[] { "Block", "", "7326909209" },
                new[] { "", "", "3925908009" }
            }, rows);
        }

        static TableCell Cell(string text, int columnSpan = 1, int rowSpan = 1)
        {
            // Builds a WPF cell holding one paragraph with one run; both spans default to 1.
            return new TableCell(new Paragraph(new Run(text))) { ColumnSpan = columnSpan, RowSpan = rowSpan };
        }

        static TableRow Row(params TableCell[] cells)
        {
            var row = new TableRow();
            foreach (var cell in cells)
                row.Cells.Add(cell);
            return row;
        }

        /// <summary>
        /// Объединения по строкам и столбцам складываются; простирание из первой группы
        /// строк не переходит во вторую.
        /// </summary>
        [TestMethod]
        public void ParseTable_SpansCombineAndResetBetweenRowGroups()
        {
            // Builds a table directly, without RTF, to test ParseTableRows. A takes columns 0–1 of
            // rows 1–2, and C takes column 3 of rows 1–3, so D lands in column 2. E fills columns
            // 0–2 and column 3 is still covered by C, giving "". In row 4, G's span of 5 does not
            // reach the footer group, so H–K fill columns 0–3.
            var rows = Sta(() =>
            {
                var table = new Table();
                var body = new TableRowGroup();
                body.Rows.Add(Row(Cell("A", columnSpan: 2, rowSpan: 2), Cell("B"), Cell("C", rowSpan: 3)));
                body.Rows.Add(Row(Cell("D")));
                body.Rows.Add(Row(Cell("E", columnSpan: 3)));
                body.Rows.Add(Row(Cell("F"), Cell("G", rowSpan: 5)));
                var footer = new TableRowGroup();
                footer.Rows.Add(Row(Cell("H"), Cell("I"), Cell("J"), Cell("K")));
                table.RowGroups.Add(body);
                table.RowGroups.Add(footer);
                return RtfLoader.ParseTableRows(table);
            });

            AssertMatrix(new[]
            {
                new[] { "A", "", "B", "C" },
                new[] { "", "", "D", "" },
                new[] { "E", "", "", "" },
                new[] { "F", "G" },
                new[] { "H", "I", "J", "K" }
            }, rows);
        }

        #region данные реального клиента (#10024)

        /// <summary>
        /// Uses the fixture path lookup from the Excel loader tests, so both suites read the same
        /// files.
        /// </summary>
        static string Fixture(string name) { return ExcelLoaderCustomerFilesTests.Fixture(name); }

        /// <summary>
        /// Буфер Excel: TSV, кавычки в ячейке удваиваются,
        /// перенос строки внутри ячейки остаётся в кавычках.
        /// </summary>
        internal static List<string[]> ParseExcelTsv(string text)
        {
            // A small state machine: inQuotes means the parser is inside a quoted field, and
            // startOfField records whether the current field has any content yet.
            var table = new List<string[]>();
            var row = new List<string>();
            var field = new System.Text.StringBuilder();
            var inQuotes = false;
            var startOfField = true;
            for (var index = 0; index < text.Length; index++)
            {
                var ch = text[index];
                if (inQuotes)
                {
                    // Inside quotes, a doubled quote adds one quote and skips the second
                    // character; for example "a""b" gives a"b.
                    if (ch == '"' && index + 1 < text.Length && text[index + 1] == '"')
                    {
                        field.Append('"');
                        index++;
                    }
                    else if (ch == '"')
                        inQuotes = false;
                    else
                        field.Append(ch);
                    continue;
                }
                // A quote opens quoting only at the start of a field; anywhere else it is kept as
                // text. After the closing quote, later characters are added to the same field.
                if (ch == '"' && startOfField)
                {
                    inQuotes = true;
                    startOfField = false;
                    continue;
                }
                if (ch == '\t')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    startOfField = true;
                    continue;
                }
                // CR LF counts as one line end, and a lone CR or LF also ends the row; line breaks
                // inside quotes are handled earlier and do not reach this point.
                if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && index + 1 < text.Length && text[index + 1] == '\n')
                        index++;
                    row.Add(field.ToString());
                    field.Clear();
                    startOfField = true;
                    table.Add(row.ToArray());
                    row.Clear();
                    continue;
                }
                field.Append(ch);
                startOfField = false;
            }
            // A last row with no line break at the end is still added, and a trailing line break
            // adds no empty row. "1\t\"x\ny\"\r\n" gives one row: 1 | x\ny.
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                table.Add(row.ToArray());
            }
            return table;
        }

        /// <summary>
        /// RTF из буфера Excel сверяется с текстом того же копирования и с кодами
        /// ТН ВЭД из книги (#10024).
        /// </summary>
        static void AssertClientCopy(string range, int codeColumn)
        {
            var rtf = File.ReadAllText(Fixture("тест для Сектора буфер " + range + ".rtf"));
            // Rows whose cells are all empty or whitespace are removed, so blank lines in the text
            // copy do not count as rows.
            var rows = ParseExcelTsv(File.ReadAllText(Fixture("тест для Сектора буфер " + range + ".txt")))
                .Where(r => r.Any(c => !string.IsNullOrWhiteSpace(c))).ToArray();
            var actual = PasteRtf(rtf);

            // Ширина вставленной таблицы - как в тексте копирования
            var width = rows.Max(r => r.Length);
            // Max throws on an empty sequence, so both fixtures need at least one row. After the
            // widths match, both sides are padded so that rows missing trailing empty cells still
            // compare equal.
            Assert.AreEqual(width, actual.Max(r => r.Length), "ширина вставленной таблицы");
            AssertMatrix(rows.Select(r => Pad(r, width)).ToArray(), actual.Select(r => Pad(r, width)).ToList());

            // Коды ТН ВЭД из книги в том же порядке стоят в столбце кода
            var codes = RawSheetReader.Cells(Fixture("тест для Сектора.xlsm"), "Лист2")
                .Where(c => c.Column == "I" && Regex.IsMatch(c.Value ?? "", @"^\d{10}$"))
                .Select(c => c.Value).ToArray();
            Assert.AreEqual(77, codes.Length, "кодов в книге");
            // Taking only the pasted values that are in the workbook list and checking they come
            // in the same order proves the codes stayed in column codeColumn, which is zero-based.
            CollectionAssert.AreEqual(codes,
                actual.Where(r => r.Length > codeColumn && codes.Contains(r[codeColumn]))
                      .Select(r => r[codeColumn]).ToArray(),
                "коды ТН ВЭД в столбце " + (codeColumn + 1));
        }

        static string[] Pad(string[] row, int width)
        {
            // width is the largest row length, so the number of empty strings to add is never
            // negative here.
            return row.Concat(Enumerable.Repeat(string.Empty, width - row.Length)).ToArray();
        }

        [TestMethod, TestCategory("Integration")]
        public void ClientCopyA7I93_RtfPasteMatchesExcelCells()
        {
            // Both ranges start at column A, so the code column is index 8 (column I) even in the
            // wider copy.
            AssertClientCopy("A7-I93", codeColumn: 8);
        }

        [TestMethod, TestCategory("Integration")]
        public void ClientCopyA7O93_RtfPasteMatchesExcelCells()
        {
            AssertClientCopy("A7-O93", codeColumn: 8);
        }

        #endregion

        #region известные дефекты (#10022)
        // Описывают ещё не достигнутое поведение (включение через
        // DALRETRO_RUN_KNOWN_ISSUES=1). Без переменной завершаются как Inconclusive.

        static void KnownIssue(string description)
        {
            // Anything other than exactly "1", including an unset variable, stops the test as
            // Inconclusive before it checks anything.
            if (Environment.GetEnvironmentVariable("DALRETRO_RUN_KNOWN_ISSUES") != "1")
                Assert.Inconclusive("Известная проблема #10022, не исправлена: " + description +
                    ". Воспроизвести: DALRETRO_RUN_KNOWN_ISSUES=1.");
        }

        /// <summary>
        /// Объединение во всех строках копии: WPF убирает пустой столбец, но оставляет
        /// признак объединения - столбец уезжает влево.
        /// </summary>
        [TestMethod, TestCategory("KnownIssue")]
        public void KnownIssue_MergeAcrossEveryRow_KeepsColumn()
        {
            // The gate comes first so that, when the variable is not set, none of the test body
            // runs.
            KnownIssue("объединение во всех строках копии — WPF убирает столбец");
            // Every row merges columns 1–2, so no row has text in column 2; the expected result
            // still keeps an empty column in that position.
            var rows = PasteRtf(
                Preamble +
                "\\trowd\\clmgf\\cellx1000\\clmrg\\cellx2000\\cellx3000" +
                "\\pard\\intbl Long name 1\\cell \\cell 7326909209\\cell\\row " +
                "\\trowd\\clmgf\\cellx1000\\clmrg\\cellx2000\\cellx3000" +
                "\\pard\\intbl Long name 2\\cell \\cell 3925908009\\cell\\row }");

            AssertMatrix(new[]
            {
                new[] { "Long name 1", "", "7326909209" },
                new[] { "Long name 2", "", "3925908009" }
            }, rows);
        }

        #endregion

        #region буфер целиком - обычный текст (#10024)

        /// <summary>
        /// Перенос строки внутри ячейки таблицы RTF остаётся в ячейке и не начинает
        /// новую строку таблицы.
        /// </summary>
        [TestMethod]
        public void RtfLineBreakInCell_StaysOneRowWithLineBreak()
        {
            // \line inside a cell has to become "\n" within the same cell and must not start a
            // second row.
            var rows = PasteRtf(
                Preamble +
                "\\trowd\\cellx1000\\cellx2000\\cellx3000" +
                "\\pard\\intbl 1\\cell First\\line Second\\cell 7326909209\\cell\\row }");

            AssertMatrix(new[]
            {
                new[] { "1", "First\nSecond", "7326909209" }
            }, rows);
        }

        [TestMethod]
        public void RtfParagraphsInCell_KeepLineBreak()
        {
            // \par followed by \intbl makes two paragraphs in one cell; they are expected to be
            // joined with "\n".
            var rows = PasteRtf(
                Preamble +
                "\\trowd\\cellx1000\\cellx2000\\cellx3000" +
                "\\pard\\intbl 1\\cell First\\par\\intbl Second\\cell 7326909209\\cell\\row }");

            AssertMatrix(new[]
            {
                new[] { "1", "First\nSecond", "7326909209" }
            }, rows);
        }

        /// <summary>
        /// Ячейка в кавычках с переносом строки внутри остаётся одной ячейкой.
        /// </summary>
        [TestMethod, TestCategory("KnownIssue")]
        public void KnownIssue_PlainTextQuotedCell_StaysOneCell()
        {
            KnownIssue("кавычки и переносы в обычном тексте не из табличного редактора не разбираются");
            // Plain text goes straight to SplitPastedText, without RTF; the expected split is the
            // one ParseExcelTsv gives for this input.
            var rows = RtfLoader.SplitPastedText("1\t\"First\nSecond\"\t7326909209\r\n");

            AssertMatrix(new[]
            {
                new[] { "1", "First\nSecond", "7326909209" }
            }, rows);
        }

        [TestMethod, TestCategory("KnownIssue")]
        public void KnownIssue_RowFullyCoveredByMerge_KeepsRowPosition()
        {
            KnownIssue("строка, целиком занятая вертикальным объединением, удаляется при разборе текста");
            // The third row has no text, and its first cell is only the continuation of the
            // vertical merge from the row above.
            var rows = PasteRtf(
                Preamble +
                "\\trowd\\cellx1000\\cellx2000\\cellx3000\\pard\\intbl No\\cell Name\\cell Code\\cell\\row " +
                "\\trowd\\clvmgf\\cellx1000\\cellx2000\\cellx3000\\pard\\intbl Group\\cell A\\cell 7326909209\\cell\\row " +
                "\\trowd\\clvmrg\\cellx1000\\cellx2000\\cellx3000\\pard\\intbl \\cell \\cell \\cell\\row " +
                "\\trowd\\cellx1000\\cellx2000\\cellx3000\\pard\\intbl X\\cell B\\cell 3925908009\\cell\\row }");

            AssertMatrix(new[]
            {
                new[] { "No", "Name", "Code" },
                new[] { "Group", "A", "7326909209" },
                new[] { "", "", "" },
                new[] { "X", "B", "3925908009" }
            }, rows);
        }

        #endregion
    }
}
