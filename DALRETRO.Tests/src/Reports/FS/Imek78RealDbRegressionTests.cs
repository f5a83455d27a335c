/*
 * Holds two test classes for FS reports. The first runs against a real database: it reads one
 * Registries.FSParts row by its expense document number and builds an SS-type FreeStore from that
 * row's store code. It then asks DataProviderFS for both pages of the Imek78 report over one fixed
 * period and checks that the row appears on page 2 and not on page 1. The row is matched on DT,
 * goody number and a case-insensitive identifier. The second class tests logic that needs no
 * database: how RegisterOfGoodsExpenseReportItem picks its Name, and how DataProviderFS orders the
 * expense and receipt journals.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using DALRETRO.AppServices.Reports.FS;
using DALRETRO.Domain.Models.Catalogs;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Reports.FS
{
    /// <summary>
    /// Inherits BaseDbTest, whose Session supplies the connection string that LoadSample uses, so
    /// this class needs a reachable database holding the sample row.
    /// </summary>
    [TestClass]
    public class Imek78RealDbRegressionTests : BaseDbTest
    {
        [TestMethod]
        public void Imek78_NonAssemblyExpense_Sample_From_RealDb_Is_On_Page2_Only()
        {
            var dateFrom = new DateTime(2026, 1, 1);
            var dateTo = new DateTime(2026, 3, 31);
            // LoadSample returns null when no row matches, so a missing sample fails the test with
            // the message below rather than with a null reference further down.
            var sample = LoadSample("55106/170326/0002965");
            Assert.IsNotNull(sample, "В базе не найдена строка Registries.FSParts для ExpenseNumDT = '55106/170326/0002965'.");

            // Only the store code is loaded from the database, so it fills both Code and Name, and
            // the store type is fixed to SS.
            var freeStore = new FreeStore
            {
                Code = sample.StoreCode,
                Name = sample.StoreCode,
                FreeStoreType = FreeStoreType.SS,
            };
            // Both pages are built by one provider with identical arguments, so any difference
            // between them comes only from how the report splits rows between pages.
            var provider = new DataProviderFS();
            var page1 = provider.GetImek78ReportPage1Items(dateFrom, dateTo, freeStore).ToList();
            var page2 = provider.GetImek78ReportPage2Items(dateFrom, dateTo, freeStore).ToList();

            // A report item counts as the sample only when DT and GoodyNum match exactly and
            // Identifier matches ignoring case; the same predicate is used for both pages.
            var foundInPage1 = page1.Any(item =>
                item.DT == sample.NumDt &&
                item.GoodyNum == sample.GoodyNum &&
                string.Equals(item.Identifier, sample.Identifier, StringComparison.OrdinalIgnoreCase));

            var foundInPage2 = page2.Any(item =>
                item.DT == sample.NumDt &&
                item.GoodyNum == sample.GoodyNum &&
                string.Equals(item.Identifier, sample.Identifier, StringComparison.OrdinalIgnoreCase));

            // Both checks together require the row to sit on page 2 only; a row present on both
            // pages, or on neither, fails one of them.
            Assert.IsFalse(foundInPage1, "Не-сборочный расход (Identifier == VinCode) не должен попадать в раздел 1.");
            Assert.IsTrue(foundInPage2, "Не-сборочный расход (Identifier == VinCode) должен попадать в раздел 2.");
        }

        /// <summary>
        /// Uses its own SqlConnection built from the session's connection string, independent of
        /// any unit of work. When several parts share the expense number, top 1 with order by
        /// CreateDate picks the earliest created one.
        /// </summary>
        private SampleRow LoadSample(string expenseNumDt)
        {
            using (var connection = new SqlConnection(Session.Connection.ConnectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // Timeout is in seconds, so the query may run up to two minutes before
                    // SqlCommand throws.
                    command.CommandTimeout = 120;
                    command.CommandText = @"
select top 1
    p.Dimensions_StoreCode,
    p.Dimensions_NumDT,
    p.Dimensions_GoodyNum,
    p.Dimensions_Identifier
from Registries.FSParts p
where p.Attributes_ExpenseNumDT = @ExpenseNumDt
order by p.CreateDate";
                    // Binds the number as a parameter instead of concatenating it into the SQL
                    // text.
                    command.Parameters.AddWithValue("@ExpenseNumDt", expenseNumDt);

                    using (var reader = command.ExecuteReader())
                    {
                        // Zero rows means the sample is absent; the caller turns this null into an
                        // assertion failure.
                        if (!reader.Read()) return null;

                        // Column ordinals follow the select list. GetString and GetInt32 throw
                        // when the column holds NULL, so a row with a NULL dimension fails here.
                        return new SampleRow
                        {
                            StoreCode = reader.GetString(0),
                            NumDt = reader.GetString(1),
                            GoodyNum = reader.GetInt32(2),
                            Identifier = reader.GetString(3),
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Carries the four dimension values of the sample row that the report items are compared
        /// against.
        /// </summary>
        private sealed class SampleRow
        {
            public string StoreCode { get; set; }
            public string NumDt { get; set; }
            public int GoodyNum { get; set; }
            public string Identifier { get; set; }
        }
    }

    /// <summary>Чистая логика «Журнала регистрации операций с товарами ДТ» №№412, 413.</summary>
    [TestClass]
    public class RegisterOfGoodsJournalTests
    {
        /// <summary>
        /// Builds the product info passed to RegisterOfGoodsExpenseReportItem: name goes to
        /// CommercialName and goodyName to Characteristics. DT, Date and OrderView get fixed
        /// defaults unless a test overrides them.
        /// </summary>
        private static RegisterOfGoodsFormatDtProductInfo Info(
            string name, string goodyName, string dt = "55106/010325/0000001",
            DateTime? date = null, int orderView = 0)
        {
            return new RegisterOfGoodsFormatDtProductInfo
            {
                CommercialName = name,
                Characteristics = goodyName,
                DT = dt,
                Date = date ?? new DateTime(2025, 3, 1),
                OrderView = orderView,
            };
        }

        // ─── Название расхода №412 ────────────────────────────────────────────

        [TestMethod]
        public void ExpenseItem_Name_UsesGoodyName_WhenItIsFilled()
        {
            // When Characteristics has text it becomes Name, while CommercialName keeps the DT
            // line name unchanged.
            var item = new RegisterOfGoodsExpenseReportItem(
                Info("Продукт переработки", "Характеристика: сплав"));
            Assert.AreEqual("Характеристика: сплав", item.Name);
            Assert.AreEqual("Продукт переработки", item.CommercialName);
        }

        [TestMethod]
        public void ExpenseItem_Name_FallsBackToDtLineName_WhenGoodyNameIsEmpty()
        {
            // Null, empty and whitespace-only characteristics are all treated as empty, and each
            // falls back to CommercialName.
            foreach (var empty in new[] { null, "", "   " })
            {
                var item = new RegisterOfGoodsExpenseReportItem(Info("Продукт переработки", empty));
                Assert.AreEqual("Продукт переработки", item.Name, "GoodyName = '" + (empty ?? "null") + "'");
                Assert.AreEqual("Продукт переработки", item.CommercialName);
            }
        }

        [TestMethod]
        public void ExpenseItem_Name_StaysEmpty_WhenBothAreEmpty()
        {
            // With both inputs null, Name stays null rather than becoming an empty string.
            var item = new RegisterOfGoodsExpenseReportItem(Info(null, null));
            Assert.IsNull(item.Name);
        }

        // ─── Журнал, №№412, 413: строка поиска F4, не GROUP BY ────────────────

        [TestMethod]
        public void ExpenseJournal_IsOrderedByDocumentDate_ThenDt_ThenLineOrder()
        {
            // Trace: a1 and a2 share date and DT, so OrderView 1 then 2 decides; z has the same
            // date but DT ending 0009, which sorts after 0001; late has the later date and comes
            // last.
            var early = new DateTime(2025, 3, 1);
            var late = new DateTime(2025, 3, 5);
            var rows = new System.Collections.Generic.List<RegisterOfGoodsExpenseReportItem>
            {
                new RegisterOfGoodsExpenseReportItem(
                    Info("late", "x", "55106/050325/0000002", late)),
                new RegisterOfGoodsExpenseReportItem(
                    Info("z", "x", "55106/010325/0000009", early)),
                new RegisterOfGoodsExpenseReportItem(
                    Info("a2", "x", "55106/010325/0000001", early, 2)),
                new RegisterOfGoodsExpenseReportItem(
                    Info("a1", "x", "55106/010325/0000001", early, 1)),
            };

            var ordered = DataProviderFS.OrderExpenseJournal(rows);

            CollectionAssert.AreEqual(
                new[] { "a1", "a2", "z", "late" },
                ordered.Select(e => e.CommercialName).ToArray());
        }

        [TestMethod]
        public void ExpenseJournal_RowsWithoutDate_GoFirst_AndStayDeterministic()
        {
            // The undated row carries a null Date and is expected before the dated row.
            var rows = new System.Collections.Generic.List<RegisterOfGoodsExpenseReportItem>
            {
                new RegisterOfGoodsExpenseReportItem(new RegisterOfGoodsFormatDtProductInfo
                {
                    CommercialName = "dated", DT = "B", Date = new DateTime(2025, 1, 1),
                }),
                new RegisterOfGoodsExpenseReportItem(new RegisterOfGoodsFormatDtProductInfo
                {
                    CommercialName = "undated", DT = "A", Date = null,
                }),
            };

            var ordered = DataProviderFS.OrderExpenseJournal(rows);

            // CASE ExpenseDate IS NULL ... — пустая дата идет первой
            Assert.AreEqual("undated", ordered[0].CommercialName);
            Assert.AreEqual("dated", ordered[1].CommercialName);
        }

        [TestMethod]
        public void ReceiptJournal_IsOrderedByDocumentDate_ThenDt_ThenProcedure()
        {
            // Same ordering as the expense journal, except that Procedure takes the place of line
            // order: rows with equal date and DT go procedure 1 before procedure 2.
            var rows = new System.Collections.Generic.List<RegisterOfGoodsReceiptReportItem>
            {
                new RegisterOfGoodsReceiptReportItem
                {
                    Date = new DateTime(2025, 3, 5), DT = "55106/050325/0000001",
                    Procedure = 1, Name = "late",
                },
                new RegisterOfGoodsReceiptReportItem
                {
                    Date = new DateTime(2025, 3, 1), DT = "55106/010325/0000009",
                    Procedure = 1, Name = "z",
                },
                new RegisterOfGoodsReceiptReportItem
                {
                    Date = new DateTime(2025, 3, 1), DT = "55106/010325/0000001",
                    Procedure = 2, Name = "a-proc2",
                },
                new RegisterOfGoodsReceiptReportItem
                {
                    Date = new DateTime(2025, 3, 1), DT = "55106/010325/0000001",
                    Procedure = 1, Name = "a-proc1",
                },
            };

            var ordered = DataProviderFS.OrderReceiptJournal(rows);

            CollectionAssert.AreEqual(
                new[] { "a-proc1", "a-proc2", "z", "late" },
                ordered.Select(r => r.Name).ToArray());
        }
    }
}
