/*
 * Tests that the Import ExcelLoader leaves no files in the temporary directory and reads only its
 * own source. SetUp points TEMP at a fresh per-test folder, so any file the loader creates there
 * shows up in Directory.GetFiles(tempDir). TearDown restores TEMP, clears file attributes and
 * deletes the folder. Books are written by WriteBook into their own folders and read back through
 * ExcelLoaderHarness.Load. The cases are 2 × 300 concurrent reads, a foreign ExcelFile.tmp held
 * open in the folder, the .xlsx and .xls paths from constructor to Close, and a file that is not a
 * workbook.
 */
using System;
using System.Linq;
using System.IO;
using DALRETRO.Infrastructure.Import;
using System.Threading;
using System.Collections.Concurrent;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import.Excel
{
    [TestClass]
    public class ExcelLoaderTempFileTests
    {
        /// <summary>
        /// Folder that TEMP points to during the test; the tests expect it to contain no files
        /// after loading.
        /// </summary>
        private string tempDir;
        /// <summary>
        /// TEMP value before the test, restored in TearDown.
        /// </summary>
        private string savedTemp;

        [TestInitialize]
        public void SetUp()
        {
            tempDir = ExcelLoaderHarness.NewTempDirectory();
            savedTemp = Environment.GetEnvironmentVariable("TEMP");
            // Only TEMP is redirected here; TMP keeps its value.
            Environment.SetEnvironmentVariable("TEMP", tempDir);
        }

        [TestCleanup]
        public void TearDown()
        {
            Environment.SetEnvironmentVariable("TEMP", savedTemp);

            // Сбросить атрибуты файлов — иначе Directory.Delete может не удалить каталог.
            foreach (var file in Directory.GetFiles(tempDir))
                System.IO.File.SetAttributes(file, FileAttributes.Normal);

            // Recursive, so any subfolders go too; file attributes were reset just above.
            Directory.Delete(tempDir, true);
        }

        private string WriteBook(string marker)
        {
            var spec = new XlsxFixture();
            spec.AddSheet("Лист1")
                .Set("A1", "Наименование", XlsxFixture.CellKind.SharedString)
                .Set("A2", marker, XlsxFixture.CellKind.SharedString);

            // Each book gets its own new folder; callers delete it through
            // Path.GetDirectoryName(path).
            var path = Path.Combine(ExcelLoaderHarness.NewTempDirectory(), marker + ".xlsx");
            System.IO.File.WriteAllBytes(path, spec.ToBytes());
            return path;
        }

        /// <summary>Читает ячейку A2 книги — маркер, по которому видно, из какого файла шло чтение.</summary>
        private static string ReadMarker(string path)
        {
            var loaded = ExcelLoaderHarness.Load(path, null);
            // Grid rows count from 0 at the table start, so row 1, column "A" is A2 below the A1
            // header. If the key is missing, the indexer throws, and the parallel test records
            // that as a failure.
            return loaded.Grid()[Tuple.Create(1, "A")];
        }

        [TestMethod]
        public void ParallelLoaders_EachReadsOwnFile()
        {
            var markers = new[] { "КНИГА_A", "КНИГА_B" };
            var paths = markers.Select(WriteBook).ToArray();
            var failures = new ConcurrentQueue<string>();
            // Participant count equals the thread count, so in each round both loaders start at
            // the same moment.
            var barrier = new Barrier(markers.Length);

            var threads = Enumerable.Range(0, markers.Length).Select(t => new Thread(() =>
            {
                // 300 rounds per thread, which is the 300 × markers.Length total shown in the
                // failure message.
                for (var i = 0; i < 300; i++)
                {
                    barrier.SignalAndWait();

                    try
                    {
                        var m = ReadMarker(paths[t]);
                        // Reading the other thread's marker would mean the two loaders shared a
                        // file or state.
                        if (m != markers[t])
                            failures.Enqueue(string.Format("#{0} {1}: прочитано «{2}»", i, markers[t], m));
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are queued, not rethrown: a dead thread would leave its
                        // partner blocked at SignalAndWait and lose the remaining rounds.
                        failures.Enqueue(string.Format("#{0} {1}: {2}: {3}", i, markers[t], ex.GetType().Name, ex.Message));
                    }
                }
            })).ToArray();

            foreach (var thread in threads)
                thread.Start();

            foreach (var thread in threads)
                thread.Join();

            // Book folders are deleted before the assert, so a failing run does not leave them
            // behind.
            foreach (var path in paths)
                Directory.Delete(Path.GetDirectoryName(path), true);

            // The count covers every failure, but the message lists only the first 10.
            Assert.AreEqual(0, failures.Count, "сбоев " + failures.Count + " из " + (300 * markers.Length) + ":\n"
                + string.Join("\n", failures.Take(10)));
        }

        [TestMethod]
        public void ForeignExcelFileTmpInUse_LoaderWorksAndLeavesItAlone()
        {
            var path = WriteBook("СВОЯ");

            // Чужой ExcelFile.tmp во временном каталоге, открытый другим процессом.
            var foreign = Path.Combine(tempDir, "ExcelFile.tmp");
            System.IO.File.WriteAllText(foreign, "чужая копия");

            try
            {
                // With FileShare.Read, other opens may read the file but not write or delete it
                // while the test reads its own book.
                using (new FileStream(foreign, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Assert.AreEqual("СВОЯ", ReadMarker(path));
                }

                // After the handle is released, the foreign file must still hold its original
                // text.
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
                var loader = new ExcelLoader(path, new DateTime(2026, 10, 16));
                // Checked right after construction, before any load, so nothing may be created
                // even briefly and left behind.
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
            // Shared .xls sample; it is not copied, so nothing is deleted afterwards.
            var path = Path.GetFullPath(Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory, "..", "DALRETRO.Tests", "TestData", "Invoices", "LDO-06.xls"));

            var loader = new ExcelLoader(path, new DateTime(2026, 10, 16));
            CollectionAssert.AreEqual(new string[0], Directory.GetFiles(tempDir), "после конструктора");

            var table = loader.LoadFromFile(loader.GetDefaultSheetName());
            loader.Close();

            // At least one row, so the .xls path really loaded data before the temp folder check.
            Assert.IsTrue(table.Rows.Count > 0);
            CollectionAssert.AreEqual(new string[0], Directory.GetFiles(tempDir), "после Close");
        }

        [TestMethod]
        public void InvalidFormat_ThrowsAndLeavesNoTempFiles()
        {
            // The fake file lives outside tempDir, so only files the loader creates would appear
            // in the check.
            var dir = ExcelLoaderHarness.NewTempDirectory();
            var fake = Path.Combine(dir, "not_excel.xlsx");
            System.IO.File.WriteAllText(fake, "это не xlsx");

            try
            {
                Exception error = null;
                // Only the constructor runs; its failure must carry the format message and leave
                // the folder empty.
                try { new ExcelLoader(fake, new DateTime(2026, 10, 16)); }
                catch (Exception e) { error = e; }

                Assert.IsNotNull(error);
                Assert.AreEqual("Некорректный формат файла.", error.Message);
                CollectionAssert.AreEqual(new string[0], Directory.GetFiles(tempDir));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
