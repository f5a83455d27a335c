/*
 * Tests that both Excel loaders, the Import one and the Vsklad one, behave the same when driven
 * through the private Loader wrapper. The cases are a source held open for writing by another
 * handle, an unset TEMP variable, and a source replaced after the loader was created. SetUp gives
 * each test its own directory from ExcelLoaderHarness.NewTempDirectory and saves TEMP. TearDown
 * puts TEMP back and deletes the directory. Books come from XlsxFixture with "Наименование" in A1
 * and a marker in A2, and Values flattens a loaded table into strings so runs can be compared.
 */
using System;
using System.IO;
using System.Linq;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import.Excel
{
    [TestClass]
    public class ExcelLoaderStreamTests
    {
        /// <summary>
        /// Per-test folder holding the written books and their copies; deleted recursively in
        /// TearDown.
        /// </summary>
        private string directory;

        /// <summary>
        /// TEMP as it was before the test; MissingTempEnvironment_DoesNotPreventImport clears it,
        /// so it must be restored.
        /// </summary>
        private string savedTemp;

        [TestInitialize]
        public void SetUp()
        {
            directory = ExcelLoaderHarness.NewTempDirectory();
            savedTemp = Environment.GetEnvironmentVariable("TEMP");
        }

        [TestCleanup]
        public void TearDown()
        {
            // TEMP is restored before the delete, so a failed delete still leaves the variable as
            // it was found.
            Environment.SetEnvironmentVariable("TEMP", savedTemp);
            Directory.Delete(directory, true);
        }

        /// <summary>
        /// Builds a one-sheet book named after the marker, so two calls with different markers give
        /// two distinguishable files in the test folder.
        /// </summary>
        private string WriteBook(string marker)
        {
            var spec = new XlsxFixture();
            spec.AddSheet("Лист1")
                .Set("A1", "Наименование", XlsxFixture.CellKind.SharedString)
                .Set("A2", marker, XlsxFixture.CellKind.SharedString);

            return spec.WriteTo(directory, marker + ".xlsx");
        }

        private static string[] Values(System.Data.DataTable table)
        {
            // Import cells are tested first and every other cell is cast to the Vsklad type.
            // ItemArray order yields values row by row, left to right, so the book from WriteBook
            // gives {"Наименование", marker}.
            return table.Rows.Cast<System.Data.DataRow>()
                .SelectMany(row => row.ItemArray)
                .Select(cell => cell is CellDataType ? ((CellDataType)cell).StrValue
                    : ((DALRETRO.Infrastructure.Vsklad.CellDataType)cell).StrValue)
                .ToArray();
        }

        /// <summary>Файл, открытый другой программой на запись, читается обоими загрузчиками, а исходник не меняется.</summary>
        [TestMethod]
        public void SourceOpenForWriting_ReadsBothFormatsWithoutModifyingSource()
        {
            var xlsx = WriteBook("СВОЯ");
            // The .xls sample is found relative to the test binaries' base directory, one level
            // up.
            var xls = Path.GetFullPath(Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory, "..", "DALRETRO.Tests", "TestData", "Invoices", "LDO-06.xls"));

            foreach (var original in new[] { xlsx, xls })
            {
                // The test locks a copy so the fixture file and the shared sample are never held
                // open; the name keeps the source extension, which the loaders may use to pick a
                // format.
                var path = Path.Combine(directory, "open" + Path.GetExtension(original));
                System.IO.File.Copy(original, path, true);

                // Bytes before any load, compared at the end to show that no loader run wrote to
                // the source.
                var before = System.IO.File.ReadAllBytes(path);

                foreach (var useVsklad in new[] { false, true })
                {
                    // Baseline values read while no other handle is open; the locked read must
                    // match them exactly.
                    string[] whileClosedForWriting;

                    using (var closed = new Loader(path, useVsklad))
                        whileClosedForWriting = Values(closed.Load());

                    // Внешняя программа открыла файл для записи.
                    using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                    using (var opened = new Loader(path, useVsklad))
                        CollectionAssert.AreEqual(whileClosedForWriting, Values(opened.Load()),
                            Path.GetExtension(original) + "; Vsklad=" + useVsklad);
                }

                // Checked only after all four runs (two modes, locked and unlocked), so a write by
                // any of them fails here.
                CollectionAssert.AreEqual(before, System.IO.File.ReadAllBytes(path), "Исходник изменён");
            }
        }

        [TestMethod]
        public void MissingTempEnvironment_DoesNotPreventImport()
        {
            var path = WriteBook("СВОЯ");

            // Импорт не должен зависеть от переменной TEMP.
            Environment.SetEnvironmentVariable("TEMP", null);

            // The same expectation holds for both loaders while TEMP is unset.
            foreach (var useVsklad in new[] { false, true })
            {
                using (var loader = new Loader(path, useVsklad))
                    CollectionAssert.AreEqual(new[] { "Наименование", "СВОЯ" }, Values(loader.Load()));
            }
        }

        /// <summary>
        /// Загрузчик держит снимок исходника: замена файла после создания загрузчика
        /// не влияет на Load, а таблица переживает Close и повторное Close.
        /// </summary>
        [TestMethod]
        public void SourceCanBeReplaced_LoaderKeepsSnapshot_AndTableSurvivesRepeatedClose()
        {
            var original = WriteBook("КНИГА_A");
            // Two books that differ only in the A2 marker, so the result shows which file was
            // read.
            var replacement = WriteBook("КНИГА_B");

            foreach (var useVsklad in new[] { false, true })
            {
                // One fixed path reused by both modes; the overwriting copy resets it to book A
                // before each iteration.
                var path = Path.Combine(directory, "source.xlsx");
                System.IO.File.Copy(original, path, true);

                using (var loader = new Loader(path, useVsklad))
                {
                    // Загрузчик не держит исходник открытым: эксклюзивное открытие проходит.
                    using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                    }

                    // Исходник заменяется до Load.
                    System.IO.File.Copy(replacement, path, true);

                    // Load runs after the source was replaced, yet the expected marker is КНИГА_A,
                    // so the content must have been captured when the loader was constructed.
                    var loaded = loader.Load();
                    // Two explicit Dispose calls plus the one from using make three Close calls;
                    // the table from Load is read only afterwards.
                    loader.Dispose();
                    loader.Dispose();

                    CollectionAssert.AreEqual(new[] { "Наименование", "КНИГА_A" }, Values(loaded));
                }
            }
        }

        /// <summary>
        /// Обёртка над двумя независимыми загрузчиками, у которых нет общего предка.
        /// </summary>
        private sealed class Loader : IDisposable
        {
            /// <summary>
            /// Exactly one of the two fields is set, chosen by useVsklad; Load and Dispose branch
            /// on import being null.
            /// </summary>
            private readonly ExcelLoader import;

            private readonly DALRETRO.Infrastructure.Vsklad.ExcelLoader vsklad;

            public Loader(string path, bool useVsklad)
            {
                if (useVsklad)
                {
                    // The Vsklad loader is given null for its second argument, the Import loader a
                    // fixed date.
                    vsklad = new DALRETRO.Infrastructure.Vsklad.ExcelLoader(path, null);
                    return;
                }

                import = new ExcelLoader(path, new DateTime(2026, 10, 16));
            }

            public System.Data.DataTable Load()
            {
                if (import == null)
                    return vsklad.LoadFromFile(vsklad.GetDefaultSheetName());

                return import.LoadFromFile(import.GetDefaultSheetName());
            }

            /// <summary>
            /// Must tolerate repeated calls, because the replacement test disposes explicitly and
            /// then again through using.
            /// </summary>
            public void Dispose()
            {
                if (import != null)
                    import.Close();
                else
                    vsklad.Close();
            }
        }
    }
}
