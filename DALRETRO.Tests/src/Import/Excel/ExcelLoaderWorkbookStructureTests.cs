/*
 * Builds small two-sheet workbooks in memory with XlsxFixture and damages the package one way at a
 * time. It then checks through ExcelLoaderHarness that the sheet names, the default sheet and the
 * loaded cell grid come out as they would for an undamaged package. Each test starts from a fresh
 * TwoSheets fixture, changes one property (WithBookViews, ActiveTab, ExternalLinkTargets or a
 * sheet's Hyperlinks), serialises it with ToBytes or WriteTo and loads it. The file-based tests
 * write into a temporary directory that a finally block deletes, so a failed assertion leaves no
 * files behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using DALRETRO.Infrastructure.Import;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Import.Excel
{
    /// <summary>
    /// Structural defects of the package that must not block the import (defense in depth):
    ///
    /// * a valid <c>xl/workbook.xml</c> that carries no <c>bookViews</c> element;
    /// * an external-link relationship whose target is not absolute;
    /// * a malformed hyperlink stored in a cell.
    ///
    /// These need no database.
    /// </summary>
    [TestClass]
    public class ExcelLoaderWorkbookStructureTests
    {
        /// <summary>A workbook of two sheets with a few cells each.</summary>
        private static XlsxFixture TwoSheets()
        {
            // Every cell is stored as a shared string, including number-like values such as the
            // code in B2 and the 12 on the second sheet.
            var book = new XlsxFixture();
            book.AddSheet("Инвойс")
                .Set("A1", "Наименование", XlsxFixture.CellKind.SharedString)
                .Set("B1", "Код ТН ВЭД", XlsxFixture.CellKind.SharedString)
                .Set("A2", "Болт М8", XlsxFixture.CellKind.SharedString)
                .Set("B2", "7318158100", XlsxFixture.CellKind.SharedString);
            // The second sheet gives the default-sheet tests a candidate other than the first: it
            // is index 1 for ActiveTab.
            book.AddSheet("Упаковочный")
                .Set("A1", "Мест", XlsxFixture.CellKind.SharedString)
                .Set("A2", "12", XlsxFixture.CellKind.SharedString);
            return book;
        }

        [TestMethod]
        public void NoBookViews_LoadsFirstSheet()
        {
            var book = TwoSheets();
            // This removes the bookViews element entirely, so the loader has no active-tab
            // information and the first sheet is expected as the default.
            book.WithBookViews = false;

            ExcelLoaderHarness.Loaded loaded = ExcelLoaderHarness.Load(book.ToBytes());

            CollectionAssert.AreEqual(new[] { "Инвойс", "Упаковочный" }, loaded.Sheets);
            Assert.AreEqual("Инвойс", loaded.DefaultSheet);

            // AreEquivalent ignores entry order. The grid loaded without a sheet name must match
            // the first sheet's cells.
            CollectionAssert.AreEquivalent(
                ExcelLoaderHarness.ExpectedGrid(book.Sheets[0]).ToList(),
                loaded.Grid().ToList());
        }

        [TestMethod]
        public void BookViewWithoutActiveTab_LoadsFirstSheet()
        {
            var book = TwoSheets();
            book.ActiveTab = null;

            Assert.AreEqual("Инвойс", ExcelLoaderHarness.Load(book.ToBytes()).DefaultSheet);
        }

        [TestMethod]
        public void ActiveTab_SelectsThatSheet()
        {
            var book = TwoSheets();
            // ActiveTab is zero-based, so 1 selects the second sheet added in TwoSheets.
            book.ActiveTab = 1;

            Assert.AreEqual("Упаковочный", ExcelLoaderHarness.Load(book.ToBytes()).DefaultSheet);
        }

        [TestMethod]
        public void ActiveTabEqualToSheetCount_FallsBackToFirstSheet()
        {
            var book = TwoSheets();
            // With two sheets the valid indices are 0 and 1, so 2 is the first value past the end.
            book.ActiveTab = 2;

            Assert.AreEqual("Инвойс", ExcelLoaderHarness.Load(book.ToBytes()).DefaultSheet);
        }

        [TestMethod]
        public void ActiveTabFarOutOfRange_FallsBackToFirstSheet()
        {
            var book = TwoSheets();
            // uint.MaxValue lies far past any sheet index; it must also fall back instead of
            // failing the load.
            book.ActiveTab = uint.MaxValue;

            Assert.AreEqual("Инвойс", ExcelLoaderHarness.Load(book.ToBytes()).DefaultSheet);
        }

        [TestMethod]
        public void WorkbookWithoutSheets_FailsWithReadableMessage()
        {
            try
            {
                // A fixture with no AddSheet call produces a package without sheets. Loading must
                // throw, and the exact message text is what the test checks.
                ExcelLoaderHarness.Load(new XlsxFixture().ToBytes());
                Assert.Fail("ожидалось исключение");
            }
            catch (AssertFailedException)
            {
                // This rethrows so that the Assert.Fail above is not caught by the general handler
                // below and misreported as a wrong message.
                throw;
            }
            catch (Exception error)
            {
                Assert.AreEqual("В файле Excel нет листов.", error.Message);
            }
        }

        [TestMethod]
        public void MalformedExternalWorkbookLinks_DataStillLoads()
        {
            var book = TwoSheets();
            // None of these three relationship targets is an absolute URI: two mix a file prefix
            // with backslash paths, and one is relative.
            book.ExternalLinkTargets.Add("file:///\\\\https:\\vendor.example\\Documents%20and%20Settings\\x\\BOQV02.xls");
            book.ExternalLinkTargets.Add("file:///\\\\fileserver.example\\HOME\\Supplier%20costings%20v6.0%20(recovered).xls");
            book.ExternalLinkTargets.Add("../../Operator%20CBT/Pricing.xls");

            ExcelLoaderHarness.Loaded loaded = ExcelLoaderHarness.Load(book.ToBytes());

            CollectionAssert.AreEqual(new[] { "Инвойс", "Упаковочный" }, loaded.Sheets);
            CollectionAssert.AreEquivalent(ExcelLoaderHarness.ExpectedGrid(book.Sheets[0]).ToList(),
                                           loaded.Grid().ToList());
        }

        [TestMethod]
        public void MalformedHyperlinkInCell_DataStillLoads()
        {
            var book = TwoSheets();
            // Hyperlinks are keyed by cell reference, and both targets are invalid URIs. The
            // linked cells' values must still load unchanged.
            book.Sheets[0].Hyperlinks.Add(new KeyValuePair<string, string>("A2", "mailto:sales@@supplier .com>"));
            book.Sheets[0].Hyperlinks.Add(new KeyValuePair<string, string>("B2", "http://[bad host]/catalog"));

            ExcelLoaderHarness.Loaded loaded = ExcelLoaderHarness.Load(book.ToBytes());

            CollectionAssert.AreEquivalent(ExcelLoaderHarness.ExpectedGrid(book.Sheets[0]).ToList(),
                                           loaded.Grid().ToList());
        }

        /// <summary>
        /// A package that carries no workbook view, a broken external link and malformed
        /// hyperlinks must yield exactly the same data as a clean one.
        /// </summary>
        [TestMethod]
        public void PackageDecorations_DoNotChangeLoadedData()
        {
            Dictionary<Tuple<int, string>, string> clean = ExcelLoaderHarness.Load(TwoSheets().ToBytes()).Grid();

            var broken = TwoSheets();
            // All three defects go into one package, so any interaction between them would show up
            // as a grid difference.
            broken.WithBookViews = false;
            broken.ExternalLinkTargets.Add("file:///\\\\https:\\broken\\x.xls");
            broken.Sheets[0].Hyperlinks.Add(new KeyValuePair<string, string>("A1", "http://[bad"));
            Dictionary<Tuple<int, string>, string> damaged = ExcelLoaderHarness.Load(broken.ToBytes()).Grid();

            // The failure message prints both grids through Describe, so a mismatch shows the
            // differing entries directly.
            CollectionAssert.AreEquivalent(
                clean.ToList(),
                damaged.ToList(),
                "ожидалось: " + ExcelLoaderHarness.Describe(clean) + Environment.NewLine +
                "получено: " + ExcelLoaderHarness.Describe(damaged));
        }

        [TestMethod]
        public void Loading_DoesNotModifySourceFile()
        {
            var book = TwoSheets();
            book.WithBookViews = false;
            book.ExternalLinkTargets.Add("file:///\\\\https:\\broken\\x.xls");

            string dir = ExcelLoaderHarness.NewTempDirectory();
            try
            {
                string path = book.WriteTo(dir, "client.xlsx");
                // The hash is taken before any load. Any write to the file during either load
                // below changes the digest compared at the end.
                byte[] hashBefore = Sha256(path);

                ExcelLoaderHarness.Load(path);
                // The file is loaded once through the default sheet and once by sheet name,
                // covering both ways of choosing a sheet.
                ExcelLoaderHarness.Load(path, "Упаковочный");

                CollectionAssert.AreEqual(hashBefore, Sha256(path));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [TestMethod]
        public void RepeatedReadsFromOneLoader_AreConsistent()
        {
            var book = TwoSheets();
            book.ExternalLinkTargets.Add("file:///\\\\https:\\broken\\x.xls");
            string dir = ExcelLoaderHarness.NewTempDirectory();
            try
            {
                // A single ExcelLoader instance serves every call, so state it keeps between calls
                // is exercised by the repeated queries.
                var loader = new ExcelLoader(book.WriteTo(dir, "book.xlsx"), DateTime.Today);
                try
                {
                    CollectionAssert.AreEqual(loader.GetAllSheetNames(), loader.GetAllSheetNames());
                    Assert.AreEqual(loader.GetDefaultSheetName(), loader.GetDefaultSheetName());
                    // Each sheet has two rows because both sheets in TwoSheets fill rows 1 and 2.
                    Assert.AreEqual(2, loader.LoadFromFile("Инвойс").Rows.Count);
                    Assert.AreEqual(2, loader.LoadFromFile("Упаковочный").Rows.Count);
                    // Switching back to a sheet read earlier must still work.
                    Assert.AreEqual(2, loader.LoadFromFile("Инвойс").Rows.Count);
                }
                finally
                {
                    // The loader is closed even when an assertion fails, and before the outer
                    // finally deletes the directory holding its file.
                    loader.Close();
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Computes the SHA-256 digest of the file's current bytes through a read stream. The
        /// stream is disposed together with the hash object.
        /// </summary>
        private static byte[] Sha256(string path)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                return sha.ComputeHash(stream);
            }
        }
    }
}
