using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Windows;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.CSRegistry;
using DALRETRO.AppServices.Reports;
using DALRETRO.AppServices.Reports.CS;
using DALRETRO.Domain;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Settings;
using DALRETRO.Tests;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Reports.CS
{
    /// <summary>
    /// Регрессия на точной копии промышленной БД.
    /// Тест запрещает работу на клиентской DALRETRO_cs.
    /// </summary>
    [TestClass]
    public class CSReceiptRealDbRegressionTests : BaseDbTest
    {
        /// <summary>
        /// Name of the environment variable whose value must equal the current database name before
        /// any database test here runs; see AssertDisposableDatabaseApproved.
        /// </summary>
        private const string ApprovedDatabaseVariable = "DALRETRO_9631_INTEGRATION_DATABASE";
        /// <summary>
        /// ID of the fixture receipt used by the repost and TreeList tests; after deduplication by
        /// ID it is expected to hold exactly one parent and one child.
        /// </summary>
        private static readonly Guid SourceReceiptId = Guid.Parse("812836FB-9425-423C-9A8A-A5FC6C543AE5");
        /// <summary>
        /// ID of the fixture receipt used by the merge tests, expected to hold two parent/child
        /// pairs whose children post 5 + 50 = 55 to the registry.
        /// </summary>
        private static readonly Guid MergeFixtureReceiptId = Guid.Parse("15865401-33FB-4095-BF26-BA1B1F2EFB01");
        /// <summary>
        /// Article filter passed to the remains report in FindInReport; the report is not filtered
        /// by document, so the clone's row is picked out afterwards by receipt number.
        /// </summary>
        private const string Article = "КАЛЕНДАРЬ FEBEST AUTO PARTS 2025/CALENDAR FEBEST A";
        /// <summary>
        /// Identifier expected on the child registry row with quantity 5 after the merge test
        /// reposts the clone.
        /// </summary>
        private const string MergeArticle = "0110-ASV50LA48";
        /// <summary>
        /// Store code used to build the FreeStore filter for the remains report in the repost test.
        /// </summary>
        private const string StoreCode = "141040014981";

        /// <summary>
        /// One row of Registries.CSParts as read by ReadReceiptRows, holding only the identifier
        /// and the four resource columns the tests compare.
        /// </summary>
        private sealed class RegistryRow
        {
            /// <summary>
            /// Null when the column is NULL; the merge test treats a null or empty identifier as a
            /// registry row posted for a parent.
            /// </summary>
            public string Identifier { get; set; }
            public decimal Quantity { get; set; }
            public decimal Brutto { get; set; }
            public decimal Netto { get; set; }
            public decimal InvoiceCost { get; set; }
        }

        /// <summary>
        /// Progress sink handed to MergeCSReceiptsWithDt that keeps only the percentages reported
        /// during the recalculation step, so the merge test can count how many periods were
        /// recalculated.
        /// </summary>
        private sealed class TestProgress : IProgressImportPurchaseInvoice
        {
            /// <summary>
            /// Stays false in every test here, so the merge is never asked to cancel.
            /// </summary>
            public bool IsCancel { get; set; }

            /// <summary>
            /// True only while the most recent step name was the recalculation step text; each
            /// RefreshStep call overwrites it.
            /// </summary>
            private bool IsRecalculation { get; set; }

            /// <summary>
            /// Percentages received during recalculation, in arrival order; the merge test expects
            /// exactly one entry, 100, for a document dated in the current month.
            /// </summary>
            public List<int> RecalculationProgressValues { get; } = new List<int>();

            /// <summary>
            /// Percent values reported outside the recalculation step are dropped.
            /// </summary>
            public void Refresh(int percent)
            {
                if (IsRecalculation)
                    RecalculationProgressValues.Add(percent);
            }

            /// <summary>
            /// Any step name other than the exact recalculation text switches recording off until
            /// that text is seen again, so percentages from later steps are not mixed in.
            /// </summary>
            public void RefreshStep(string stepName)
            {
                IsRecalculation = stepName == "Пересчет остатков...";
            }
        }

        /// <summary>
        /// Serializes the database tests of this class within one process, because they post to and
        /// recalculate the same registry; it has no effect on other processes using the database.
        /// </summary>
        private static readonly object RegistryIntegrationLock = new object();

        /// <summary>
        /// Clones the single-pair fixture, posts it with V2, checks one child registry row and the
        /// remains report before and after unposting and reposting, and always restores the
        /// pack-count setting and deletes the clone.
        /// </summary>
        [TestMethod]
        [TestCategory("CSRegistry")]
        [TestCategory("RealDbRegression")]
        [TestCategory("DestructiveIntegration")]
        [TestCategory("PostMigration")]
        public void MigratedReceipt_RepostWithV2_PreservesRegistryAndRemainReport()
        {
            // Held for the whole test, including cleanup in finally, so no other test of this
            // class posts or deletes while the registry is being read.
            lock (RegistryIntegrationLock)
                {
                    // Throws Inconclusive before any read if the database is not the approved
                    // disposable copy or is not fully migrated.
                    AssertDisposableDatabaseApproved();

                    // Документ читается из источника с полной структурой, а копия является
                    // уникальным объектом с новыми идентификаторами.
                    CSReceipt source = LoadSourceReceipt();
                    // Pins the fixture's event day; the report checks below use the clone's own
                    // event date, which the clone copies from the source.
                    DateTime reportDate = new DateTime(2024, 11, 13);
                    Assert.AreEqual(reportDate, source.DocHeader.EventDate.Date,
                        "Дата отчёта должна быть не раньше даты прихода");
                    // Items are deduplicated by ID, keeping the first instance of each, before
                    // parent and child rows are counted.
                    List<Product> sourceProducts = source.Items.GroupBy(p => p.ID)
                        .Select(g => g.First()).ToList();
                    Assert.AreEqual(2, sourceProducts.Count, "После миграции контрольный документ должен содержать parent и child");
                    // Single throws unless there is exactly one row of each type, so these two
                    // lines also check the document's structure.
                    Product parent = sourceProducts.Single(p => p.ProductType == DALRETRO.Domain.Enum.ProductType.SimpleProduct);
                    Product child = sourceProducts.Single(p => p.ProductType == DALRETRO.Domain.Enum.ProductType.InvoiceProduct);
                    Assert.IsTrue(parent.KeyId.HasValue, "У parent должен быть KeyId");
                    Assert.AreEqual(parent.KeyId, child.ParentKeyId,
                        "Child должен ссылаться на KeyId мигрированного parent");
                    // All later posting and cleanup act on this clone; the source receipt is only
                    // read.
                    CSReceipt receipt = CloneAsDisposableMigratedReceipt(source, sourceProducts);

                    SpecialProcedures settings = Context.SessionManager.UserSettingsManager.SpecialProcedures;
                    // The original value is captured before it is changed so finally can restore
                    // the user setting even if an assertion fails.
                    bool originalUsePackCount = settings.UsePackCountInsteadOfQtyTranspInCustomsStore;
                    settings.UsePackCountInsteadOfQtyTranspInCustomsStore = false;

                    // Unlike the merge tests, this test does not call SaveCSReceipt first: the
                    // clone is posted directly, and cleanup still deletes by its header and
                    // receipt IDs.
                    try
                    {
                        // Провести мигрированный объект.
                        CSRegistryContext.PoolStackCSReceiptV2(receipt, true);

                        // Rows are looked up by the clone's header ID, which ReadReceiptRows
                        // matches against the registry RecorderId.
                        List<RegistryRow> initialRows = ReadReceiptRows(receipt.DocHeader.ID);
                        Assert.AreEqual(1, initialRows.Count,
                            "V2 должен провести только child, не задваивая parent");
                        // These control values come from the fixture document; they are checked
                        // again in the report and after reposting to show the repost changes
                        // nothing.
                        Assert.AreEqual(2506M, initialRows.Single().Quantity,
                            "Контрольное количество реального документа изменилось");
                        Assert.AreEqual(2905M, initialRows.Single().Brutto);
                        Assert.AreEqual(2792.4M, initialRows.Single().Netto);
                        Assert.AreEqual(7167M, initialRows.Single().InvoiceCost);

                        // A new FreeStore with the constant code and the source store's name is
                        // built as the report filter instead of reusing the document's store
                        // object.
                        FreeStore store = new FreeStore { Code = StoreCode, Name = source.FreeStore.Name };
                        DataProviderCS provider = new DataProviderCS();
                        // The day before the event date must not show the clone yet, which checks
                        // that the report honours the posting date and not only the document's
                        // existence.
                        Assert.IsFalse(ReportContains(provider, receipt.DocHeader.EventDate.Date.AddDays(-1), receipt, store),
                            "До даты прихода строка закономерно не должна попадать в отчёт по остаткам");
                        // FindInReport returns null when no row carries this receipt number, so
                        // IsNotNull is the presence check.
                        RemainReportItem initialReport = FindInReport(provider, receipt.DocHeader.EventDate.Date, receipt, store);
                        Assert.IsNotNull(initialReport, "Мигрированный клон должен присутствовать в отчёте в дату прихода");
                        Assert.AreEqual(2506M, initialReport.RemainQty,
                            "До перепроведения отчёт должен показывать остаток 2506");
                        Assert.AreEqual(2905M, initialReport.RemainBrutto);
                        Assert.AreEqual(2792.4M, initialReport.RemainNetto);
                        Assert.AreEqual(7167M, initialReport.RemainInvoiceCost);

                        // Второй проход отменяет исходное проведение и заново проводит
                        // тот же мигрированный объект. parent-строки при этом не создаются.
                        CSRegistryContext.UnPoolStackCSReceipt(receipt, true);
                        // The same clone object is reposted after UnPoolStackCSReceipt; a parent
                        // posted as a part would make the next row count exceed one.
                        CSRegistryContext.PoolStackCSReceiptV2(receipt, true);
                        // IsHeld is nullable, so it is compared with true explicitly and null
                        // counts as not held.
                        Assert.IsTrue(receipt.IsHeld == true, "V2 должен оставить мигрированный документ проведённым");

                        List<RegistryRow> repostedRows = ReadReceiptRows(receipt.DocHeader.ID);
                        Assert.AreEqual(1, repostedRows.Count, "После перепроведения должна остаться одна child-партия");
                        Assert.AreEqual(2506M, repostedRows.Single().Quantity);
                        RemainReportItem repostedReport = FindInReport(provider, receipt.DocHeader.EventDate.Date, receipt, store);
                        Assert.IsNotNull(repostedReport, "После перепроведения строка не должна исчезать из отчёта по остаткам");
                        Assert.AreEqual(2506M, repostedReport.RemainQty);
                        Assert.AreEqual(2905M, repostedReport.RemainBrutto);
                        Assert.AreEqual(2792.4M, repostedReport.RemainNetto);
                        Assert.AreEqual(7167M, repostedReport.RemainInvoiceCost);
                    }
                    finally
                    {
                        // Restored before cleanup so that a cleanup which throws cannot leave the
                        // user setting changed.
                        settings.UsePackCountInsteadOfQtyTranspInCustomsStore = originalUsePackCount;
                        // Runs even when posting fails, removing any rows already written for the
                        // clone.
                        CleanupExactDocument(receipt);
                    }
                }
        }

        /// <summary>
        /// Привязка мигрированных строк parent/child к TreeList должна завершаться без исключения.
        /// </summary>
        [TestMethod]
        [TestCategory("UI")]
        [TestCategory("RealDbRegression")]
        [TestCategory("MigrationPrecondition")]
        [TestCategory("PostMigration")]
        public void MigratedReceiptProducts_TreeListBinding_Succeeds()
        {
            // Serialized with the destructive tests as well, although this test only reads the
            // fixture.
            lock (RegistryIntegrationLock)
                {
                    // Also stops the test when any receipt row in the database lacks KeyId, before
                    // the per-document checks below.
                    AssertDisposableDatabaseApproved();
                    CSReceipt source = LoadSourceReceipt();
                    List<Product> products = source.Items.GroupBy(p => p.ID).Select(g => g.First()).ToList();
                    Assert.AreEqual(2, products.Count, "Контрольный документ должен быть мигрирован в parent+child");
                    Assert.IsTrue(products.All(p => p.KeyId.HasValue),
                        "Post-migration suite запрещено запускать на строках без KeyId");
                    Product parent = products.Single(p => p.ProductType == DALRETRO.Domain.Enum.ProductType.SimpleProduct);
                    Product child = products.Single(p => p.ProductType == DALRETRO.Domain.Enum.ProductType.InvoiceProduct);
                    Assert.AreEqual(parent.KeyId, child.ParentKeyId,
                        "Миграция должна сформировать корректную связь parent/child");

                    // Written by the UI thread and read only after Join returns, and Join makes
                    // that write visible to this thread.
                    Exception uiException = null;
                    // WPF controls such as the DevExpress GridControl must be created on an STA
                    // thread, and the test thread is not assumed to be one, so the binding runs on
                    // its own thread.
                    Thread uiThread = new Thread(() =>
                    {
                        try
                        {
                            // TreeListView builds the hierarchy by matching each row's ParentKeyId
                            // against another row's KeyId, which is the parent/child link this
                            // binding exercises.
                            GridControl grid = new GridControl
                            {
                                View = new TreeListView { KeyFieldName = "KeyId", ParentFieldName = "ParentKeyId" }
                            };
                            // The full Items list is bound, including any duplicate instances that
                            // were removed from the products list above.
                            grid.ItemsSource = source.Items;
                        }
                        catch (Exception ex)
                        {
                            // The exception is captured rather than left to escape, because an
                            // exception on this thread would not show up as a failure of this
                            // test.
                            uiException = ex;
                        }
                    });
                    uiThread.SetApartmentState(ApartmentState.STA);
                    uiThread.Start();
                    // The timeout makes a hung binding fail the test instead of blocking the run;
                    // Join returns false while the thread is still alive.
                    Assert.IsTrue(uiThread.Join(TimeSpan.FromSeconds(30)), "STA UI-поток не завершился за 30 секунд");
                    // The innermost exception's message is appended so a wrapped error shows its
                    // root cause; when uiException is null an empty string is used instead.
                    Assert.IsNull(uiException, "После миграции TreeList должен принять parent/child без исключения: " +
                                               (uiException == null ? string.Empty : GetInnermostException(uiException).Message));
                }
        }

        /// <summary>
        /// PostMigration-сценарий объединения ДТ с уже проведённым мигрированным документом:
        /// вызов MergeCSReceiptsWithDt и перепроведение V2 должны оставить только child-партии,
        /// без строк по parent с пустым артикулом.
        /// </summary>
        [TestMethod]
        [TestCategory("CSRegistry")]
        [TestCategory("RealDbRegression")]
        [TestCategory("DestructiveIntegration")]
        [TestCategory("PostMigration")]
        public void MergeCSReceiptsWithDt_MigratedHeldReceipt_RepostsOnlyChildParties()
        {
            lock (RegistryIntegrationLock)
                {
                    AssertDisposableDatabaseApproved();
                    // Loads the two-pair fixture; if it is missing, the test fails with the given
                    // message instead of continuing with null.
                    CSReceipt source = LoadReceipt(MergeFixtureReceiptId,
                        "На копии не найден контрольный приход 55302/010826/9631105 из S61168A000658_2.0.79 Debug.xd3");
                    List<Product> sourceProducts = source.Items.GroupBy(p => p.ID).Select(g => g.First()).ToList();
                    // Four distinct IDs means two parents and two children, and the 5 + 50 totals
                    // below depend on this fixture.
                    Assert.AreEqual(4, sourceProducts.Count, "Сценарий требует две мигрированные пары parent+child");
                    CSReceipt receipt = CloneAsDisposableMigratedReceipt(source, sourceProducts);

                    // Документ текущего месяца: пересчёт остатков должен обработать ровно один период.
                    receipt.DocHeader.EventDate = DateTime.Today;

                    SpecialProcedures settings = Context.SessionManager.UserSettingsManager.SpecialProcedures;
                    // Both settings are captured before the try so finally can put them back
                    // whatever happens.
                    bool originalAllowSameInvoiceSingleItem = settings.AllowPoolStackSameInvoiceProductsAsSingleRegistryItem;
                    bool originalUsePackCount = settings.UsePackCountInsteadOfQtyTranspInCustomsStore;
                    // Set only after SaveCSReceipt succeeds, so cleanup and the remains
                    // recalculation run only when the clone reached the database.
                    bool persisted = false;

                    try
                    {
                        // Both settings are forced to known values so the registry rows checked
                        // below do not depend on the current user's configuration.
                        settings.AllowPoolStackSameInvoiceProductsAsSingleRegistryItem = false;
                        settings.UsePackCountInsteadOfQtyTranspInCustomsStore = false;
                        // Saved so the clone exists as a document in the database before posting
                        // and merging; persisted is set only after this returns.
                        Context.SaveCSReceipt(receipt);
                        persisted = true;

                        // Posted before the merge so the test starts from a held document, which
                        // the merge then has to repost.
                        CSRegistryContext.PoolStackCSReceiptV2(receipt, true);
                        List<RegistryRow> afterProperty = ReadReceiptRows(receipt.DocHeader.ID);
                        // Only the children are posted, 5 + 50 = 55; a posted parent would raise
                        // the sum.
                        Assert.AreEqual(55M, afterProperty.Sum(r => r.Quantity),
                            "До объединения V2 должен провести только два child: 5 + 50");

                        // Варьируемые поля источника ДТ: merge должен перенести их в child-партии.
                        foreach (Product item in source.Items)
                            item.Brand = "TEST-9631-MERGE-BRAND";

                        // RegNum is the clone's registration number, so the merge targets the
                        // clone while reading values from the source fixture object with its
                        // changed brand.
                        var importInfo = new ImportCSReceiptInfo
                        {
                            FileName = "TEST-9631-MIGRATED-MERGE.xd3",
                            RegNum = receipt.RegNumStringValue,
                            Receipt = source,
                            IsSelected = true
                        };
                        // Kept in a variable so its recorded recalculation percentages can be
                        // checked after the merge.
                        TestProgress progress = new TestProgress();
                        // The third argument false overwrites values the target already has; the
                        // G44 test shows that true keeps them.
                        List<ImportPurchaseInvoiceInfo> result = Context.MergeCSReceiptsWithDt(
                            new List<ImportCSReceiptInfo> { importInfo },
                            new List<DALRETRO.Domain.Enum.MergeParameterType> { DALRETRO.Domain.Enum.MergeParameterType.ProductBrand },
                            false,
                            progress);

                        Assert.AreEqual(1, result.Count);
                        // The result's own message is appended so a failed merge explains itself
                        // in the test output.
                        Assert.IsTrue(result[0].IsOK, "UI-путь объединения должен отчитаться об успехе: " + result[0].Message);
                        // A single value of 100 means one recalculation pass, the count expected
                        // for a document dated today.
                        CollectionAssert.AreEqual(new[] { 100 }, progress.RecalculationProgressValues,
                            "Для документа текущего месяца пересчёт должен обработать ровно один период");
                        // Reread under the clone's header ID, since the merge is expected to
                        // repost the same document.
                        List<RegistryRow> afterMerge = ReadReceiptRows(receipt.DocHeader.ID);
                        Assert.AreEqual(55M, afterMerge.Sum(r => r.Quantity),
                            "После merge должны остаться только две child-партии: 5 + 50");
                        Assert.AreEqual(2, afterMerge.Count,
                            "V2-перепроведение не должно создавать партии по parent-строкам");
                        // Single also fails if two rows carry this identifier.
                        Assert.AreEqual(5M, afterMerge.Single(r => r.Identifier == MergeArticle).Quantity,
                            "Количество первой child-партии должно сохраниться");
                        Assert.AreEqual(50M, afterMerge.Single(r => r.Identifier == "0124-ZZE150LH").Quantity,
                            "Количество второй child-партии должно сохраниться");
                        Assert.IsFalse(afterMerge.Any(r => string.IsNullOrEmpty(r.Identifier)),
                            "После merge не должно быть parent-партий с пустым артикулом");
                    }
                    finally
                    {
                        // Settings are restored first so a failing cleanup cannot leave them
                        // changed.
                        settings.AllowPoolStackSameInvoiceProductsAsSingleRegistryItem = originalAllowSameInvoiceSingleItem;
                        settings.UsePackCountInsteadOfQtyTranspInCustomsStore = originalUsePackCount;
                        if (persisted)
                        {
                            // After the clone's rows are deleted, remains are recalculated from
                            // the first day of the month after the document's month, as computed
                            // by GetRegistryPeriod.
                            CleanupExactDocument(receipt);
                            // После удаления копии остатки пересчитываются заново.
                            CSRegistryContext.RecalcAllRemains(GetRegistryPeriod(receipt.DocHeader.EventDate), null);
                        }
                    }
                }
        }

        /// <summary>
        /// При другом порядке строк в ДТ значения должны сопоставляться по ключу строки,
        /// а не по её позиции.
        /// </summary>
        [TestMethod]
        [TestCategory("RealDbRegression")]
        [TestCategory("DestructiveIntegration")]
        [TestCategory("PostMigration")]
        public void MergeCSReceiptsWithDt_ReorderedSource_MatchesProductsByBusinessKey()
        {
            lock (RegistryIntegrationLock)
                {
                    AssertDisposableDatabaseApproved();
                    CSReceipt source = LoadReceipt(MergeFixtureReceiptId,
                        "На копии не найден контрольный приход 55302/010826/9631105 из S61168A000658_2.0.79 Debug.xd3");
                    // Ordered by OrderView so the renumbering below reverses the original order.
                    List<Product> sourceProducts = source.Items.GroupBy(p => p.ID).Select(g => g.First())
                        .OrderBy(p => p.OrderView).ToList();
                    Assert.AreEqual(4, sourceProducts.Count, "Сценарий требует две пары parent+child");
                    // The clone is built before any brand or order change, so its rows keep the
                    // original OrderView.
                    CSReceipt receipt = CloneAsDisposableMigratedReceipt(source, sourceProducts);
                    receipt.DocHeader.EventDate = DateTime.Today;

                    // Если merge сопоставит по позиции, марки из ДТ окажутся записанными
                    // в другие строки, и проверка марок упадёт.
                    foreach (Product item in receipt.Items)
                        item.Brand = "TARGET:" + MergeProductKey(item);
                    // ToDictionary throws on a repeated key, so the four fixture rows must differ
                    // in type, goods number or article; each expected brand embeds its own key.
                    Dictionary<string, string> expectedBrandByProduct =
                        sourceProducts.ToDictionary(MergeProductKey, p => "SOURCE:" + MergeProductKey(p));
                    // These are the same Product objects held in source.Items, so the merge sees
                    // the new brands through source.
                    foreach (Product item in sourceProducts)
                        item.Brand = expectedBrandByProduct[MergeProductKey(item)];
                    // Reversed and renumbered from 1: with four rows the row that was last becomes
                    // 1 and the row that was first becomes 4, so matching by OrderView position
                    // would pair each row with a different target.
                    List<Product> reordered = sourceProducts.OrderByDescending(p => p.OrderView).ToList();
                    for (int i = 0; i < reordered.Count; i++)
                        reordered[i].OrderView = i + 1;

                    bool persisted = false;
                    try
                    {
                        // Persisted with its TARGET brands before the merge runs.
                        Context.SaveCSReceipt(receipt);
                        persisted = true;
                        ImportCSReceiptInfo importInfo = new ImportCSReceiptInfo
                        {
                            FileName = "S61168A000658_2.0.79 Debug.xd3",
                            RegNum = receipt.RegNumStringValue,
                            Receipt = source,
                            IsSelected = true
                        };
                        // Overwrites brands because the third argument is false, so every
                        // refreshed row should carry the SOURCE brand for its own key.
                        List<ImportPurchaseInvoiceInfo> result = Context.MergeCSReceiptsWithDt(
                            new List<ImportCSReceiptInfo> { importInfo },
                            new List<DALRETRO.Domain.Enum.MergeParameterType>
                            {
                                DALRETRO.Domain.Enum.MergeParameterType.ProductBrand
                            },
                            false,
                            new TestProgress());

                        Assert.AreEqual(1, result.Count);
                        Assert.IsTrue(result[0].IsOK, "Merge должен завершиться успешно: " + result[0].Message);
                        // Reloaded from the database so the assertions see what the merge saved,
                        // not the in-memory clone.
                        CSReceipt refreshed = LoadReceipt(receipt.ID, "После merge не найден тестовый приход " + receipt.RegNumStringValue);
                        foreach (Product product in refreshed.Items)
                        {
                            string productKey = MergeProductKey(product);
                            // Indexing the dictionary throws if a refreshed row has a key that no
                            // source row had.
                            Assert.AreEqual(expectedBrandByProduct[productKey], product.Brand,
                                "Марка должна переноситься по бизнес-ключу, а не по позиции: " + productKey);
                        }
                    }
                    finally
                    {
                        // Deletes only when the clone was actually saved.
                        if (persisted) CleanupExactDocument(receipt);
                    }
                }
        }

        /// <summary>
        /// Merges the four G44 fields twice into the two-pair clone, first keeping values the
        /// target already has and then overwriting them, and checks every field on each reloaded
        /// row.
        /// </summary>
        [TestMethod]
        [TestCategory("RealDbRegression")]
        [TestCategory("DestructiveIntegration")]
        [TestCategory("PostMigration")]
        public void MergeCSReceiptsWithDt_G44Fields_HonorsSkipNonEmptyValues()
        {
            lock (RegistryIntegrationLock)
                {
                    AssertDisposableDatabaseApproved();
                    CSReceipt source = LoadReceipt(MergeFixtureReceiptId,
                        "На копии не найден контрольный приход 55302/010826/9631105 из S61168A000658_2.0.79 Debug.xd3");
                    List<Product> sourceProducts = source.Items.GroupBy(p => p.ID)
                        .Select(g => g.First()).ToList();
                    CSReceipt receipt = CloneAsDisposableMigratedReceipt(source, sourceProducts);
                    receipt.DocHeader.EventDate = DateTime.Today;
                    // Three distinct fixed values, so each assertion can tell which side a date
                    // came from.
                    DateTime contractDate = new DateTime(2026, 1, 15);
                    DateTime invoiceDate = new DateTime(2026, 2, 20);
                    DateTime existingDate = new DateTime(2025, 12, 31);

                    // Source rows get complete values tagged with their own merge key.
                    foreach (Product sourceItem in sourceProducts)
                    {
                        sourceItem.G44ContractName = "SOURCE-CONTRACT:" + MergeProductKey(sourceItem);
                        sourceItem.G44ContractDate = contractDate;
                        sourceItem.G44InvoiceName = "SOURCE-INVOICE:" + MergeProductKey(sourceItem);
                        sourceItem.G44InvoiceDate = invoiceDate;
                    }
                    // Target rows mix filled and empty fields, with contract name and invoice date
                    // filled and contract date and invoice name empty, so each of the four fields
                    // covers one case.
                    foreach (Product receiptItem in receipt.Items)
                    {
                        receiptItem.G44ContractName = "TARGET-CONTRACT:" + MergeProductKey(receiptItem);
                        receiptItem.G44ContractDate = null;
                        receiptItem.G44InvoiceName = null;
                        receiptItem.G44InvoiceDate = existingDate;
                    }

                    bool persisted = false;
                    try
                    {
                        Context.SaveCSReceipt(receipt);
                        persisted = true;
                        ImportCSReceiptInfo importInfo = new ImportCSReceiptInfo
                        {
                            FileName = "S61168A000658_2.0.79 Debug.xd3",
                            RegNum = receipt.RegNumStringValue,
                            Receipt = source,
                            IsSelected = true
                        };
                        List<DALRETRO.Domain.Enum.MergeParameterType> fieldParameters = new List<DALRETRO.Domain.Enum.MergeParameterType>
                        {
                            DALRETRO.Domain.Enum.MergeParameterType.G44ContractName,
                            DALRETRO.Domain.Enum.MergeParameterType.G44ContractDate,
                            DALRETRO.Domain.Enum.MergeParameterType.G44InvoiceName,
                            DALRETRO.Domain.Enum.MergeParameterType.G44InvoiceDate
                        };

                        // true keeps filled target values: the contract name and invoice date
                        // stay, while the empty contract date and invoice name take the source
                        // values.
                        List<ImportPurchaseInvoiceInfo> skipResult = Context.MergeCSReceiptsWithDt(
                            new List<ImportCSReceiptInfo> { importInfo }, fieldParameters, true,
                            new TestProgress());
                        Assert.AreEqual(1, skipResult.Count);
                        Assert.IsTrue(skipResult[0].IsOK, "Merge с сохранением заполненных значений должен завершиться успешно: " + skipResult[0].Message);
                        // Reloaded and deduplicated by ID before each distinct row is checked.
                        foreach (Product product in LoadReceipt(receipt.ID, "После merge не найден тестовый приход").Items
                            .GroupBy(p => p.ID).Select(g => g.First()))
                        {
                            string key = MergeProductKey(product);
                            Assert.AreEqual("TARGET-CONTRACT:" + key, product.G44ContractName,
                                "Заполненный номер договора не должен перезаписываться");
                            Assert.AreEqual(contractDate, product.G44ContractDate,
                                "Пустая дата договора должна заполниться из ДТ");
                            Assert.AreEqual("SOURCE-INVOICE:" + key, product.G44InvoiceName,
                                "Пустой номер инвойса должен заполниться из ДТ");
                            Assert.AreEqual(existingDate, product.G44InvoiceDate,
                                "Заполненная дата инвойса не должна перезаписываться");
                        }

                        // The same import info is merged again with false, which now replaces
                        // every field with the source value, including the two kept in the first
                        // pass.
                        List<ImportPurchaseInvoiceInfo> overwriteResult = Context.MergeCSReceiptsWithDt(
                            new List<ImportCSReceiptInfo> { importInfo }, fieldParameters, false,
                            new TestProgress());
                        Assert.AreEqual(1, overwriteResult.Count);
                        Assert.IsTrue(overwriteResult[0].IsOK, "Merge с перезаписью должен завершиться успешно: " + overwriteResult[0].Message);
                        foreach (Product product in LoadReceipt(receipt.ID, "После повторного merge не найден тестовый приход").Items
                            .GroupBy(p => p.ID).Select(g => g.First()))
                        {
                            string key = MergeProductKey(product);
                            Assert.AreEqual("SOURCE-CONTRACT:" + key, product.G44ContractName);
                            Assert.AreEqual(contractDate, product.G44ContractDate);
                            Assert.AreEqual("SOURCE-INVOICE:" + key, product.G44InvoiceName);
                            Assert.AreEqual(invoiceDate, product.G44InvoiceDate);
                        }
                    }
                    finally
                    {
                        if (persisted) CleanupExactDocument(receipt);
                    }
                }
        }

        /// <summary>
        /// Builds the report parameter list without a database and checks that the four G44
        /// parameter types are among all report parameters; the builder is given null here.
        /// </summary>
        [TestMethod]
        [TestCategory("CSReceipt")]
        public void AllFieldsReport_ContainsG44ContractAndInvoiceFields()
        {
            CSReceiptReportBuilder builder = new CSReceiptReportBuilder(null);
            List<DALRETRO.Domain.Enum.ParameterType> parameterTypes = builder.GetAllReportParameters()
                .Select(p => p.ParameterType).ToList();
            // IsSubsetOf ignores order and any other parameters in the list.
            CollectionAssert.IsSubsetOf(new List<DALRETRO.Domain.Enum.ParameterType>
            {
                DALRETRO.Domain.Enum.ParameterType.G44ContractName,
                DALRETRO.Domain.Enum.ParameterType.G44ContractDate,
                DALRETRO.Domain.Enum.ParameterType.G44InvoiceName,
                DALRETRO.Domain.Enum.ParameterType.G44InvoiceDate
            }, parameterTypes);
        }

        /// <summary>
        /// Отказ merge при различающейся структуре парных позиций должен сработать до любого изменения
        /// документа: он остаётся проведённым, движения реестра сохраняются.
        /// </summary>
        [TestMethod]
        [TestCategory("CSRegistry")]
        [TestCategory("RealDbRegression")]
        [TestCategory("DestructiveIntegration")]
        [TestCategory("PostMigration")]
        public void MergeCSReceiptsWithDt_DifferentChildStructure_DoesNotUnpostDocument()
        {
            lock (RegistryIntegrationLock)
                {
                    AssertDisposableDatabaseApproved();
                    CSReceipt source = LoadReceipt(MergeFixtureReceiptId,
                        "На копии не найден контрольный приход 55302/010826/9631105 из S61168A000658_2.0.79 Debug.xd3");
                    List<Product> sourceProducts = source.Items.GroupBy(p => p.ID).Select(g => g.First()).ToList();
                    CSReceipt receipt = CloneAsDisposableMigratedReceipt(source, sourceProducts);
                    receipt.DocHeader.EventDate = DateTime.Today;

                    bool persisted = false;
                    try
                    {
                        Context.SaveCSReceipt(receipt);
                        persisted = true;
                        // Posted first so the test can show that a refused merge leaves the held
                        // state and registry rows as they were.
                        CSRegistryContext.PoolStackCSReceiptV2(receipt, true);
                        Assert.AreEqual(2, ReadReceiptRows(receipt.DocHeader.ID).Count, "Предусловие: проведены две child-партии");

                        // ДТ с другим набором child-строк последней позиции.
                        Product lastChild = source.Items.Where(p => p.ProductType == DALRETRO.Domain.Enum.ProductType.InvoiceProduct)
                            .OrderByDescending(p => p.FSGoodyNum).First();
                        // Removes the child with the highest FSGoodyNum from the source only, so
                        // the source and clone differ in their set of child articles while the
                        // clone stays intact.
                        source.Items.Remove(lastChild);
                        ImportCSReceiptInfo importInfo = new ImportCSReceiptInfo
                        {
                            FileName = "S61168A000658_2.0.79 Debug.xd3 (неполная структура)",
                            RegNum = receipt.RegNumStringValue,
                            Receipt = source,
                            IsSelected = true
                        };
                        // A brand overwrite is requested, but the structural mismatch is expected
                        // to stop the merge before any field is written.
                        List<ImportPurchaseInvoiceInfo> result = Context.MergeCSReceiptsWithDt(
                            new List<ImportCSReceiptInfo> { importInfo },
                            new List<DALRETRO.Domain.Enum.MergeParameterType> { DALRETRO.Domain.Enum.MergeParameterType.ProductBrand },
                            false,
                            new TestProgress());

                        Assert.AreEqual(1, result.Count);
                        Assert.IsFalse(result[0].IsOK,
                            "Различающаяся структура должна быть отклонена до изменения документа");
                        // The reason is checked through a fragment of the returned message, so
                        // changing that wording breaks this test.
                        StringAssert.Contains(result[0].Message, "различается набор артикулов");
                        // Reloaded from the database so the held flag reflects the stored state,
                        // not the clone object in memory.
                        Assert.IsTrue(LoadReceipt(receipt.ID, "После отклонённого merge не найден тестовый приход").IsHeld == true,
                            "Ошибка сопоставления не должна распроводить документ");
                        List<RegistryRow> rows = ReadReceiptRows(receipt.DocHeader.ID);
                        Assert.AreEqual(2, rows.Count, "Движения проведённого документа должны сохраниться");
                        // The same 5 + 50 total as before the merge attempt.
                        Assert.AreEqual(55M, rows.Sum(r => r.Quantity));
                    }
                    finally
                    {
                        if (persisted) CleanupExactDocument(receipt);
                    }
                }
        }

        /// <summary>
        /// Returns the first day of the month after the document's month: any day in month M gives
        /// day 1 of month M+1, and a December date rolls into January of the next year through
        /// AddMonths. Used as the starting period for RecalcAllRemains after cleanup.
        /// </summary>
        private static DateTime GetRegistryPeriod(DateTime documentDate)
        {
            return new DateTime(documentDate.Year, documentDate.Month, 1).AddMonths(1);
        }

        /// <summary>
        /// Identifies a row independently of its ID and order by a type letter, the goods number
        /// and the trimmed upper-case article; only SimpleProduct maps to P and every other type to
        /// C. Example: a SimpleProduct with FSGoodyNum 2 and ArticleDT " ab1 " gives "P:2:AB1", and
        /// a null article gives "P:2:".
        /// </summary>
        private static string MergeProductKey(Product product)
        {
            string type = product.ProductType == DALRETRO.Domain.Enum.ProductType.SimpleProduct ? "P" : "C";
            string identifier = (product.ArticleDT ?? string.Empty).Trim().ToUpperInvariant();
            return type + ":" + product.FSGoodyNum + ":" + identifier;
        }

        /// <summary>
        /// Follows InnerException down to the last one; the argument must not be null.
        /// </summary>
        private static Exception GetInnermostException(Exception exception)
        {
            while (exception.InnerException != null) exception = exception.InnerException;
            return exception;
        }

        /// <summary>
        /// Fails the test with the given message when the fixture is absent from the copied
        /// database.
        /// </summary>
        private static CSReceipt LoadSourceReceipt()
        {
            return LoadReceipt(SourceReceiptId, "На копии не найден контрольный приход 55411/131124/0021433");
        }

        /// <summary>
        /// Uses two separate units of work, the first to find the document's metadata by ID and the
        /// second to load the full document from it. SingleOrDefault returns null when nothing
        /// matches, which the assertion turns into a failure with the caller's message, and throws
        /// if more than one document matches.
        /// </summary>
        private static CSReceipt LoadReceipt(Guid receiptId, string missingMessage)
        {
            CSReceipt metadata;
            using (IUnitOfWork unitOfWork = Context.SessionManager.UnitOfWork())
            {
                metadata = unitOfWork.CSReceiptRepository()
                    .GetDocuments(r => r.ID == receiptId).SingleOrDefault();
            }
            Assert.IsNotNull(metadata, missingMessage);

            using (IUnitOfWork loadUnitOfWork = Context.SessionManager.UnitOfWork())
                return loadUnitOfWork.CSReceiptRepository().LoadDocument(metadata);
        }

        /// <summary>
        /// Глубокая копия мигрированного документа с новыми идентификаторами.
        /// Связь parent/child сохраняется через новые KeyId/ParentKeyId;
        /// новые ID исключают одновременное проведение клонов с исторически одинаковыми GUID.
        /// </summary>
        private static CSReceipt CloneAsDisposableMigratedReceipt(CSReceipt source,
            IEnumerable<Product> sourceProducts)
        {
            // Starts from the document's Clone and then replaces every identity the database would
            // otherwise share with the source.
            CSReceipt clone = source.Clone();
            // A new receipt ID and Added state make saving or posting insert a new document
            // instead of touching the fixture.
            clone.ID = Guid.NewGuid();
            clone.State = DALRETRO.Domain.Models.PersistentState.Added;
            // Новый клон должен пройти штатный путь проведения.
            clone.IsHeld = false;
            clone.PrevProcedureCode = source.PrevProcedureCode;
            // A fresh registration number keeps the clone's report rows and merge target apart
            // from the fixture's.
            clone.RegNum3 = CreateTestRegNum3();

            // The header gets its own new ID and HeaderId is set to match, because cleanup and
            // registry reads use the header ID as the document key.
            clone.DocHeader.ID = Guid.NewGuid();
            clone.HeaderId = clone.DocHeader.ID;
            clone.DocHeader.State = DALRETRO.Domain.Models.PersistentState.Added;
            clone.DocHeader.EventDate = source.DocHeader.EventDate;
            // Комментарий помечает создаваемый тестовый клон.
            clone.DocHeader.Comment = "TEST-9631-POST-MIGRATION:" + clone.DocHeader.ID.ToString("D");
            // Values belonging to the source's saved header are cleared on the copy.
            clone.DocHeader.ModifyDate = null;
            clone.DocHeader.SpecNumber = null;
            clone.DocHeader.CloudNumber = null;

            // Deduplicated again by ID, so callers may pass lists that repeat an instance.
            List<Product> products = sourceProducts
                .GroupBy(p => p.ID).Select(g => g.First()).ToList();

            // KeyId является локальной структурной связью строки и не может дублироваться в новом проведении;
            // parent/child-связь переносится на новые KeyId.
            Dictionary<Guid, Guid> newKeys = products.ToDictionary(p => p.KeyId.Value,
                p => Guid.NewGuid());

            // The cloned items are discarded and rebuilt from the deduplicated products, so no row
            // keeps a source ID or KeyId.
            clone.Items.Clear();
            // Rows without ParentKeyId come first, so each parent is added before its children.
            // Every product needs a KeyId or KeyId.Value throws, and each ParentKeyId must be the
            // KeyId of a listed product or the lookup throws KeyNotFoundException. Example: parent
            // KeyId A and child KeyId B with ParentKeyId A become A' and B' with ParentKeyId A'.
            foreach (Product original in products.OrderBy(p => p.ParentKeyId.HasValue ? 1 : 0))
            {
                Product item = new Product();
                // Assign copies the source row's values; the identity fields are overwritten right
                // after.
                item.Assign(original);
                item.ID = Guid.NewGuid();
                item.KeyId = newKeys[original.KeyId.Value];
                item.ParentKeyId = original.ParentKeyId.HasValue
                    ? (Guid?)newKeys[original.ParentKeyId.Value] : null;
                // Items point at the new header, matching the DocumentID that the structure check
                // and cleanup use.
                item.DocumentId = clone.DocHeader.ID;
                item.State = DALRETRO.Domain.Models.PersistentState.Added;
                clone.Items.Add(item);
            }

            return clone;
        }

        /// <summary>
        /// Takes the first four bytes of a new GUID as an int, keeps the remainder modulo 1000000
        /// and drops its sign, giving 0 to 999999, then prefixes 9 to the six-digit form, so the
        /// result always has seven characters. Example: -1234567 gives -234567, then 234567 and
        /// "9234567"; 42 gives "9000042".
        /// </summary>
        private static string CreateTestRegNum3()
        {
            // Уникальный числовой признак исключает столкновение с RegNum3 исходного контрольного документа
            // и повторных запусков без чтения максимального регистрационного номера.
            int suffix = Math.Abs(BitConverter.ToInt32(Guid.NewGuid().ToByteArray(), 0) % 1000000);
            return "9" + suffix.ToString("D6");
        }

        /// <summary>
        /// Queries the remains report for the fixed Article and the given store on the given date,
        /// then picks the row whose ReceiptNumDT equals the document's registration number string.
        /// Returns null when none matches and throws if more than one row carries that number.
        /// </summary>
        private static RemainReportItem FindInReport(DataProviderCS provider, DateTime date,
            CSReceipt document, FreeStore store)
        {
            List<RemainReportItem> rows = provider.GetRemainReportItems(date, Article, store);
            return rows.SingleOrDefault(item => item.ReceiptNumDT == document.RegNumStringValue);
        }

        /// <summary>
        /// True when FindInReport finds the document's row on that date.
        /// </summary>
        private static bool ReportContains(DataProviderCS provider, DateTime date,
            CSReceipt document, FreeStore store)
        {
            return FindInReport(provider, date, document, store) != null;
        }

        /// <summary>
        /// Opens its own connection and reads the registry directly, outside the application's data
        /// layer, returning only rows with MovementKind 0 for the given recorder; the list is empty
        /// when nothing is posted.
        /// </summary>
        private static List<RegistryRow> ReadReceiptRows(Guid recorderId)
        {
            List<RegistryRow> result = new List<RegistryRow>();
            using (SqlConnection connection = new SqlConnection(Context.SessionManager.Connection.ConnectionString))
            {
                connection.Open();
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandText = @"
SELECT Dimensions_Identifier, Resources_Quantity, Resources_Brutto, Resources_Netto, Resources_InvoiceCost
FROM Registries.CSParts
WHERE RecorderId = @recorder AND MovementKind = 0";
                    // Every caller passes the document header ID as the recorder.
                    command.Parameters.AddWithValue("@recorder", recorderId);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            result.Add(new RegistryRow
                            {
                                Identifier = reader.IsDBNull(0) ? null : reader.GetString(0),
                                Quantity = reader.GetDecimal(1),
                                Brutto = reader.GetDecimal(2),
                                Netto = reader.GetDecimal(3),
                                InvoiceCost = reader.GetDecimal(4)
                            });
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Used by every test here except the report-parameter test. Assert.Inconclusive throws, so
        /// the test ends unless the current database is not the client database and equals the
        /// trimmed environment variable value, compared case-insensitively.
        /// </summary>
        private static void AssertDisposableDatabaseApproved()
        {
            // A null database name becomes empty, which can never equal a non-blank approved name.
            string database = Context.SessionManager.Database ?? string.Empty;
            // The client database name is refused even if the environment variable were set to it.
            if (string.Equals(database, "DALRETRO_cs", StringComparison.OrdinalIgnoreCase))
                Assert.Inconclusive("Тест запрещён на клиентской DALRETRO_cs; используйте одноразовую копию.");
            // An unset, blank or different value ends the test, and the message shows the current
            // database name so the variable can be set.
            string approvedDatabase = Environment.GetEnvironmentVariable(ApprovedDatabaseVariable);
            if (string.IsNullOrWhiteSpace(approvedDatabase) ||
                !string.Equals(database, approvedDatabase.Trim(), StringComparison.OrdinalIgnoreCase))
                Assert.Inconclusive(string.Format(
                    "Задайте {0} равной имени текущей одноразовой БД. Текущая БД: '{1}'.",
                    ApprovedDatabaseVariable, database));

            // Runs only after the name checks, so the structure query never touches an unapproved
            // database.
            AssertPostMigrationStructure();
        }

        /// <summary>
        /// Каждый PostMigration-сценарий перепроводит строки мигрированного CSReceipt.
        /// Проверка выполняется до чтения и создания данных теста.
        /// </summary>
        private static void AssertPostMigrationStructure()
        {
            // Uses its own connection and runs before any test data is read or created.
            using (SqlConnection connection = new SqlConnection(Context.SessionManager.Connection.ConnectionString))
            {
                // Checks every product row of every receipt document in the database, not only the
                // fixtures: a type 3 row passes only when its own document has a type 4 row whose
                // KeyID equals its ParentKeyID, and any other type value counts as invalid.
                connection.Open();
                using (SqlCommand command = connection.CreateCommand())
                {
                    // Каждая строка прихода обязана иметь KeyId и тип parent/child,
                    // а child должен ссылаться на parent того же документа через ParentKeyId.
                    command.CommandText = @"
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
                    // COUNT_BIG returns bigint, so the boxed result unboxes directly to long;
                    // COUNT would return int and this cast would throw.
                    long invalidRows = (long)command.ExecuteScalar();
                    // A single invalid row anywhere stops the whole suite.
                    Assert.AreEqual(0L, invalidRows,
                        "Post-migration suite запрещено запускать до полной миграции CSReceipt parent/child");
                }
            }
        }

        /// <summary>
        /// Removes everything the tests wrote for one clone, keyed only by its header ID and
        /// receipt ID, so the fixture it was copied from is untouched.
        /// </summary>
        private static void CleanupExactDocument(CSReceipt document)
        {
            // Unposting and unlocking go through the application first; their failures are ignored
            // because the clone may never have been posted or locked, and the SQL below deletes
            // the rows either way.
            try { CSRegistryContext.UnPoolStackCSReceipt(document, true); } catch { }
            try { Context.SessionManager.LockDocumentManager.UnlockDocument(document.DocHeader); } catch { }

            // Deletes registry rows, locks and products keyed by the header ID, then the receipt
            // row and finally the header itself, all in one transaction.
            using (SqlConnection connection = new SqlConnection(Context.SessionManager.Connection.ConnectionString))
            {
                connection.Open();
                using (SqlTransaction transaction = connection.BeginTransaction())
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    // SET XACT_ABORT ON makes a runtime error in any DELETE abort the batch, so no
                    // partial delete is committed.
                    command.CommandText = @"
SET XACT_ABORT ON;
DELETE FROM Registries.CSParts WHERE RecorderId = @headerId;
DELETE FROM Users.LockDocuments WHERE DocHeaderID = @headerId;
DELETE FROM Documents.Products WHERE DocumentID = @headerId;
DELETE FROM Documents.CSReceipt WHERE ID = @receiptId;
DELETE FROM Documents.DocHeaders WHERE ID = @headerId;";
                    command.Parameters.AddWithValue("@headerId", document.DocHeader.ID);
                    command.Parameters.AddWithValue("@receiptId", document.ID);
                    try
                    {
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                    catch
                    {
                        // Any failure rolls back all five deletes and is rethrown, so a failed
                        // cleanup fails the test instead of passing unnoticed.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }
    }
}
