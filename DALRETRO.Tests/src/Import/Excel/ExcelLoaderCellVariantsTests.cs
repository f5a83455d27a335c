/*
 * Encodes one small invoice sheet in several xlsx markups and requires each to load into the same
 * grid as the unmodified fixture. Further tests check how a numeric cell's style decides its
 * loaded text: built-in date id 14, custom codes registered under id 164, and a quote-prefixed
 * style. Each test starts from a fresh fixture, because the markup switches mutate the one they
 * are given. Row keys in the grid are zero-based, so A1 is row 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import.Excel
{
    /// <summary>
    /// Варианты разметки, в которых одни и те же данные лежат в xlsx по-разному:
    /// sharedStrings, инлайн-строки, строки из фрагментов форматированного текста, ячейки без атрибута r,
    /// строки без атрибута r, числа, оформленные в формате даты или числа. Каждый тест строит
    /// пакет, загружает его и сверяет с ожидаемой сеткой ExcelLoaderHarness.ExpectedGrid.
    /// </summary>
    [TestClass]
    public class ExcelLoaderCellVariantsTests
    {
        /// <summary>
        /// Every value, including the numbers and codes, is set as text. The baseline therefore has
        /// no numeric formatting to apply.
        /// </summary>
        static XlsxFixture Invoice()
        {
            var book = new XlsxFixture();
            book.AddSheet("Лист1")
                .Set("A1", "№").Set("B1", "Наименование").Set("C1", "Код")
                .Set("A2", "1").Set("B2", "Подшипник 6204").Set("C2", "8482100000")
                .Set("A3", "2").Set("B3", "Ремень приводной").Set("C3", "4010390000");
            return book;
        }

        static void AssertLoadsAsInvoice(XlsxFixture book)
        {
            // The expectation comes from a newly built invoice, not from the book under test, so
            // markup changes on that book cannot leak into what is expected.
            var expected = ExcelLoaderHarness.ExpectedGrid(Invoice().Sheets[0]);
            var actual = ExcelLoaderHarness.Load(book.ToBytes()).Grid();

            // The comparison ignores order and checks that the same row, column and text entries
            // are present on both sides.
            CollectionAssert.AreEquivalent(expected.ToList(), actual.ToList(),
                "ожидалось: " + ExcelLoaderHarness.Describe(expected) + "\r\nполучено: " + ExcelLoaderHarness.Describe(actual));
        }

        [TestMethod]
        public void SharedStrings_Baseline() => AssertLoadsAsInvoice(Invoice());

        [TestMethod]
        public void InlineStrings_LoadLikeSharedStrings()
        {
            var book = Invoice();
            foreach (var cell in book.Sheets[0].Cells.Values)
                cell.Kind = XlsxFixture.CellKind.InlineString;

            AssertLoadsAsInvoice(book);
        }

        [TestMethod]
        public void RichTextSharedStrings_AreConcatenated()
        {
            var book = Invoice();
            foreach (var cell in book.Sheets[0].Cells.Values)
                cell.RichText = true;

            AssertLoadsAsInvoice(book);
        }

        [TestMethod]
        public void CellsWithoutReference_LoadByPosition()
        {
            var book = Invoice();
            book.OmitCellReferences = true;

            AssertLoadsAsInvoice(book);
        }

        [TestMethod]
        public void RowsWithoutIndex_LoadByPosition()
        {
            var book = Invoice();
            book.OmitRowIndexes = true;

            AssertLoadsAsInvoice(book);
        }

        [TestMethod]
        public void CellFormatWithoutNumFmtId_TreatedAsGeneral()
        {
            var book = Invoice();
            // Xf 0 is General and xf 1 has no numFmtId at all. Every cell points at xf 1, which
            // must behave as General.
            book.CellXfs = new List<XlsxFixture.CellXf>
            {
                new XlsxFixture.CellXf { NumFmtId = 0 },          // xf с форматом General
                new XlsxFixture.CellXf(),                         // xf без атрибута numFmtId совсем
            };
            foreach (var cell in book.Sheets[0].Cells.Values)
                cell.StyleIndex = 1;

            AssertLoadsAsInvoice(book);
        }

        [TestMethod]
        public void StyleIndexOutOfRange_TreatedAsGeneral()
        {
            var book = Invoice();
            book.CellXfs = new List<XlsxFixture.CellXf> { new XlsxFixture.CellXf { NumFmtId = 0 } };
            // Only B2 references a style index beyond the one-entry table. Loading must fall back
            // to General for it rather than fail or skip the cell.
            book.Sheets[0].Cells["B2"].StyleIndex = 7;        // индекса нет в таблице xf

            AssertLoadsAsInvoice(book);
        }

        [TestMethod]
        public void NumberWithDateFormat_IsFormattedAsDate()
        {
            // 45000 суток от 1899-12-30 — это 2023-03-15.
            var book = new XlsxFixture
            {
                CellXfs = new List<XlsxFixture.CellXf>
                {
                    new XlsxFixture.CellXf { NumFmtId = 0 },        // 0: General
                    new XlsxFixture.CellXf { NumFmtId = 14 },       // 1: встроенный формат даты
                },
            };
            book.AddSheet("Лист1").Set("A1", "Дата").Set("A2", "45000", XlsxFixture.CellKind.Number, 1);

            var grid = ExcelLoaderHarness.Load(book.ToBytes()).Grid();
            // Row 1 is A2. The date comes out as dd.MM.yyyy.
            Assert.AreEqual("15.03.2023", grid[Tuple.Create(1, "A")]);
        }

        /// <summary>Загружает число в ячейке A1 с пользовательским форматом 164 и возвращает загруженный текст.</summary>
        static string LoadNumberWithCustomFormat(string formatCode, string storedValue)
        {
            // 164 lies outside the built-in format ids, so the loader has to look the code up in
            // NumberFormats.
            var book = new XlsxFixture
            {
                CellXfs = new List<XlsxFixture.CellXf>
                {
                    new XlsxFixture.CellXf { NumFmtId = 0 },
                    new XlsxFixture.CellXf { NumFmtId = 164 },
                },
                NumberFormats = { [164] = formatCode },
            };
            book.AddSheet("Лист1").Set("A1", storedValue, XlsxFixture.CellKind.Number, 1);

            return ExcelLoaderHarness.Load(book.ToBytes()).Grid()[Tuple.Create(0, "A")];
        }

        [TestMethod]
        public void NumberWithLettersInFormatLiterals_StaysNumber()
        {
            // Буквы в литералах формата не делают число текстом: загружается число в пределах округления формата.
            var storedValues = new Dictionary<string, double>
            {
                ["0.00\" kgs\""] = 0.005, ["0.00\" pcs\""] = 0.005, [@"0.000\m"] = 0.0005,
                ["#,##0.00\" sum\";[Red]-#,##0.00\" sum\""] = 0.005, ["0.00_m"] = 0.005, ["0.00*s"] = 0.005,
                ["[Blue]0.00"] = 0.005, ["#,##0\" шт.\""] = 0.5,
            };
            var broken = new List<string>();
            foreach (var entry in storedValues)
            {
                var shown = LoadNumberWithCustomFormat(entry.Key, "75.32");
                // The shown text must parse as a number. The extra 1e-9 absorbs binary rounding of
                // 75.32.
                if (!(ExcelLoader.GetDouble(shown, out double value)
                      && Math.Abs(value - 75.32) <= entry.Value + 1e-9))
                    broken.Add("«" + entry.Key + "» → '" + shown + "'");
            }
            Assert.AreEqual(0, broken.Count, "число 75.32 загружено не числом: " + string.Join("; ", broken));
        }

        [TestMethod]
        public void NumberWithCustomDateFormat_IsFormattedAsDate()
        {
            var broken = new List<string>();
            // All of these codes must load as the same dd.MM.yyyy text, whatever their own
            // pattern, locale tag, time part or second section. That includes mmm-yy, which itself
            // shows no day.
            foreach (var code in new[] { "dd/mm/yyyy", "[$-419]d mmmm yyyy\" г.\"",
                                         "yyyy-mm-dd hh:mm", "mmm-yy", @"d.m.yy;@" })
            {
                var shown = LoadNumberWithCustomFormat(code, "45000");
                if (shown != "15.03.2023") broken.Add("«" + code + "» → '" + shown + "'");
            }
            Assert.AreEqual(0, broken.Count, string.Join("; ", broken));
        }

        [TestMethod]
        public void QuotePrefixedText_IsNotConvertedToDate()
        {
            // xf с quotePrefix="1" — ячейка-текст, число в ней только надпись; даже формат даты
            // не даёт права превращать её в дату.
            var book = new XlsxFixture
            {
                CellXfs = new List<XlsxFixture.CellXf>
                {
                    new XlsxFixture.CellXf { NumFmtId = 0 },
                    new XlsxFixture.CellXf { NumFmtId = 14, QuotePrefix = true },
                },
            };
            // The value is a shared string, not a number, and its style combines a date format
            // with a quote prefix. The text must come back unchanged.
            book.AddSheet("Лист1").Set("A1", "45000", XlsxFixture.CellKind.SharedString, 1);

            var grid = ExcelLoaderHarness.Load(book.ToBytes()).Grid();
            Assert.AreEqual("45000", grid[Tuple.Create(0, "A")]);
        }
    }
}
