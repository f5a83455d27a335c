/*
 * Builds the free-store report data from two sources: direct SQL over the document and registry
 * tables, and FS registry records read through the registry manager and folded in memory. The
 * journal methods and the IM/EK-78 sections each open their own connection and bind the period and
 * store through AddPeriodParameters. They map reader columns by position, so each select list and
 * its reader code must stay in step. GetElectrovozReportItems and GetReceiptReportItems instead
 * group registry records into parties through GetParties and sum them with Signed, where receipts
 * add and expenses subtract.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;
using Sector.Registry;
using Sector.Registry.Models;

namespace DALRETRO.AppServices.Reports.FS
{
    /// <summary>
    /// Reads the data of the free-store reports from the documents and the FS registry.
    /// </summary>
    public class DataProviderFS
    {
        #region Journal of operations with goods (No. 412, 413)

        /// <summary>
        /// The DT lines of the FS expenses (not PT) that wrote goods off the store within the
        /// period, ordered as the journal prints them.
        /// </summary>
        public List<RegisterOfGoodsExpenseReportItem> GetRegisterOfGoodsExpenseReportItems(DateTime beginDate, DateTime endDate, FreeStore freeStore)
        {
            // Yields one row per product of the DT that the expense points to through FormatDtID,
            // not one per registry record. The exists clause keeps only expenses with at least one
            // expense record (MovementKind 1) in the chosen store, comparing codes without
            // trailing spaces or case. Deleted headers and PT expenses are dropped.
            const string sql = @"
select p.Name, p.GoodyName, e.RegNum1, h.EventDate, e.RegNum3, p.OrderView
from Documents.FSExpense e
join Documents.DocHeaders h on h.ID = e.HeaderID
join Documents.FormatDT f on f.ID = e.FormatDtID
join Documents.Products p on p.DocumentID = f.HeaderID
where h.IsDeleted = 0 and (e.IsPT is null or e.IsPT = 0)
  and h.EventDate >= @beginDate and h.EventDate < @endDate
  and exists (select 1 from Registries.FSParts r
              where r.RecorderId = e.HeaderID and r.MovementKind = 1
                and upper(rtrim(r.Dimensions_StoreCode)) = upper(rtrim(@storeCode)))";

            var items = new List<RegisterOfGoodsExpenseReportItem>();
            using (var connection = OpenConnection())
            using (var command = new SqlCommand(sql, connection))
            {
                AddPeriodParameters(command, beginDate, endDate, freeStore);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The event date is read once because it feeds both the Date field and the
                        // middle part of the DT number.
                        DateTime? date = reader.IsDBNull(3) ? (DateTime?)null : reader.GetDateTime(3);
                        // A null product name or goods name stays null, and a null order position
                        // becomes 0, which sorts that line first within its DT.
                        items.Add(new RegisterOfGoodsExpenseReportItem(new RegisterOfGoodsFormatDtProductInfo
                        {
                            CommercialName = reader.IsDBNull(0) ? null : reader.GetString(0),
                            Characteristics = reader.IsDBNull(1) ? null : reader.GetString(1),
                            DT = FormatNumDT(reader.IsDBNull(2) ? null : reader.GetString(2), date, reader.IsDBNull(4) ? null : reader.GetString(4)),
                            Date = date,
                            OrderView = reader.IsDBNull(5) ? 0 : reader.GetInt32(5)
                        }));
                    }
                }
            }
            return OrderExpenseJournal(items);
        }

        /// <summary>
        /// The receipts of goods into the store within the period, one line per registry party,
        /// ordered as the journal prints them.
        /// </summary>
        public List<RegisterOfGoodsReceiptReportItem> GetRegisterOfGoodsReceiptReportItems(DateTime beginDate, DateTime endDate, FreeStore freeStore)
        {
            // Reads receipt records only (MovementKind 0). The name falls back to the commercial
            // name when Attributes_Name is null or only spaces, since nullif turns the trimmed
            // blank into null for coalesce.
            const string sql = @"
select r.CreateDate, r.Dimensions_NumDT, r.Attributes_Procedure, r.Dimensions_GoodyNum, r.Dimensions_Identifier,
       coalesce(nullif(ltrim(rtrim(r.Attributes_Name)), ''), r.Attributes_CommercialName), r.Resources_Quantity
from Registries.FSParts r
where r.MovementKind = 0
  and r.CreateDate >= @beginDate and r.CreateDate < @endDate
  and upper(rtrim(r.Dimensions_StoreCode)) = upper(rtrim(@storeCode))";

            var items = new List<RegisterOfGoodsReceiptReportItem>();
            using (var connection = OpenConnection())
            using (var command = new SqlCommand(sql, connection))
            {
                AddPeriodParameters(command, beginDate, endDate, freeStore);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Date, procedure, goods number and quantity are read without null checks,
                        // so those columns must hold a value in every receipt record.
                        items.Add(new RegisterOfGoodsReceiptReportItem
                        {
                            Date = reader.GetDateTime(0),
                            DT = reader.IsDBNull(1) ? null : reader.GetString(1),
                            Procedure = reader.GetInt32(2),
                            GoodyNum = reader.GetInt32(3),
                            Identifier = reader.IsDBNull(4) ? null : reader.GetString(4),
                            Name = reader.IsDBNull(5) ? null : reader.GetString(5),
                            Quantity = reader.GetDecimal(6)
                        });
                    }
                }
            }
            return OrderReceiptJournal(items);
        }

        /// <summary>
        /// Journal order of the expense lines: document date (lines without a date first), then
        /// DT number, then the line's order in the DT.
        /// </summary>
        public static List<RegisterOfGoodsExpenseReportItem> OrderExpenseJournal(List<RegisterOfGoodsExpenseReportItem> items)
        {
            // The 0/1 key puts dateless lines first. ThenBy on the nullable date then orders the
            // rest, and the ordinal DT comparison keeps the order independent of culture.
            return items
                .OrderBy(i => i.Date.HasValue ? 1 : 0)
                .ThenBy(i => i.Date)
                .ThenBy(i => i.DT, StringComparer.Ordinal)
                .ThenBy(i => i.OrderView)
                .ToList();
        }

        /// <summary>
        /// Journal order of the receipt lines: document date, then DT number, then procedure.
        /// </summary>
        public static List<RegisterOfGoodsReceiptReportItem> OrderReceiptJournal(List<RegisterOfGoodsReceiptReportItem> items)
        {
            // Date carries the time of the registry record, so receipts of one day are ordered by
            // time before DT number.
            return items
                .OrderBy(i => i.Date)
                .ThenBy(i => i.DT, StringComparer.Ordinal)
                .ThenBy(i => i.Procedure)
                .ToList();
        }

        #endregion

        #region Receipts and their expenses

        /// <summary>
        /// The parties of the store with their receipt, what was left of them at the start of the
        /// period and each of their expenses within the period with what was left after it. A
        /// party without an expense in the period gives one line without expense values; a party
        /// already gone before the period and untouched in it gives none.
        /// </summary>
        public List<ElectrovozReportItem> GetElectrovozReportItems(DateTime beginDate, DateTime endDate, FreeStore freeStore)
        {
            // Days are whole: begin is the start of beginDate and end is the start of the day
            // after endDate.
            DateTime begin = beginDate.Date;
            DateTime end = endDate.Date.AddDays(1);
            var items = new List<ElectrovozReportItem>();

            // Parties hold records up to the end of the period only, so later movements never
            // reach the sums below.
            foreach (var party in GetParties(freeStore, end))
            {
                var receipts = party.Where(r => r.MovementKind == MovementKind.Receipt).ToList();
                var receipt = receipts.FirstOrDefault();
                // A party with only expense records up to the end date is left out.
                if (receipt == null) continue;

                // beforePeriod holds both receipts and expenses dated before begin, so qtyOnDate
                // is the signed remainder at the start of the period.
                var beforePeriod = party.Where(r => r.CreateDate < begin).ToList();
                // Expenses are sorted by date because the running remainder below subtracts those
                // that come before each expense in this list.
                var expenses = party.Where(r => r.MovementKind == MovementKind.Expense).OrderBy(r => r.CreateDate).ToList();
                var periodExpenses = expenses.Where(r => r.CreateDate >= begin).ToList();
                decimal qtyOnDate = beforePeriod.Sum(r => Signed(r, r.Resources.Quantity));
                bool receivedInPeriod = receipts.Any(r => r.CreateDate >= begin);
                // Example: a party received and fully spent before the period has qtyOnDate 0, no
                // receipt in the period and no period expense, so it gives no line.
                if (periodExpenses.Count == 0 && !receivedInPeriod && qtyOnDate == 0) continue;

                // Uses a factory rather than one object, so each expense line gets its own copy of
                // the party columns before its expense fields are set. ReceiptQty, netto and cost
                // sum every receipt of the party up to the end date, not only those in the period.
                Func<ElectrovozReportItem> line = () => new ElectrovozReportItem
                {
                    ReceiptNumDT = receipt.Dimensions.NumDT,
                    ReceiptGoodyNum = receipt.Dimensions.GoodyNum,
                    ReceiptProcedure = FormatReceiptProcedure(receipt.Attributes.Procedure),
                    Identifier = receipt.Dimensions.Identifier,
                    Name = string.IsNullOrWhiteSpace(receipt.Attributes.Name) ? receipt.Attributes.CommercialName : receipt.Attributes.Name,
                    TnvedCode = receipt.Attributes.TnvedCode,
                    UnitCode = receipt.Attributes.UnitCode,
                    ReceiptQty = receipts.Sum(r => r.Resources.Quantity),
                    ReceiptNetto = receipts.Sum(r => r.Resources.Netto),
                    ReceiptCustomsCost = receipts.Sum(r => r.Resources.CustomCost),
                    QtyOstatokOnDate = qtyOnDate,
                    NettoOstatokOnDate = beforePeriod.Sum(r => Signed(r, r.Resources.Netto)),
                    CostOstatokOnDate = beforePeriod.Sum(r => Signed(r, r.Resources.CustomCost))
                };

                if (periodExpenses.Count == 0)
                {
                    items.Add(line());
                    continue;
                }

                foreach (var expense in periodExpenses)
                {
                    var item = line();
                    item.ExpenseNumDT = expense.Attributes.ExpenseNumDT;
                    item.ExpenseDate = expense.CreateDate;
                    item.ExpenseProcedure = FormatExpenseProcedure(expense.Attributes.ExpenseProcedure);
                    item.ExpenseQty = expense.Resources.Quantity;
                    // The remainder after this expense is the receipts dated up to it, minus the
                    // expenses before it in date order (TakeWhile stops at this very record),
                    // minus itself. Example: a receipt of 10, an expense of 3 before the period
                    // and expenses of 2 and 4 within it give qtyOnDate 7 and remainders 5 and 1.
                    item.QtyOstatokAfterExpense = receipts.Where(r => r.CreateDate <= expense.CreateDate).Sum(r => r.Resources.Quantity)
                        - expenses.TakeWhile(r => r != expense).Sum(r => r.Resources.Quantity) - expense.Resources.Quantity;
                    items.Add(item);
                }
            }

            return items;
        }

        /// <summary>
        /// The parties of the store received up to the date: what was received and what is left
        /// at the end of the date; a party received by a PT receipt is marked.
        /// </summary>
        public List<ReceiptReportItem> GetReceiptReportItems(DateTime date, FreeStore freeStore)
        {
            // PT receipts are known only from the FSReceipt table, so their header IDs are
            // gathered first and then matched against each record's RecorderId.
            var ptRecorders = new HashSet<Guid>();
            using (var connection = OpenConnection())
            using (var command = new SqlCommand("select HeaderID from Documents.FSReceipt where IsPT = 1 and HeaderID is not null", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read()) ptRecorders.Add(reader.GetGuid(0));
            }

            // The end is the start of the day after the date, so remainders include every movement
            // of that day.
            return GetParties(freeStore, date.Date.AddDays(1))
                .Select(party => new { party, receipts = party.Where(r => r.MovementKind == MovementKind.Receipt).ToList() })
                .Where(p => p.receipts.Count > 0)
                .Select(p =>
                {
                    // Descriptive columns come from the first receipt record of the party; parties
                    // with only expense records were filtered out just before.
                    var receipt = p.receipts.First();
                    // A party is marked PT when any of its receipts was recorded by a PT receipt
                    // document. The OnStart sums cover receipts only, while the remainders take
                    // every signed movement.
                    return new ReceiptReportItem
                    {
                        IsPT = p.receipts.Any(r => ptRecorders.Contains(r.RecorderId)),
                        NumDT = receipt.Dimensions.NumDT,
                        GoodyNum = receipt.Dimensions.GoodyNum,
                        FSIdentifier = receipt.Dimensions.Identifier,
                        TnvedCode = receipt.Attributes.TnvedCode,
                        Unit = receipt.Attributes.UnitCode,
                        QtyOnStart = p.receipts.Sum(r => r.Resources.Quantity),
                        WeightOnStart = p.receipts.Sum(r => r.Resources.Netto),
                        CostOnStart = p.receipts.Sum(r => r.Resources.CustomCost),
                        QtyRemainder = p.party.Sum(r => Signed(r, r.Resources.Quantity)),
                        WeightRemainder = p.party.Sum(r => Signed(r, r.Resources.Netto)),
                        CostRemainder = p.party.Sum(r => Signed(r, r.Resources.CustomCost))
                    };
                })
                .OrderBy(i => i.NumDT).ThenBy(i => i.GoodyNum).ThenBy(i => i.FSIdentifier)
                .ToList();
        }

        /// <summary>
        /// The registry records of the store before the end date, grouped by party, in date order.
        /// </summary>
        private static IEnumerable<IGrouping<string, FSPartRegistry>> GetParties(FreeStore freeStore, DateTime end)
        {
            // A null store code becomes empty and both sides are trimmed, so leading or trailing
            // spaces in codes do not split a store.
            string storeCode = (freeStore.Code ?? string.Empty).Trim();
            return Configuration.RegistryManager().CreateFSPartRegistry()
                .SelectRegistry(r => r.Dimensions.StoreCode.Trim() == storeCode && r.CreateDate < end)
                .GroupBy(r => (r.Dimensions.NumDT ?? "").Trim() + "|" + r.Dimensions.GoodyNum + "|" + (r.Dimensions.Identifier ?? "").Trim().ToUpper())
                .OrderBy(g => g.Min(r => r.CreateDate));
        }

        private static decimal Signed(FSPartRegistry record, decimal value)
        {
            // The sign rule of every in-memory remainder here: only a receipt adds.
            return record.MovementKind == MovementKind.Receipt ? value : -value;
        }

        /// <summary>
        /// The procedure of an FS receipt as the registry keeps it: 1 IM-77, 2 EK-77, 3 IM-78,
        /// 4 EK-78.
        /// </summary>
        private static string FormatReceiptProcedure(int procedure)
        {
            // Any other code, including 0, gives null.
            switch (procedure)
            {
                case 1: return "ИМ-77";
                case 2: return "ЭК-77";
                case 3: return "ИМ-78";
                case 4: return "ЭК-78";
                default: return null;
            }
        }

        /// <summary>
        /// The expense procedure as the 7-digit code of graph 37: the procedure, the previous
        /// procedure (the free warehouse, 78) and no feature ("ЭК-78" gives "7878000"). A value
        /// that is not of the "ИМ-40" form is kept as it is.
        /// </summary>
        private static string FormatExpenseProcedure(string procedure)
        {
            // Only a trimmed value of ИМ or ЭК, a hyphen and exactly two digits matches, so
            // 'ИМ-40' becomes '4078000'. Any other value, null included, is returned unchanged.
            var match = System.Text.RegularExpressions.Regex.Match(procedure ?? string.Empty, @"^\s*(ИМ|ЭК)-(\d{2})\s*$");
            return match.Success ? match.Groups[2].Value + "78000" : procedure;
        }

        #endregion

        #region IM/EK-78 report

        /// <summary>
        /// Section 1: parties written off within the period into finished goods (the expense's
        /// VIN differs from the party's identifier).
        /// </summary>
        public List<Imek78ReportItem> GetImek78ReportPage1Items(DateTime beginDate, DateTime endDate, FreeStore freeStore)
        {
            return GetImek78ReportItems(beginDate, endDate, freeStore, true);
        }

        /// <summary>
        /// Section 2: parties written off within the period as they are (the expense's VIN is the
        /// party's identifier, or the expense names no VIN).
        /// </summary>
        public List<Imek78ReportItem> GetImek78ReportPage2Items(DateTime beginDate, DateTime endDate, FreeStore freeStore)
        {
            return GetImek78ReportItems(beginDate, endDate, freeStore, false);
        }

        private List<Imek78ReportItem> GetImek78ReportItems(DateTime beginDate, DateTime endDate, FreeStore freeStore, bool assembly)
        {
            // Returns one row per party that had at least one expense in the period matching the
            // section. The assembly test is 1 when the expense's trimmed VIN is non-empty and
            // differs, ignoring case, from the party identifier, and 0 otherwise. The subqueries
            // match the exact party columns and give the largest receipt TNVED code, the total
            // received quantity over all time, and the signed quantity before the period.
            const string sql = @"
select e.Dimensions_NumDT, e.Dimensions_GoodyNum, e.Dimensions_Identifier,
       (select max(r.Attributes_TnvedCode) from Registries.FSParts r
        where r.MovementKind = 0 and r.Dimensions_StoreCode = e.Dimensions_StoreCode and r.Dimensions_NumDT = e.Dimensions_NumDT
          and r.Dimensions_GoodyNum = e.Dimensions_GoodyNum and r.Dimensions_Identifier = e.Dimensions_Identifier),
       (select coalesce(sum(r.Resources_Quantity), 0) from Registries.FSParts r
        where r.MovementKind = 0 and r.Dimensions_StoreCode = e.Dimensions_StoreCode and r.Dimensions_NumDT = e.Dimensions_NumDT
          and r.Dimensions_GoodyNum = e.Dimensions_GoodyNum and r.Dimensions_Identifier = e.Dimensions_Identifier),
       (select coalesce(sum(case when r.MovementKind = 0 then r.Resources_Quantity else -r.Resources_Quantity end), 0)
        from Registries.FSParts r
        where r.Dimensions_StoreCode = e.Dimensions_StoreCode and r.Dimensions_NumDT = e.Dimensions_NumDT
          and r.Dimensions_GoodyNum = e.Dimensions_GoodyNum and r.Dimensions_Identifier = e.Dimensions_Identifier
          and r.CreateDate < @beginDate)
from Registries.FSParts e
where e.MovementKind = 1
  and e.CreateDate >= @beginDate and e.CreateDate < @endDate
  and upper(rtrim(e.Dimensions_StoreCode)) = upper(rtrim(@storeCode))
  and (case when nullif(ltrim(rtrim(e.Attributes_ExpenseVinCode)), '') is not null
             and upper(ltrim(rtrim(e.Attributes_ExpenseVinCode))) <> upper(ltrim(rtrim(e.Dimensions_Identifier)))
            then 1 else 0 end) = @assembly
group by e.Dimensions_StoreCode, e.Dimensions_NumDT, e.Dimensions_GoodyNum, e.Dimensions_Identifier
order by e.Dimensions_NumDT, e.Dimensions_GoodyNum, e.Dimensions_Identifier";

            var items = new List<Imek78ReportItem>();
            using (var connection = OpenConnection())
            using (var command = new SqlCommand(sql, connection))
            {
                AddPeriodParameters(command, beginDate, endDate, freeStore);
                // A value of 1 selects section 1 (assembly) and 0 selects section 2; the query
                // compares it with the computed case value.
                command.Parameters.AddWithValue("@assembly", assembly ? 1 : 0);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Column 4, the total received, goes to Count; column 5, the signed
                        // remainder before the period, goes to CountOnStart.
                        items.Add(new Imek78ReportItem
                        {
                            DT = reader.IsDBNull(0) ? null : reader.GetString(0),
                            GoodyNum = reader.GetInt32(1),
                            Identifier = reader.IsDBNull(2) ? null : reader.GetString(2),
                            Tnved = reader.IsDBNull(3) ? null : reader.GetString(3),
                            Count = reader.GetDecimal(4),
                            CountOnStart = reader.GetDecimal(5)
                        });
                    }
                }
            }
            return items;
        }

        #endregion

        /// <summary>
        /// Each call opens a new connection from the session's connection string; the caller owns
        /// it and disposes it in a using block.
        /// </summary>
        private static SqlConnection OpenConnection()
        {
            var connection = new SqlConnection(Context.SessionManager.Connection.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// The period covers whole days, the end date included.
        /// </summary>
        private static void AddPeriodParameters(SqlCommand command, DateTime beginDate, DateTime endDate, FreeStore freeStore)
        {
            // @endDate is the start of the day after endDate and the queries compare with '<', so
            // the whole last day is included; a null store code is sent as an empty string.
            command.Parameters.AddWithValue("@beginDate", beginDate.Date);
            command.Parameters.AddWithValue("@endDate", endDate.Date.AddDays(1));
            command.Parameters.AddWithValue("@storeCode", freeStore.Code ?? string.Empty);
        }

        private static string FormatNumDT(string regNum1, DateTime? date, string regNum3)
        {
            // Joins the registration number, the date as ddMMyy and the third number with '/',
            // trimming both numbers; a missing date leaves the middle empty, giving 'A//B' for
            // parts A and B.
            return string.Format("{0}/{1}/{2}", (regNum1 ?? "").Trim(), date.HasValue ? date.Value.ToString("ddMMyy") : "", (regNum3 ?? "").Trim());
        }
    }
}
