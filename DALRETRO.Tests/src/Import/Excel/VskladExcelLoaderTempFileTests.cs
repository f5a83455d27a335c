/*
 * Runs the same temp-file checks against the Vsklad ExcelLoader, which is constructed with null as
 * its second argument. Unlike the Import tests, SetUp redirects both TEMP and TMP to the per-test
 * folder. ReadMarker also works directly on the loaded table instead of going through
 * ExcelLoaderHarness. Each test writes its books to separate folders and deletes them itself.
 * TearDown restores both variables, resets file attributes and removes the folder. The cases are
 * concurrent reads of two books, a foreign ExcelFile.tmp held open, no leftover files for .xlsx
 * and .xls, and the error for a non-workbook file.
 */
using System;
using System.Linq;
using System.IO;
using DALRETRO.Infrastructure.Vsklad;
using System.Threading;
using System.Collections.Concurrent;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import.Excel
{
    [TestClass]
    public class VskladExcelLoaderTempFileTests
    {
        /// <summary>
        /// Per-test folder that TEMP and TMP point to; the tests expect it to stay free of files.
        /// </summary>
        private string tempDir;
        private string savedTemp;
        /// <summary>
        /// TMP is saved as well, because this class overwrites it too.
        /// </summary>
        private string savedTmp;

        [TestInitialize]
        public void SetUp()
        {
            tempDir = ExcelLoaderHarness.NewTempDirectory();
            savedTemp = Environment.GetEnvironmentVariable("TEMP");
            savedTmp = Environment.GetEnvironmentVariable("TMP");
            // Points TEMP and TMP at this test's own folder so any temp file the loader creates
            // shows up in the checks.
            Environment.SetEnvironmentVariable("TEMP", tempDir);
            Environment.SetEnvironmentVariable("TMP", tempDir);
        }

        [TestCleanup]
        public void TearDown()
        {
            // TEMP and TMP are restored first so later tests get the old values even if deleting
            // the folder fails.
            Environment.SetEnvironmentVariable("TEMP", savedTemp);
            Environment.SetEnvironmentVariable("TMP", savedTmp);

            // Сбросить атрибуты файлов — иначе Directory.Delete может не удалить каталог.
            foreach (var file in Directory.GetFiles(tempDir))
                System.IO.File.SetAttributes(file, FileAttributes.Normal);

            // Removes the per-test folder and everything in it; read-only or hidden attributes
            // were cleared just above.
            Directory.Delete(tempDir, true);
        }

        private string WriteBook(string marker)
        {
            var spec = new XlsxFixture();
            spec.AddSheet("Лист1")
                .Set("A1", "Наименование", XlsxFixture.CellKind.SharedString)
                .Set("A2", marker, XlsxFixture.CellKind.SharedString);

            // A separate folder per book keeps the book itself out of the tempDir file checks.
            var path = Path.Combine(ExcelLoaderHarness.NewTempDirectory(), marker + ".xlsx");
            System.IO.File.WriteAllBytes(path, spec.ToBytes());
            return path;
        }

        /// <summary>Читает ячейку A2 книги — маркер, по которому видно, из какого файла шло чтение.</summary>
        private static string ReadMarker(string path)
        {
            var loader = new ExcelLoader(path, null);
            try
            {
                var table = loader.LoadFromFile(loader.GetDefaultSheetName());
                // Row 1 of the table is A2 under the A1 header; the column is looked up by the
                // name "A", and the cell is cast to the Vsklad CellDataType.
                return ((CellDataType)table.Rows[1]["A"]).StrValue;
            }
            finally
            {
                // Close runs even when loading or the cast throws, so a failed read in the
                // parallel test still releases the loader.
                loader.Close();
            }
        }

        [TestMethod]
        public void ParallelLoaders_EachReadsOwnFile()
        {
            var markers = new[] { "КНИГА_A", "КНИГА_B" };
            var paths = markers.Select(WriteBook).ToArray();
            var failures = new ConcurrentQueue<string>();
            // Two participants: each round waits until both threads arrive, so the two reads
            // overlap.
            var barrier = new Barrier(markers.Length);

            var threads = Enumerable.Range(0, markers.Length).Select(t => new Thread(() =>
            {
                // 300 rounds per thread; the message divides failures by 300 × markers.Length,
                // that is 600.
                for (var i = 0; i < 300; i++)
                {
                    barrier.SignalAndWait();

                    try
                    {
                        var m = ReadMarker(paths[t]);
                        // Any marker other than this thread's own, including one from the other
                        // book, counts as a failure.
                        if (m != markers[t])
                            failures.Enqueue(string.Format("#{0} {1}: прочитано «{2}»", i, markers[t], m));
                    }
                    catch (Exception ex)
                    {
                        // Catching here keeps the thread alive so the barrier stays balanced;
                        // otherwise the other thread would wait forever.
                        failures.Enqueue(string.Format("#{0} {1}: {2}: {3}", i, markers[t], ex.GetType().Name, ex.Message));
                    }
                }
            })).ToArray();

            foreach (var thread in threads)
                thread.Start();

            foreach (var thread in threads)
                thread.Join();

            // Both book folders are removed before asserting, so a failure still cleans them up.
            foreach (var path in paths)
                Directory.Delete(Path.GetDirectoryName(path), true);

            // The first 10 entries are enough to tell a wrong marker apart from an exception.
            Assert.AreEqual(0, failures.Count, "сбоев " + failures.Count + " из " + (300 * markers.Length) + ":\n"
                + string.Join("\n", failures.Take(10)));
        }

        [TestMethod]
        public void ForeignExcelFileTmpInUse_LoaderWorksAndLeavesItAlone()
        {
            var path = WriteBook("СВОЯ");

            // Чужой ExcelFile.tmp во временном каталоге, открытый другим процессом.
            var foreign = Path.Combine(tempDir, "ExcelFile.tmp");
            // The foreign file sits directly in tempDir, where the loader would place a temp file
            // of that name.
            System.IO.File.WriteAllText(foreign, "чужая копия");

            try
            {
                // This read handle allows other readers only, so the loader cannot overwrite or
                // remove the file while it is open.
                using (new FileStream(foreign, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Assert.AreEqual("СВОЯ", ReadMarker(path));
                }

                // The foreign text must survive the load unchanged.
                Assert.AreEqual("чужая копия", System.IO.File.ReadAllText(foreign));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }

        [TestMethod]
        public void Load_LeavesNoTempFiles()
        {
            var path = WriteBook("СВОЯ");

            try
            {
                var loader = new ExcelLoader(path, null);
                // Nothing may appear in tempDir after construction, even before any sheet is read.
                CollectionAssert.AreEqual(new string[0], Directory.GetFiles(tempDir), "после конструктора");

                loader.LoadFromFile(loader.GetDefaultSheetName());
                loader.Close();

                CollectionAssert.AreEqual(new string[0], Directory.GetFiles(tempDir), "после Close");
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }

        [TestMethod]
        public void Xls_LoadsAndLeavesNoTempFiles()
        {
            var path = Path.GetFullPath(Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory, "..", "DALRETRO.Tests", "TestData", "Invoices", "LDO-06.xls"));

            // The .xls sample is loaded in place from the test data folder, with no copy to clean
            // up.
            var loader = new ExcelLoader(path, null);
            CollectionAssert.AreEqual(new string[0], Directory.GetFiles(tempDir), "после конструктора");

            var table = loader.LoadFromFile(loader.GetDefaultSheetName());
            loader.Close();

            // Rows must be present, so an empty load cannot pass the file check by doing nothing.
            Assert.IsTrue(table.Rows.Count > 0);
            CollectionAssert.AreEqual(new string[0], Directory.GetFiles(tempDir), "после Close");
        }

        [TestMethod]
        public void InvalidFormat_ThrowsAndLeavesNoTempFiles()
        {
            // The fake workbook is kept outside tempDir so it is not counted as a leftover.
            var dir = ExcelLoaderHarness.NewTempDirectory();
            var fake = Path.Combine(dir, "not_excel.xlsx");
            System.IO.File.WriteAllText(fake, "это не xlsx");

            try
            {
                Exception error = null;
                // The constructor alone must reject the file; no Close follows because no loader
                // is returned.
                try { new ExcelLoader(fake, null); }
                catch (Exception e) { error = e; }

                Assert.IsNotNull(error);
                // The exact message text is expected, the same one the Import loader gives.
                Assert.AreEqual("Некорректный формат файла.", error.Message);
                // A rejected file must leave no partial temp copy behind.
                CollectionAssert.AreEqual(new string[0], Directory.GetFiles(tempDir));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
