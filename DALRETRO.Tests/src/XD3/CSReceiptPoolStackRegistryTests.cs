/*
 * Integration tests that rebuild an XD3 declaration fixture, load it as a CSReceipt, post it to
 * the CSParts registry and read the posted rows back to check how invoice rows are grouped into
 * parties and which resources and attributes each party keeps. Each test runs in a fixed order:
 * load the rebuilt file, distribute netto, brutto and invoice cost over the rows, post through
 * PoolStackCSReceiptV2 with a session setting switched for the call, read the MovementKind 0 rows
 * by header ID, then clean up in a finally block. All tests share one static lock and a database
 * guard, so nothing runs unless the active database matches an approved name and every CSReceipt
 * product row already has the parent/child structure. The loaders give each run a fresh
 * registration number, the test store code and a header comment; cleanup unposts and unlocks, then
 * deletes every row tied to the header in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DALRETRO.AppServices;
using static DALRETRO.AppServices.Context;
using DALRETRO.AppServices.CSRegistry;
using DALRETRO.AppServices.Reports.CS;
using DALRETRO.AppServices.Reports.STZ;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.XD3
{
    /// <summary>
    /// Destructive integration checks for PoolStack and the disposable ТЕСТ-9631 store.
    /// Run only against the local test database selected in default.udl.
    /// </summary>
    [TestClass]
    public class CSReceiptPoolStackRegistryTests : BaseDbTest
    {
        /// <summary>
        /// Shared by every test through RunSeriallyOnDisposableDatabase, so registry tests in this
        /// process never post or delete at the same time; being an in-memory lock it does not
        /// coordinate separate processes.
        /// </summary>
        private static readonly object RegistryIntegrationLock = new object();

        /// <summary>
        /// One posted registry row as ReadReceiptRows maps it from Registries.CSParts; only the
        /// columns that can be NULL are nullable here.
        /// </summary>
        private class RegistryRow
        {
            /// <summary>
            /// Matched to a product's FSGoodyNum, which is how the tests pick the party of goods
            /// item 1 or 2.
            /// </summary>
            public int GoodyNum;
            /// <summary>
            /// Holds the article the party is keyed by; the tests compare it with ArticleDT or
            /// GoodsMarking values rather than with FSIdentifier.
            /// </summary>
            public string Identifier;
            /// <summary>
            /// Expected to equal document.RegNumStringValue, which comes from the fresh number set
            /// by the loaders.
            /// </summary>
            public string NumDT;
            /// <summary>
            /// Sum of QtyTransp for merged rows by default, or of PackCount when
            /// UsePackCountInsteadOfQtyTranspInCustomsStore is on, as the pack-count tests require.
            /// </summary>
            public decimal Quantity;
            public decimal? Netto;
            public decimal? Brutto;
            public decimal? InvoiceCost;
            public Guid? PackingViewId;
            /// <summary>
            /// Compared with the parent product's G40NumDT in the party-attribute tests.
            /// </summary>
            public string PreviousReceiptNumDt;
            public string RegNoOis;
            public string MnrAstana;
        }

        /// <summary>
        /// Looked up in DALRETRO_9631_FIXTURES_DIRECTORY by LoadTwoRows and LoadSingleRows.
        /// </summary>
        private const string ImportFileName = "FenveDex ИМ70 импорт.xd3";
        /// <summary>
        /// Looked up by LoadTransferWithTwoRows, first in the UI fixtures directory and then in the
        /// general one.
        /// </summary>
        private const string TransferUiFileName = "9631-02-first-goody-transfer.xd3";
        /// <summary>
        /// Assigned as the FreeStore of every loaded document and used again as the store filter of
        /// the remain report.
        /// </summary>
        private const string TestStoreCode = "ТЕСТ-9631";
        /// <summary>
        /// Name of the environment variable whose trimmed value must equal SessionManager.Database,
        /// compared without case, or every test ends inconclusive.
        /// </summary>
        private const string ApprovedDatabaseVariable = "DALRETRO_9631_INTEGRATION_DATABASE";

        /// <summary>
        /// Goods item 1 has two invoice rows with the same article, so with merging on they must
        /// post as one party, and item 2 as its own party, two rows in all.
        /// </summary>
        [TestMethod,TestCategory("CSRegistry"),TestCategory("DestructiveIntegration")]
        public void PoolStackCSReceiptV2_MergeSetting_CombinesSameArticleRowsIntoOneParty()
        {
            // The lock and the database guard come before loading, so nothing is written unless
            // the database is approved.
            RunSeriallyOnDisposableDatabase(() =>
            {
                // Loaded outside the try so that the finally block only ever runs cleanup for a
                // document that exists.
                var document = LoadTwoRows();
                try
                {
                    // Distribution has to run before posting; the netto, brutto and cost
                    // assertions below read resources that come from the distributed rows.
                    AllocateAsButtonDoes(document);
                    RunPoolStackWithMergeSetting(document, true);

                    // Only rows recorded by this header with MovementKind 0 are returned, so
                    // leftovers from other documents cannot change the count.
                    var rows = ReadReceiptRows(document.DocHeader.ID);
                    Assert.AreEqual(2, rows.Count, "По одной партии на каждый уникальный ArticleDT");

                    var first = rows.Single(r => r.GoodyNum == 1);
                    Assert.AreEqual("0110-ASV50LA48", first.Identifier, "Партия ключуется артикулом");
                    Assert.AreEqual(document.RegNumStringValue, first.NumDT, "Партия ключуется рег. номером ДТ");
                    // LoadTwoRows sets the duplicated row's Quantity to 3, so a total of 8 means
                    // the first row added 5 and both rows went to one party.
                    Assert.AreEqual(8m, first.Quantity, "Количество строк 31.1 просуммировано (5 + 3)");
                    // 11.7, 19.7 and 67.85 are the figures LoadTwoRows passes to
                    // DuplicateFirstGoodsGroup; the merged party must carry them as its totals.
                    Assert.AreEqual(11.7m, first.Netto, "Вес нетто товара собран из распределённых строк");
                    Assert.AreEqual(19.7m, first.Brutto, "Вес брутто товара собран из распределённых строк");
                    Assert.AreEqual(67.85m, first.InvoiceCost, "Фактурная стоимость товара собрана из строк");

                    var second = rows.Single(r => r.GoodyNum == 2);
                    Assert.AreEqual("0124-ZZE150LH", second.Identifier);
                    Assert.AreEqual(50m, second.Quantity);
                    // IsHeld is read from the in-memory document, so posting must have set it on
                    // the object it was given.
                    Assert.IsTrue(document.IsHeld == true, "Документ помечен проведённым");
                }
                finally { CleanupExactDocument(document); }
            });
        }

        /// <summary>
        /// Same fixture with merging switched off: rows that share an article must still form a
        /// single party, so the setting cannot split them.
        /// </summary>
        [TestMethod,TestCategory("CSRegistry"),TestCategory("DestructiveIntegration")]
        public void PoolStackCSReceiptV2_WithoutSetting_CombinesSameArticleRows()
        {
            RunSeriallyOnDisposableDatabase(() =>
            {
                var document = LoadTwoRows();
                try
                {
                    AllocateAsButtonDoes(document);
                    RunPoolStackWithMergeSetting(document, false);

                    // Only goods item 1 has two rows; item 2 is left out so the count checks just
                    // the merge.
                    var rows = ReadReceiptRows(document.DocHeader.ID).Where(r => r.GoodyNum == 1).ToList();
                    Assert.AreEqual(1, rows.Count, "Одинаковый ArticleDT должен дать одну партию независимо от FS-настройки");
                    Assert.AreEqual("0110-ASV50LA48", rows[0].Identifier);
                    Assert.AreEqual(document.RegNumStringValue, rows[0].NumDT);
                    Assert.AreEqual(8m, rows[0].Quantity,
                        "Количество строк 31.1 должно суммироваться: 5 + 3");
                }
                finally { CleanupExactDocument(document); }
            });
        }

        /// <summary>
        /// The second row gets its own identifier and name while its article is made to match the
        /// first after trimming and ignoring case.
        /// </summary>
        [TestMethod,TestCategory("CSRegistry"),TestCategory("DestructiveIntegration")]
        public void PoolStackCSReceiptV2_SameArticleDifferentFsFields_MergesByArticle()
        {
            RunSeriallyOnDisposableDatabase(() =>
            {
                var document = LoadTwoRows(
                    secondIdentifier: "SPEC-DIFFERENT",
                    secondArticle: "0110-ASV50LA48",
                    secondName: "ИНОЕ НАИМЕНОВАНИЕ");
                try
                {
                    // Single throws if the rebuilt file yields more than one simple product
                    // numbered 1.
                    var parent = document.Items.Single(p =>
                        p.ProductType == ProductType.SimpleProduct &&
                        p.FSGoodyNum == 1);
                    // The row with the highest OrderView is taken as the duplicated one, and its
                    // ArticleDT gets extra spaces and lower case; merging must still match it to
                    // the first row's article.
                    document.Items
                        .Where(p =>
                            p.ProductType == ProductType.InvoiceProduct &&
                            p.ParentKeyId == parent.KeyId)
                        .OrderBy(p => p.OrderView)
                        .Last().ArticleDT = "  0110-asv50la48  ";

                    AllocateAsButtonDoes(document);
                    RunPoolStackWithMergeSetting(document, true);
                    var rows = ReadReceiptRows(document.DocHeader.ID)
                        .Where(r => r.GoodyNum == 1).ToList();

                    Assert.AreEqual(1, rows.Count,
                        "Разные FSIdentifier/Name не должны разделять один ArticleDT на дубли регистра");
                    // The party keeps the upper-case article, so the padded lower-case variant
                    // must not produce a second identifier.
                    Assert.AreEqual("0110-ASV50LA48", rows[0].Identifier);
                    Assert.AreEqual(8m, rows[0].Quantity);
                }
                finally { CleanupExactDocument(document); }
            });
        }

        /// <summary>
        /// Here the duplicated group gets the first row's marking as its identifier but a different
        /// GoodsMarking, so only the article tells the rows apart.
        /// </summary>
        [TestMethod,TestCategory("CSRegistry"),TestCategory("DestructiveIntegration")]
        public void PoolStackCSReceiptV2_DifferentArticlesSameFsFields_CreateSeparateParties()
        {
            RunSeriallyOnDisposableDatabase(() =>
            {
                // secondIdentifier is what DuplicateFirstGoodsGroup receives; secondArticle then
                // overwrites GoodsMarking on the new item.
                var document = LoadTwoRows(
                    secondIdentifier: "0110-ASV50LA48",
                    secondArticle: "OTHER-ARTICLE");
                try
                {
                    AllocateAsButtonDoes(document);
                    RunPoolStackWithMergeSetting(document, true);

                    var rows = ReadReceiptRows(document.DocHeader.ID)
                        .Where(r => r.GoodyNum == 1).ToList();

                    Assert.AreEqual(2, rows.Count,
                        "Разные ArticleDT должны образовать отдельные партии независимо от FSIdentifier/Name");
                    // Order is not checked; each article must give exactly one party of goods item
                    // 1.
                    CollectionAssert.AreEquivalent(new[] { "0110-ASV50LA48", "OTHER-ARTICLE" },
                        rows.Select(r => r.Identifier).ToArray());
                }
                finally { CleanupExactDocument(document); }
            });
        }

        /// <summary>
        /// Identifier, article and name all differ on the second row, and both rows still belong to
        /// goods item 1.
        /// </summary>
        [TestMethod,TestCategory("CSRegistry"),TestCategory("DestructiveIntegration")]
        public void PoolStackCSReceiptV2_DifferentArticlesWithinOneGoody_CreateSeparateParties()
        {
            RunSeriallyOnDisposableDatabase(() =>
            {
                var document = LoadTwoRows(
                    secondIdentifier: "OTHER-ARTICLE",
                    secondArticle: "OTHER-ARTICLE",
                    secondName: "ДРУГОЙ ТОВАР");
                try
                {
                    AllocateAsButtonDoes(document);
                    RunPoolStackWithMergeSetting(document, true);

                    var rows = ReadReceiptRows(document.DocHeader.ID)
                        .Where(r => r.GoodyNum == 1).ToList();

                    // AreEquivalent also fails if one article posts twice, so this proves a
                    // one-to-one split by article inside a single goods item.
                    CollectionAssert.AreEquivalent(new[] { "0110-ASV50LA48", "OTHER-ARTICLE" },
                        rows.Select(r => r.Identifier).ToArray(),
                        "Разные артикулы одного товара ДТ должны образовать отдельные партии");
                }
                finally { CleanupExactDocument(document); }
            });
        }

        /// <summary>
        /// Checks that the XD3 load copies party attributes from the goods item to each child row,
        /// then that posting keeps them in both parties.
        /// </summary>
        [TestMethod,TestCategory("CSRegistry"),TestCategory("DestructiveIntegration"),TestCategory("PostMigration")]
        public void PoolStackCSReceiptV2_ImportedRegNoOis_IsPreservedForEveryChildParty()
        {
            RunSeriallyOnDisposableDatabase(() =>
            {
                // This fixture keeps one goods item with two child rows with different articles,
                // plus the MNR and OIS values set by the loader.
                var document = LoadTransferWithTwoRows();
                try
                {
                    var parent = document.Items.Single(p =>
                        p.ProductType == ProductType.SimpleProduct);
                    // Children are found through ParentKeyId and sorted by article so the list
                    // order does not depend on load order.
                    var details = document.Items
                        .Where(p =>
                            p.ProductType == ProductType.InvoiceProduct &&
                            p.ParentKeyId == parent.KeyId)
                        .OrderBy(p => p.ArticleDT)
                        .ToList();
                    Assert.AreEqual(2, details.Count,
                        "Контроль должен проводить две дочерние партии одного товара ДТ");
                    Assert.IsTrue(parent.PackingViewId.HasValue,
                        "В " + TransferUiFileName +
                        " у товара должна быть упаковка CT");
                    // Expected value of box 40 for the first goods item in the transfer fixture.
                    Assert.AreEqual("55302/011122/0149548", parent.G40NumDT,
                        "Исправление isFirst должно заполнить гр. 40 первого товара");
                    // Both values are written into the XML by LoadTransferWithTwoRows, so they
                    // prove the loader read RestrictionSign_astana1 and IPORegistryNumber.
                    Assert.AreEqual("TEST-MNR-9631", parent.MnrAstana);
                    Assert.AreEqual("TEST-OIS-9631", parent.RegNoOIS);
                    // Each child must carry the parent's packing view.
                    Assert.IsTrue(details.All(c =>
                            c.PackingViewId == parent.PackingViewId),
                        "3d448627 копирует PackingView во все child");
                    // Each child must carry the parent's previous declaration number.
                    Assert.IsTrue(details.All(c =>
                            c.G40NumDT == parent.G40NumDT),
                        "3d448627 копирует предыдущую ДТ во все child");
                    // Each child must carry the parent's MNR value.
                    Assert.IsTrue(details.All(c =>
                            c.MnrAstana == parent.MnrAstana),
                        "3d448627 копирует МНР во все child");
                    Assert.IsTrue(details.All(c => c.RegNoOIS == parent.RegNoOIS),
                        "Рег. № ОИС должен копироваться во все child");

                    // Merging is off, so the two different articles must give two parties, each
                    // with all four attributes.
                    AllocateAsButtonDoes(document);
                    RunPoolStackWithMergeSetting(document, false);
                    var rows = ReadReceiptRows(document.DocHeader.ID);
                    Assert.AreEqual(2, rows.Count, "Разные артикулы должны дать две отдельные партии регистра");
                    Assert.IsTrue(rows.All(r => r.PackingViewId == parent.PackingViewId),
                        "PackingView должен сохраниться в обеих партиях");
                    Assert.IsTrue(rows.All(r =>
                            r.PreviousReceiptNumDt == parent.G40NumDT),
                        "Предыдущая ДТ должна сохраниться в обеих партиях");
                    Assert.IsTrue(rows.All(r => r.RegNoOis == parent.RegNoOIS),
                        "Рег. № ОИС должен сохраниться в обеих партиях регистра");
                    Assert.IsTrue(rows.All(r => r.MnrAstana == parent.MnrAstana),
                        "МНР должен сохраниться в обеих партиях");
                }
                finally { CleanupExactDocument(document); }
            });
        }

        /// <summary>
        /// Same fixture, but the attributes are copied to the children by hand first, so this test
        /// checks posting alone, whatever the loader copied.
        /// </summary>
        [TestMethod,TestCategory("CSRegistry"),TestCategory("DestructiveIntegration"),TestCategory("PostMigration")]
        public void PoolStackCSReceiptV2_PartyAttributesCopiedToChildren_ArePostedForEveryParty()
        {
            RunSeriallyOnDisposableDatabase(() =>
            {
                var document = LoadTransferWithTwoRows();
                try
                {
                    var parent = document.Items.Single(p =>
                        p.ProductType == ProductType.SimpleProduct);
                    var details = document.Items
                        .Where(p =>
                            p.ProductType == ProductType.InvoiceProduct &&
                            p.ParentKeyId == parent.KeyId)
                        .OrderBy(p => p.ArticleDT)
                        .ToList();
                    Assert.AreEqual(2, details.Count,
                        "Контроль должен проводить две дочерние партии одного товара ДТ");
                    Assert.IsTrue(parent.PackingViewId.HasValue,
                        "В " + TransferUiFileName +
                        " у товара должна быть упаковка CT");

                    // Overwrites whatever the loader set, so a fault in the load path cannot
                    // affect this test.
                    foreach (var child in details)
                        CopyPartyAttributes(parent, child);

                    AllocateAsButtonDoes(document);
                    RunPoolStackWithMergeSetting(document, false);
                    var rows = ReadReceiptRows(document.DocHeader.ID);
                    Assert.AreEqual(2, rows.Count, "Разные артикулы должны дать две отдельные партии регистра");
                    Assert.IsTrue(rows.All(r => r.PackingViewId == parent.PackingViewId),
                        "Вид упаковки должен сохраниться в каждой дочерней партии");
                    Assert.IsTrue(rows.All(r =>
                            r.PreviousReceiptNumDt == parent.G40NumDT),
                        "Предыдущая ДТ должна сохраниться в каждой дочерней партии");
                    Assert.IsTrue(rows.All(r => r.RegNoOis == parent.RegNoOIS),
                        "Рег. № ОИС должен сохраниться в каждой дочерней партии");
                    Assert.IsTrue(rows.All(r => r.MnrAstana == parent.MnrAstana),
                        "МНР должен сохраниться в каждой дочерней партии");
                }
                finally { CleanupExactDocument(document); }
            });
        }

        /// <summary>
        /// With UsePackCountInsteadOfQtyTranspInCustomsStore on, each one-row goods item must post
        /// its PackCount as quantity, and the remain report must show the same number.
        /// </summary>
        [TestMethod,TestCategory("CSRegistry"),TestCategory("DestructiveIntegration"),TestCategory("PostMigration")]
        public void PoolStackCSReceiptV2_UsePackCount_PreservesQuantityInRemainReport()
        {
            RunSeriallyOnDisposableDatabase(() =>
            {
                // Two goods items with one row each; nothing is duplicated.
                var document = LoadSingleRows();
                // The setting is shared session state, so its value is saved here and restored in
                // finally for the next tests.
                var specialProcedures = SessionManager.UserSettingsManager.SpecialProcedures;
                var originalSetting = specialProcedures.UsePackCountInsteadOfQtyTranspInCustomsStore;

                try
                {
                    AllocateAsButtonDoes(document);
                    // Switched on after distribution, so distribution still works on QtyTransp and
                    // only posting sees the setting.
                    specialProcedures.UsePackCountInsteadOfQtyTranspInCustomsStore = true;
                    RunPoolStackWithMergeSetting(document, true);

                    var rows = ReadReceiptRows(document.DocHeader.ID);
                    Assert.AreEqual(2, rows.Count, "По одной партии на каждый товар ДТ");
                    foreach (var row in rows)
                    {
                        // Single throws if a party's GoodyNum has no matching simple product or
                        // more than one.
                        var sourceProduct = document.Items.Single(p =>
                            p.ProductType == ProductType.SimpleProduct &&
                            p.FSGoodyNum == row.GoodyNum);
                        Assert.IsTrue(sourceProduct.PackCount.HasValue,
                            "В исходной ДТ должно быть заполнено количество мест");
                        // PackCount is a nullable number cast to decimal to compare with the
                        // registry column.
                        Assert.AreEqual((decimal)sourceProduct.PackCount.Value, row.Quantity,
                            "Однострочный товар должен провести количество мест из графы 31");
                    }

                    var provider = new DataProviderCS();
                    var store = new FreeStore { Code = TestStoreCode };
                    // Asked for on the document's event date, the first goods item's article and
                    // the test store, then narrowed to this declaration's number; SingleOrDefault
                    // throws if two items match.
                    var remainItem = provider.GetRemainReportItems(
                        document.DocHeader.EventDate.Date, "0110-ASV50LA48", store)
                        .SingleOrDefault(item => item.ReceiptNumDT == document.RegNumStringValue);
                    Assert.IsNotNull(remainItem, "Проведённая партия должна попасть в отчёт по остаткам");
                    // Only goods item 1 is checked because the report was asked for its article.
                    Assert.AreEqual((decimal)document.Items.Single(p =>
                        p.ProductType == ProductType.SimpleProduct &&
                        p.FSGoodyNum == 1).PackCount.Value, remainItem.RemainQty,
                        "В отчёте должно сохраниться количество мест из графы 31");
                    Assert.IsTrue(remainItem.RemainNetto > 0 && remainItem.RemainBrutto > 0,
                        "Остальные ресурсы партии также должны сохраниться");
                }
                finally
                {
                    // Restored before cleanup so the setting comes back even if cleanup throws.
                    specialProcedures.UsePackCountInsteadOfQtyTranspInCustomsStore = originalSetting;
                    CleanupExactDocument(document);
                }
            });
        }

        /// <summary>
        /// Goods item 1 has two rows with one article; with pack count on, the merged party must
        /// hold the sum of their PackCount values.
        /// </summary>
        [TestMethod,TestCategory("CSRegistry"),TestCategory("DestructiveIntegration"),TestCategory("PostMigration")]
        public void PoolStackCSReceiptV2_UsePackCount_SumsPackCountForCombinedRows()
        {
            RunSeriallyOnDisposableDatabase(() =>
            {
                var document = LoadTwoRows();
                var specialProcedures = SessionManager.UserSettingsManager.SpecialProcedures;
                var originalSetting = specialProcedures.UsePackCountInsteadOfQtyTranspInCustomsStore;

                try
                {
                    AllocateAsButtonDoes(document);
                    specialProcedures.UsePackCountInsteadOfQtyTranspInCustomsStore = true;
                    // Merging is off here; the rows are still expected to merge because they share
                    // an article.
                    RunPoolStackWithMergeSetting(document, false);

                    var parent = document.Items.Single(p =>
                        p.ProductType == ProductType.SimpleProduct &&
                        p.FSGoodyNum == 1);
                    var detailRows = document.Items
                        .Where(p =>
                            p.ProductType == ProductType.InvoiceProduct &&
                            p.ParentKeyId == parent.KeyId)
                        .ToList();
                    // Rows without PackCount count as 0 in the expected sum.
                    var expectedPackCount = detailRows.Sum(p => (decimal)(p.PackCount ?? 0));

                    var rows = ReadReceiptRows(document.DocHeader.ID)
                        .Where(r => r.GoodyNum == 1).ToList();
                    Assert.AreEqual(1, rows.Count, "Одинаковый ArticleDT должен образовать одну партию");
                    Assert.AreEqual(expectedPackCount, rows[0].Quantity,
                        "При объединении регистр должен суммировать PackCount всех строк, а не QtyTransp");
                    // Guard on the fixture: if PackCount and QtyTransp sums were equal, the
                    // previous assertion could not tell which one was posted.
                    Assert.AreNotEqual(detailRows.Sum(p => p.QtyTransp ?? 0), rows[0].Quantity,
                        "Контрольная фикстура должна различать PackCount и количество товара");
                }
                finally
                {
                    specialProcedures.UsePackCountInsteadOfQtyTranspInCustomsStore = originalSetting;
                    CleanupExactDocument(document);
                }
            });
        }

        /// <summary>
        /// Builds goods item 1 with two invoice rows from the first group description; the optional
        /// arguments change the second row's identifier, article and name.
        /// </summary>
        private static CSReceipt LoadTwoRows(string secondIdentifier = null, string secondArticle = null, string secondName = null)
        {
            string fixturesDirectory = Environment.GetEnvironmentVariable(
                "DALRETRO_9631_FIXTURES_DIRECTORY");
            // Assert.Inconclusive throws, so without the directory nothing below runs.
            if (string.IsNullOrWhiteSpace(fixturesDirectory))
                Assert.Inconclusive(
                    "Реальные клиентские фикстуры не входят в проект. Задайте DALRETRO_9631_FIXTURES_DIRECTORY локальным каталогом с ДТ #9631.");

            string fixture = Path.Combine(fixturesDirectory, ImportFileName);
            Assert.IsTrue(File.Exists(fixture), "Не найден локальный файл декларации: " + fixture);
            // A fresh number per load means each test posts under its own declaration number.
            string cleanRegNum3 = CreateTestRegNum3();
            // The Guid in "N" format gives every rebuilt copy its own file name, so runs never
            // reuse a file.
            string rebuilt = Xd3TestDeclarationBuilder.Rebuild(fixture,
                "cs-receipt-registry-" + Guid.NewGuid().ToString("N") + ".xd3",
                root =>
                {
                    // Replaces the Num element of gA with the fresh number.
                    root.Element("gA").SetElementValue("Num", cleanRegNum3);
                    // Keeps the first two goods items; ToList is needed because removing elements
                    // while enumerating them would break the enumeration.
                    foreach (var item in root.Element("Goodys").Elements("Item")
                        .Skip(2).ToList()) item.Remove();

                    // First List in document order, whose Items are the group descriptions of the
                    // first goods item.
                    var lists = root.Descendants("GoodsGroupDescription")
                        .Elements("List").First();
                    // The first item's marking is used as the duplicate's identifier when no
                    // override is given.
                    string marking = (string)lists.Elements("Item").First()
                        .Element("GoodsMarking");
                    Xd3TestDeclarationBuilder.DuplicateFirstGoodsGroup(root,
                        secondIdentifier ?? marking,
                        19.7m, 11.7m, 67.85m);
                    // The last Item of that List is treated as the one DuplicateFirstGoodsGroup
                    // added.
                    var secondItem = lists.Elements("Item").Last();
                    // A quantity of 3 on the second row is what makes the merged totals of 8 in
                    // the tests.
                    secondItem.SetElementValue("Quantity", "3");
                    if (secondArticle != null)
                        secondItem.SetElementValue("GoodsMarking", secondArticle);
                    if (secondName != null)
                        secondItem.SetElementValue("GoodsName", secondName);
                }) ;

            CSReceipt document;
            // The unit of work is disposed right after loading; the document stays in memory for
            // the tests.
            using (var uow = SessionManager.UnitOfWork())
                document = uow.CSReceiptRepository().LoadXD3FileV2(rebuilt, false);
            // Every loaded document goes to the test store, which the remain report is also
            // queried on.
            document.FreeStore = new FreeStore { Code = TestStoreCode };
            // Stamps the header comment with its own ID in "D" format, 36 characters with hyphens.
            document.DocHeader.Comment = "TEST-9631:" + document.DocHeader.ID.ToString("D");
            return document;
        }

        /// <summary>
        /// Same steps as LoadTwoRows but nothing is duplicated, so each of the two goods items
        /// keeps its own rows as in the fixture.
        /// </summary>
        private static CSReceipt LoadSingleRows()
        {
            string fixturesDirectory = Environment.GetEnvironmentVariable(
                "DALRETRO_9631_FIXTURES_DIRECTORY");
            if (string.IsNullOrWhiteSpace(fixturesDirectory))
                Assert.Inconclusive(
                    "Реальные клиентские фикстуры не входят в проект. Задайте DALRETRO_9631_FIXTURES_DIRECTORY локальным каталогом с ДТ #9631.");

            string fixture = Path.Combine(fixturesDirectory, ImportFileName);
            Assert.IsTrue(File.Exists(fixture), "Не найден локальный файл декларации: " + fixture);
            string cleanRegNum3 = CreateTestRegNum3();
            string rebuilt = Xd3TestDeclarationBuilder.Rebuild(fixture,
                "cs-receipt-pack-count-" + Guid.NewGuid().ToString("N") + ".xd3",
                root =>
                {
                    root.Element("gA").SetElementValue("Num", cleanRegNum3);
                    // Keeps only the first two goods items.
                    foreach (var item in root.Element("Goodys").Elements("Item")
                        .Skip(2).ToList()) item.Remove();
                });

            CSReceipt document;
            using (var uow = SessionManager.UnitOfWork())
                document = uow.CSReceiptRepository().LoadXD3FileV2(rebuilt, false);
            document.FreeStore = new FreeStore { Code = TestStoreCode };
            document.DocHeader.Comment = "TEST-9631:" + document.DocHeader.ID.ToString("D");
            return document;
        }

        /// <summary>
        /// Builds one goods item with two child rows with different articles and known MNR and OIS
        /// values from the transfer fixture.
        /// </summary>
        private static CSReceipt LoadTransferWithTwoRows()
        {
            string fixturesDirectory = Environment.GetEnvironmentVariable(
                "DALRETRO_9631_UI_FIXTURES_DIRECTORY");
            // Falls back to the general fixtures directory when the UI one is unset or blank.
            if (string.IsNullOrWhiteSpace(fixturesDirectory))
                fixturesDirectory = Environment.GetEnvironmentVariable(
                    "DALRETRO_9631_FIXTURES_DIRECTORY");
            if (string.IsNullOrWhiteSpace(fixturesDirectory))
                Assert.Inconclusive(
                    "Задайте DALRETRO_9631_UI_FIXTURES_DIRECTORY локальным каталогом, содержащим " +
                    TransferUiFileName + ".");

            string fixture = Path.Combine(fixturesDirectory, TransferUiFileName);
            Assert.IsTrue(File.Exists(fixture),
                "Не найдена UI-фикстура перемещения: " + fixture);
            string cleanRegNum3 = CreateTestRegNum3();
            string rebuilt = Xd3TestDeclarationBuilder.Rebuild(fixture,
                "cs-receipt-party-attributes-" + Guid.NewGuid().ToString("N") + ".xd3",
                root =>
                {
                    root.Element("gA").SetElementValue("Num", cleanRegNum3);

                    // Removes every goods item but the first; ToList lets the removal run during
                    // enumeration.
                    foreach (var item in root.Element("Goodys").Elements("Item")
                        .Skip(1).ToList())
                        item.Remove();
                    var parentItem = root.Element("Goodys").Elements("Item").First();
                    // The value the tests then expect in MnrAstana on the parent, its children and
                    // every party.
                    parentItem.SetElementValue("RestrictionSign_astana1", "TEST-MNR-9631");
                    // The value the tests then expect in RegNoOIS; it is set inside g31 on the
                    // first GoodsGroupDescription.
                    parentItem.Element("g31").Element("GoodsGroupDescription")
                        .SetElementValue("IPORegistryNumber", "TEST-OIS-9631");

                    // Adds a second group description with its own identifier, so the goods item
                    // has two child rows after loading.
                    Xd3TestDeclarationBuilder.DuplicateFirstGoodsGroup(root,
                        "TEST-9631-SECOND-CHILD", 10, 9, 50);
                    // As in LoadTwoRows, the last Item of the first List is taken to be the added
                    // one.
                    var secondItem = root.Descendants("GoodsGroupDescription")
                        .Elements("List").First().Elements("Item").Last();
                    // A different article from the first row, so posting must create two parties.
                    secondItem.SetElementValue("GoodsMarking", "TEST-9631-SECOND-ARTICLE");
                    secondItem.SetElementValue("Quantity", "3");
                });

            CSReceipt document;
            using (var uow = SessionManager.UnitOfWork())
                document = uow.CSReceiptRepository().LoadXD3FileV2(rebuilt, false);
            document.FreeStore = new FreeStore { Code = TestStoreCode };
            document.DocHeader.Comment = "TEST-9631:" + document.DocHeader.ID.ToString("D");
            return document;
        }

        /// <summary>
        /// Assigns the four party attributes the posting tests expect in every registry row:
        /// packing view, previous declaration number, OIS number and MNR.
        /// </summary>
        private static void CopyPartyAttributes(Product parent, Product child)
        {
            child.PackingView = parent.PackingView;
            child.G40NumDT = parent.G40NumDT;
            child.RegNoOIS = parent.RegNoOIS;
            child.MnrAstana = parent.MnrAstana;
        }

        /// <summary>
        /// Makes a seven-character number: a '9' followed by six digits taken from a new Guid.
        /// </summary>
        private static string CreateTestRegNum3()
        {
            // The first four Guid bytes give an int; % 1000000 lies in -999999..999999, so
            // Math.Abs never gets int.MinValue, and the result is 0..999999.
            int suffix = Math.Abs(BitConverter.ToInt32(Guid.NewGuid().ToByteArray(), 0) % 1000000);
            // "D6" pads with zeros, for example 42 becomes "000042" and the result "9000042".
            return "9" + suffix.ToString("D6");
        }

        /// <summary>
        /// Runs a test body while holding the shared lock, after the database guard has passed.
        /// </summary>
        private static void RunSeriallyOnDisposableDatabase(Action test)
        {
            lock (RegistryIntegrationLock)
            {
                // An Inconclusive from the guard throws out of the lock block and the lock is
                // released, so the body is never called.
                AssertDisposableDatabaseApproved();
                test();
            }
        }

        /// <summary>
        /// Stops the test unless the active database is an approved disposable one and is already
        /// migrated.
        /// </summary>
        private static void AssertDisposableDatabaseApproved()
        {
            // A null database name is treated as empty, which cannot match a non-blank approved
            // name.
            string activeDatabase = SessionManager.Database ?? string.Empty;
            // This name is refused outright, even if the environment variable names it.
            if (string.Equals(activeDatabase, "DALRETRO_cs", StringComparison.OrdinalIgnoreCase))
            {
                Assert.Inconclusive("Разрушающие регистровые тесты запрещены на клиентской DALRETRO_cs. " +
                    "Переключите default.udl на одноразовую копию базы.");
            }

            string approvedDatabase = Environment.GetEnvironmentVariable(ApprovedDatabaseVariable);
            // Blank or different values both make the test inconclusive; the comparison trims the
            // variable and ignores case.
            if (string.IsNullOrWhiteSpace(approvedDatabase) ||
                !string.Equals(activeDatabase, approvedDatabase.Trim(),
                    StringComparison.OrdinalIgnoreCase))
            {
                Assert.Inconclusive("Для разрушающих регистровых тестов задайте " +
                    ApprovedDatabaseVariable + " равной имени текущей одноразовой БД. Текущая БД: '" +
                    activeDatabase + "'.");
            }

            // Runs only once the name check passes, so the structure query never runs on a refused
            // database.
            AssertPostMigrationStructure();
        }

        /// <summary>
        /// Fails the test, rather than making it inconclusive, if any CSReceipt product row is not
        /// in parent/child form.
        /// </summary>
        private static void AssertPostMigrationStructure()
        {
            using (var cn = new SqlConnection(SessionManager.Connection.ConnectionString))
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    // Counts rows in CSReceipt documents that have no KeyID, a ProductTypeInt
                    // other than 3 or 4, or type 3 with no type 4 row in the same document whose
                    // KeyID equals their ParentKeyID.
                    cmd.CommandText = @"
SELECT COUNT_BIG(*)
FROM Documents.Products p
WHERE EXISTS (SELECT 1 FROM Documents.CSReceipt cs WHERE cs.HeaderID = p.DocumentID)
  AND (
       p.KeyID IS NULL
       OR p.ProductTypeInt NOT IN (3, 4)
       OR (p.ProductTypeInt = 3 AND NOT EXISTS (
           SELECT 1 FROM Documents.Products parent
           WHERE parent.DocumentID = p.DocumentID
             AND parent.KeyID = p.ParentKeyID
             AND parent.ProductTypeInt = 4))
  );";
                    // COUNT_BIG returns bigint, which comes back boxed as long, so the cast
                    // matches.
                    long missingPostMigrationFields = (long)cmd.ExecuteScalar();
                    Assert.AreEqual(0L, missingPostMigrationFields,
                        "Post-migration suite запрещено запускать до полной миграции CSReceipt parent/child");
                }
            }
        }

        /// <summary>
        /// Runs the same three distributions the UI button runs, in the same order and on one
        /// distributor over document.Items.
        /// </summary>
        private static void AllocateAsButtonDoes(CSReceipt document)
        {
            var distributor = new PurchaseInvoiceDistributor(document.Items);
            // Each call spreads one header value across the rows with QtyTransp as the base.
            distributor.Allocate(ParameterType.Netto,
                ParameterType.QtyTransp, 6);
            distributor.Allocate(ParameterType.Brutto,
                ParameterType.QtyTransp, 6);
            distributor.Allocate(ParameterType.InvoiceCost,
                ParameterType.QtyTransp, 2);
        }

        /// <summary>
        /// Posts the document with the merge setting switched for the call only.
        /// </summary>
        private static void RunPoolStackWithMergeSetting(CSReceipt document, bool mergeSetting)
        {
            var sp = SessionManager.UserSettingsManager.SpecialProcedures;
            // Saved so the shared session setting can be restored even if posting throws.
            bool original = sp.AllowPoolStackSameInvoiceProductsAsSingleRegistryItem;
            sp.AllowPoolStackSameInvoiceProductsAsSingleRegistryItem = mergeSetting;
            try
            {
                // Posting writes the CSParts rows that ReadReceiptRows later returns for this
                // header.
                CSRegistryContext.PoolStackCSReceiptV2(document, true);
            }
            finally { sp.AllowPoolStackSameInvoiceProductsAsSingleRegistryItem = original; }
        }

        /// <summary>
        /// Reads the receipt movements (MovementKind 0) recorded by one header ID, with a new
        /// connection per call.
        /// </summary>
        private static List<RegistryRow> ReadReceiptRows(Guid recorderId)
        {
            var rows = new List<RegistryRow>();
            using (var cn = new SqlConnection(SessionManager.Connection.ConnectionString))
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandText =
                        @"SELECT Dimensions_GoodyNum, Dimensions_Identifier, Dimensions_NumDT,
       Resources_Quantity, Resources_Netto, Resources_Brutto, Resources_InvoiceCost,
       Attributes_PackingViewId, Attributes_PreviousReceiptNumDt,
       Attributes_RegNoOis, Attributes_MnrAstana
FROM Registries.CSParts WHERE RecorderId = @recorder AND MovementKind = 0";
                    // The Guid parameter limits the rows to the given recorder.
                    cmd.Parameters.AddWithValue("@recorder", recorderId);
                    using (var rd = cmd.ExecuteReader())
                    {
                        // GoodyNum, Identifier, NumDT and Quantity are read without a NULL check,
                        // so a NULL in those columns would throw here.
                        while (rd.Read()) rows.Add(new RegistryRow
                        {
                            GoodyNum = rd.GetInt32(0),
                            Identifier = rd.GetString(1),
                            NumDT = rd.GetString(2),
                            Quantity = rd.GetDecimal(3),
                            Netto = rd.IsDBNull(4) ? (decimal?)null : rd.GetDecimal(4),
                            Brutto = rd.IsDBNull(5) ? (decimal?)null : rd.GetDecimal(5),
                            InvoiceCost = rd.IsDBNull(6) ? (decimal?)null : rd.GetDecimal(6),
                            PackingViewId = rd.IsDBNull(7) ? (Guid?)null : rd.GetGuid(7),
                            PreviousReceiptNumDt = rd.IsDBNull(8) ? null : rd.GetString(8),
                            RegNoOis = rd.IsDBNull(9) ? null : rd.GetString(9),
                            MnrAstana = rd.IsDBNull(10) ? null : rd.GetString(10)
                        });
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Removes everything a test wrote for one document, even if posting or the test failed.
        /// </summary>
        private static void CleanupExactDocument(CSReceipt document)
        {
            // Unposting and unlocking are wrapped in empty catches so that a document that was
            // never posted or locked still reaches the deletes below.
            try { CSRegistryContext.UnPoolStackCSReceipt(document, true); }
            catch { }
            try { SessionManager.LockDocumentManager.UnlockDocument(document.DocHeader); }
            catch { }

            // A separate connection and transaction; the deletes run even when the steps above
            // failed.
            using (var cn = new SqlConnection(SessionManager.Connection.ConnectionString))
            {
                cn.Open();
                using (var tr = cn.BeginTransaction())
                using (var cmd = cn.CreateCommand())
                {
                    cmd.Transaction = tr;
                    // Deletes registry rows, locks and products before the receipt and header
                    // rows; XACT_ABORT makes any error abort the whole batch.
                    cmd.CommandText = @"
SET XACT_ABORT ON;
DELETE FROM Registries.CSParts WHERE RecorderId = @headerId;
DELETE FROM Users.LockDocuments WHERE DocHeaderID = @headerId;
DELETE FROM Documents.Products WHERE DocumentID = @headerId;
DELETE FROM Documents.CSReceipt WHERE ID = @receiptId AND HeaderID = @headerId;
DELETE FROM Documents.DocHeaders WHERE ID = @headerId;";
                    cmd.Parameters.AddWithValue("@headerId", document.DocHeader.ID);
                    // The receipt row is deleted only when both its own ID and its header ID match
                    // this document.
                    cmd.Parameters.AddWithValue("@receiptId", document.ID);
                    // On failure the transaction is rolled back and the exception rethrown, so a
                    // failed cleanup fails the test instead of leaving half the rows.
                    try { cmd.ExecuteNonQuery(); tr.Commit(); }
                    catch { tr.Rollback(); throw; }
                }
            }
        }
    }
}
