/*
 * Checks that the Excel loader accepts macro-enabled and template workbooks and rejects other file
 * kinds. Every test builds the same small invoice workbook with XlsxFixture and writes it under a
 * chosen extension. It then loads the file through ExcelLoaderHarness inside a fresh temporary
 * directory, which a finally block deletes. The first test compares each variant's default sheet
 * and cell grid with a plain .xlsx reference. The others check that loading leaves a macro-enabled
 * file byte-for-byte unchanged, and that .zip, .xlsb and .csv fail with one fixed message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using DALRETRO.Tests.Import.Excel;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import.Excel
{
    [TestClass]
    public class ExcelLoaderFileKindsTests
    {
        /// <summary>
        /// Builds a new workbook on each call, with a header row and two item rows on the sheet
        /// "Лист2"; the C-column codes are stored as numbers. Tests set content type and VBA flags
        /// on their own copy, so no setting carries over to another case.
        /// </summary>
        private static XlsxFixture Invoice()
        {
            var book = new XlsxFixture();
            book.AddSheet("Лист2")
                .Set("A1", "№", XlsxFixture.CellKind.SharedString)
                .Set("B1", "Наименование", XlsxFixture.CellKind.SharedString)
                .Set("C1", "код ТН ВЭД", XlsxFixture.CellKind.SharedString)
                .Set("A2", "1", XlsxFixture.CellKind.Number)
                .Set("B2", "03-103 Колодец МКС-300", XlsxFixture.CellKind.SharedString)
                .Set("C2", "3925908009", XlsxFixture.CellKind.Number)
                .Set("A3", "2", XlsxFixture.CellKind.Number)
                .Set("B3", "03-113 Заглушка секции", XlsxFixture.CellKind.SharedString)
                .Set("C3", "3926909709", XlsxFixture.CellKind.Number);
            return book;
        }

        private static string Write(XlsxFixture book, string directory, string extension)
        {
            // Расширение независимо от содержимого: на выбор загрузчика влияет
            // только оно.
            return book.WriteTo(directory, "book" + extension);
        }

        /// <summary>
        /// The upper-case ".XLSM" entry checks that the extension is matched regardless of case.
        /// The last entry pairs the .xlsm name with the ordinary workbook content type and no VBA
        /// part, so the name and the package contents disagree.
        /// </summary>
        [TestMethod]
        public void MacroEnabledAndTemplateWorkbooks_LoadSameDataAsXlsx()
        {
            // Контроль: обычная книга открывается. Без него
            // провал ниже можно было бы принять за «xlsm вообще не читается».
            var variants = new[]
            {
                (Ext: ".xlsm", ContentType: "application/vnd.ms-excel.sheet.macroEnabled.main+xml", Vba: true),
                (Ext: ".XLSM", ContentType: "application/vnd.ms-excel.sheet.macroEnabled.main+xml", Vba: true),
                (Ext: ".xltx", ContentType: "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml", Vba: false),
                (Ext: ".xltm", ContentType: "application/vnd.ms-excel.template.macroEnabled.main+xml", Vba: true),
                (Ext: ".xlsm", ContentType: "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml", Vba: false)};

            var directory = ExcelLoaderHarness.NewTempDirectory();
            try
            {
                var reference = ExcelLoaderHarness.Load(Write(Invoice(), directory, ".xlsx"));
                var referenceGrid = reference.Grid();
                // Invoice puts this code in C2, and the grid key (1, "C") is where that value
                // lands.
                Assert.AreEqual("3925908009", referenceGrid[Tuple.Create(1, "C")],
                    "контроль самой таблицы");

                var failures = new List<string>();
                // Each failure is collected rather than asserted at once, so a single run reports
                // every variant that breaks.
                foreach (var variant in variants)
                {
                    var book = Invoice();
                    book.WorkbookContentType = variant.ContentType;
                    book.WithVbaProject = variant.Vba;
                    var label = variant.Ext + " (" + variant.ContentType
                                + (variant.Vba ? ", vbaProject" : "") + ")";
                    try
                    {
                        // Each variant is written to its own GUID-named subdirectory because both
                        // ".xlsm" entries would otherwise write the same "book.xlsm".
                        var loaded = ExcelLoaderHarness.Load(
                            Write(book, Path.Combine(directory, Guid.NewGuid().ToString("N")), variant.Ext));
                        // Both grids are sorted by the key's string form, so SequenceEqual
                        // compares contents and not dictionary enumeration order.
                        if (loaded.DefaultSheet != reference.DefaultSheet
                            || !loaded.Grid().OrderBy(p => p.Key.ToString())
                                  .SequenceEqual(referenceGrid.OrderBy(p => p.Key.ToString())))
                        {
                            failures.Add(label + ": данные отличаются — " + ExcelLoaderHarness.Describe(loaded.Grid()));
                        }
                    }
                    catch (Exception exception)
                    {
                        // A thrown exception counts as a failure for that variant only, and the
                        // loop goes on to the next variant.
                        failures.Add(label + ": " + exception.GetType().Name + " " + exception.Message);
                    }
                }
                Assert.AreEqual(0, failures.Count, string.Join("\r\n", failures));
            }
            finally
            {
                // The delete is recursive, so it also removes the per-variant subdirectories.
                Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// Hashes the .xlsm file before and after loading. Equal SHA-256 values mean the loader
        /// changed no byte, including the VBA part.
        /// </summary>
        [TestMethod]
        public void MacroEnabledWorkbook_IsNotModified()
        {
            var book = Invoice();
            book.WorkbookContentType = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";
            book.WithVbaProject = true;

            var directory = ExcelLoaderHarness.NewTempDirectory();
            try
            {
                var path = Write(book, directory, ".xlsm");
                var before = Sha256(path);
                ExcelLoaderHarness.Load(path);
                CollectionAssert.AreEqual(before, Sha256(path));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// The file content is always a valid workbook, so only the extension can make the loader
        /// reject it. The rejection must carry exactly this message.
        /// </summary>
        [TestMethod]
        public void OtherExtensions_StillRejected()
        {
            var directory = ExcelLoaderHarness.NewTempDirectory();
            try
            {
                foreach (var extension in new[] { ".zip", ".xlsb", ".csv" })
                {
                    var path = Write(Invoice(), directory, extension);
                    try
                    {
                        ExcelLoaderHarness.Load(path);
                        Assert.Fail(extension + ": ожидалось исключение");
                    }
                    catch (AssertFailedException)
                    {
                        // Assert.Fail throws AssertFailedException. Without this rethrow, the
                        // general catch below would take it and report a message mismatch in place
                        // of the missing rejection.
                        throw;
                    }
                    catch (Exception exception)
                    {
                        Assert.AreEqual("Некорректный формат файла.", exception.Message, extension);
                    }
                }
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// Hashes the whole file through a read-only stream. Both the stream and the hash object
        /// are disposed before the result is returned.
        /// </summary>
        private static byte[] Sha256(string path)
        {
            using (var algorithm = SHA256.Create())
            using (var stream = File.OpenRead(path))
                return algorithm.ComputeHash(stream);
        }
    }
}
