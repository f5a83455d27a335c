/*
 * Cross-checks three FS reports from DataProviderFS for one store. Each test picks the first store
 * code that has register rows and loads the Electrovoz report plus one other report for that
 * store. It indexes both by a shared key of declaration number, goods number and identifier, and
 * compares only keys present on both sides. Each differing numeric or text field goes into a
 * mismatch list, and the test fails once at the end listing all of them. When no store has data
 * the result is inconclusive instead.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using static DALRETRO.AppServices.Context;
using DALRETRO.AppServices.Reports.FS;
using DALRETRO.Domain.Models.Catalogs;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Reports.FS
{
    /// <summary>
    /// Проверка совпадения значений полей в трёх отчётах:
    /// ElectrovozReport (GetElectrovozReportItems)
    /// ReceiptReport    (GetReceiptReportItems)
    /// Imek78Page1      (GetImek78ReportPage1Items)
    ///
    /// Ключ сравнения: ReceiptNumDT | ReceiptGoodyNum | Identifier
    ///
    /// Строки, ключ которых не найден во втором отчёте, пропускаются.
    /// </summary>
    [TestClass]
    public class ElectrovozCrossReportConsistencyTests : BaseDbTest
    {
        // 2025-01-01 .. 2026-01-01
        private static readonly DateTime BeginDate = new DateTime(2025, 1, 1);
        /// <summary>
        /// The same bounds appear as literals in the store probe query, so changing these fields
        /// alone makes the tests pick a store for a different period than the reports cover.
        /// </summary>
        private static readonly DateTime EndDate   = new DateTime(2026, 1, 1);

        // Первый склад, по которому есть строки в FSParts за период
        private string GetFirstStoreCodeWithData()
        {
            // A separate connection built from the session's connection string is opened and
            // disposed just for this one probe query.
            using (var cnn = new SqlConnection(Session.Connection.ConnectionString))
            {
                cnn.Open();
                using (var cmd = cnn.CreateCommand())
                {
                    cmd.CommandTimeout = 30;
                    cmd.CommandText = @"
SELECT TOP 1 Dimensions_StoreCode
FROM   Registries.FSParts
WHERE  CreateDate >= '2025-01-01'
  AND  CreateDate <  '2026-01-01'
ORDER  BY Dimensions_StoreCode";
                    // ExecuteScalar gives null when no row matches, and the as-cast also turns a
                    // DBNull code into null; callers treat both as having no data. The ORDER BY
                    // makes the choice repeatable: the lowest code in the column's sort order
                    // wins.
                    return cmd.ExecuteScalar() as string;
                }
            }
        }

        /// <summary>
        /// The report methods receive this constructed store rather than a catalog entry; it
        /// carries only the code, reused as the name, and the SS type.
        /// </summary>
        private static FreeStore MakeStore(string code) =>
            new FreeStore { Code = code, Name = code, FreeStoreType = FreeStoreType.SS };

        /// <summary>
        /// Both sides must yield identical strings for the same item, so declaration number and
        /// identifier are trimmed while the goods number is used as given. A null part becomes
        /// empty: ("A1 ", "3", null) gives "A1|3|".
        /// </summary>
        private static string MakeKey(string numDT, string goodyNum, string identifier) =>
            numDT?.Trim() + "|" + goodyNum + "|" + identifier?.Trim();

        // ==================== Тест 1: ElectrovozReport ↔ ReceiptReport ====================

        [TestMethod]
        public void ElectrovozReport_MatchesReceiptReport_ForCommonItems()
        {
            string storeCode = GetFirstStoreCodeWithData();
            // The test skips rather than fails when no store has register rows in the period.
            if (storeCode == null)
                Assert.Inconclusive("В базе нет данных Registries.FSParts за 2025 год.");

            var store   = MakeStore(storeCode);
            var db      = new DataProviderFS();

            // Electrovoz rows cover the whole range, while the receipt report is read as of
            // EndDate only and has PT rows removed. Electrovoz rows sharing a key collapse to the
            // first one, but receipt keys must be unique or ToDictionary throws and the test
            // errors.
            var elItems  = db.GetElectrovozReportItems(BeginDate, EndDate, store);
            // ReceiptReport не фильтрует по ПТ — фильтруем сами
            var rrItems  = db.GetReceiptReportItems(EndDate, store)
                             .Where(r => !r.IsPT)
                             .ToList();

            // ключ → ElectrovozItem (первый в группе)
            var elByKey = elItems
                .GroupBy(e => MakeKey(
                    e.ReceiptNumDT,
                    e.ReceiptGoodyNum?.ToString(),
                    e.Identifier))
                .ToDictionary(g => g.Key, g => g.First());

            // ключ → ReceiptReportItem
            var rrByKey = rrItems.ToDictionary(
                r => MakeKey(r.NumDT, r.GoodyNum.ToString(), r.FSIdentifier));

            // Mismatches are collected instead of asserted one by one, so a single run reports
            // every differing field of every common key.
            var mismatches = new List<string>();

            foreach (var kv in elByKey)
            {
                // Only keys present on both sides are compared. The loop runs over Electrovoz
                // keys, so keys found only in the receipt report are never visited.
                if (!rrByKey.TryGetValue(kv.Key, out var rr)) continue;
                var el = kv.Value;

                // --- Количество ---
                // ElectrovozReport: ReceiptQty ↔ ReceiptReport: QtyOnStart
                CheckDecimal(mismatches, kv.Key,
                    "ReceiptQty / QtyOnStart",
                    el.ReceiptQty, rr.QtyOnStart);

                // --- Вес ---
                // ElectrovozReport: ReceiptNetto / NettoOstatokOnDate ↔ ReceiptReport: WeightOnStart / WeightRemainder
                CheckDecimal(mismatches, kv.Key,
                    "ReceiptNetto / WeightOnStart",
                    el.ReceiptNetto, rr.WeightOnStart);
                // Pairs the Electrovoz remaining net weight with the receipt report's weight
                // remainder; CheckDecimal counts a null Electrovoz value as zero.
                CheckDecimal(mismatches, kv.Key,
                    "NettoOstatokOnDate / WeightRemainder",
                    el.NettoOstatokOnDate, rr.WeightRemainder);

                // --- Стоимость ---
                // ElectrovozReport: ReceiptCustomsCost / CostOstatokOnDate ↔ ReceiptReport: CostOnStart / CostRemainder
                CheckDecimal(mismatches, kv.Key,
                    "ReceiptCustomsCost / CostOnStart",
                    el.ReceiptCustomsCost, rr.CostOnStart);
                // Comparison is exact decimal equality, so 10.50 and 10.5 match, but any rounding
                // difference between the two reports is listed.
                CheckDecimal(mismatches, kv.Key,
                    "CostOstatokOnDate / CostRemainder",
                    el.CostOstatokOnDate, rr.CostRemainder);

                // --- Текстовые поля ---
                // ElectrovozReport.TnvedCode  ↔ ReceiptReport.TnvedCode
                CheckString(mismatches, kv.Key, "TnvedCode",
                    el.TnvedCode, rr.TnvedCode);

                // ElectrovozReport.UnitCode   ↔ ReceiptReport.Unit
                CheckString(mismatches, kv.Key, "UnitCode / Unit",
                    el.UnitCode, rr.Unit);
            }

            // Fails once, giving the store code, the mismatch count and one line per mismatch.
            if (mismatches.Count > 0)
                Assert.Fail(
                    $"ElectrovozReport ≠ ReceiptReport. " +
                    $"Склад: {storeCode}, несоответствий: {mismatches.Count}\n" +
                    string.Join("\n", mismatches));
        }

        // ==================== Тест 2: ElectrovozReport ↔ Imek78Page1 ====================

        [TestMethod]
        public void ElectrovozReport_MatchesImek78Page1_ForCommonItems()
        {
            string storeCode = GetFirstStoreCodeWithData();
            if (storeCode == null)
                Assert.Inconclusive("В базе нет данных Registries.FSParts за 2025 год.");

            var store  = MakeStore(storeCode);
            var db     = new DataProviderFS();

            var elItems = db.GetElectrovozReportItems(BeginDate, EndDate, store);
            // Page 1 rows are keyed by DT, goods number and identifier, and no PT filter is
            // applied to them. As with the receipt report, a duplicate key makes ToDictionary
            // throw.
            var i78Items = db.GetImek78ReportPage1Items(BeginDate, EndDate, store).ToList();

            var elByKey = elItems
                .GroupBy(e => MakeKey(
                    e.ReceiptNumDT,
                    e.ReceiptGoodyNum?.ToString(),
                    e.Identifier))
                .ToDictionary(g => g.Key, g => g.First());

            var i78ByKey = i78Items.ToDictionary(
                i => MakeKey(i.DT, i.GoodyNum.ToString(), i.Identifier));

            var mismatches = new List<string>();

            foreach (var kv in elByKey)
            {
                // Keys missing from Imek78 page 1 are skipped, exactly as in the receipt
                // comparison.
                if (!i78ByKey.TryGetValue(kv.Key, out var i78)) continue;
                var el = kv.Value;

                // --- Количество ---
                // ElectrovozReport: ReceiptQty / QtyOstatokOnDate
                //   ↔ Imek78Page1:  Count       / CountOnStart
                CheckDecimal(mismatches, kv.Key,
                    "ReceiptQty / Count",
                    el.ReceiptQty, i78.Count);
                // Pairs the Electrovoz quantity remainder with the Imek78 opening count.
                CheckDecimal(mismatches, kv.Key,
                    "QtyOstatokOnDate / CountOnStart",
                    el.QtyOstatokOnDate, i78.CountOnStart);

                // --- Код ТН ВЭД ---
                CheckString(mismatches, kv.Key, "TnvedCode / Tnved",
                    el.TnvedCode, i78.Tnved);
            }

            // Uses the same failure format as the first test, so both reports can be read side by
            // side.
            if (mismatches.Count > 0)
                Assert.Fail(
                    $"ElectrovozReport ≠ Imek78Page1. " +
                    $"Склад: {storeCode}, несоответствий: {mismatches.Count}\n" +
                    string.Join("\n", mismatches));
        }

        // ==================== хелперы ====================

        private static void CheckDecimal(
            List<string> mismatches,
            string key,
            string field,
            decimal? elValue,
            decimal otherValue)
        {
            // A null Electrovoz value becomes 0, so null against 0 passes, while null against 5 is
            // listed as Electrovoz=0, Other=5.
            decimal el = elValue ?? 0;
            if (el != otherValue)
                mismatches.Add($"  [{key}] {field}: Electrovoz={el}, Other={otherValue}");
        }

        private static void CheckString(
            List<string> mismatches,
            string key,
            string field,
            string elValue,
            string otherValue)
        {
            // Null becomes empty and both values are trimmed, so null, "" and "  " all match each
            // other.
            string el = (elValue    ?? "").Trim();
            string ot = (otherValue ?? "").Trim();

            // Ordinal case-insensitive comparison makes "kg" and "KG " equal after trimming.
            if (!string.Equals(el, ot, StringComparison.OrdinalIgnoreCase))
                mismatches.Add($"  [{key}] {field}: Electrovoz='{el}', Other='{ot}'");
        }
    }
}
