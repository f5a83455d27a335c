/*
 * Checks that DataProviderFS orders the free-store expense and receipt journals by date, then by
 * DT number, then by line order. For expenses the line order is OrderView; for receipts it is
 * Procedure. Each input list is built out of order. The ordered result is projected to names,
 * which CollectionAssert.AreEqual compares in sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.AppServices.Reports.FS;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Reports.FS
{
    /// <summary>
    /// Журналы №№412, 413 печатаются по дате документа, затем по № ДТ и порядку строки (процедуре).
    /// </summary>
    [TestClass]
    public class RegisterOfGoodsJournalOrderTests
    {
        [TestMethod]
        public void Journals_AreOrderedByDateThenDtThenLine()
        {
            // day1 is the earlier date. The "undated" expense gets no date at all.
            var day1 = new DateTime(2025, 3, 1);
            var day2 = new DateTime(2025, 3, 2);
            // The listed order is scrambled, so that only sorting can produce the expected
            // sequence.
            var expenses = new List<RegisterOfGoodsExpenseReportItem>
            {
                Expense("day2", "A", day2, 0),
                Expense("dt-B", "B", day1, 0),
                Expense("dt-A-2", "A", day1, 2),
                Expense("undated", "Z", null, 0),
                Expense("dt-A-1", "A", day1, 1),
            };
            // Two receipts share day1 and DT "A" and differ only in Procedure, so they exercise
            // the third sort key.
            var receipts = new List<RegisterOfGoodsReceiptReportItem>
            {
                new RegisterOfGoodsReceiptReportItem { Date = day2, DT = "A", Procedure = 1, Name = "day2" },
                new RegisterOfGoodsReceiptReportItem { Date = day1, DT = "A", Procedure = 2, Name = "proc2" },
                new RegisterOfGoodsReceiptReportItem { Date = day1, DT = "A", Procedure = 1, Name = "proc1" },
            };

            // Expected order: the null date first, then day1 with DT A (OrderView 1, then 2) and
            // DT B, then day2. This shows a missing date sorts before every real date.
            CollectionAssert.AreEqual(new[] { "undated", "dt-A-1", "dt-A-2", "dt-B", "day2" },
                DataProviderFS.OrderExpenseJournal(expenses).Select(e => e.CommercialName).ToArray());
            CollectionAssert.AreEqual(new[] { "proc1", "proc2", "day2" },
                DataProviderFS.OrderReceiptJournal(receipts).Select(r => r.Name).ToArray());
        }

        /// <summary>
        /// Builds an expense item from a product info that holds only the four values the ordering
        /// and the name check use.
        /// </summary>
        private static RegisterOfGoodsExpenseReportItem Expense(string name, string dt, DateTime? date, int orderView)
        {
            return new RegisterOfGoodsExpenseReportItem(new RegisterOfGoodsFormatDtProductInfo
            {
                CommercialName = name, DT = dt, Date = date, OrderView = orderView
            });
        }
    }
}
