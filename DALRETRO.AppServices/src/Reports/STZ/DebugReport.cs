/*
 * Builds a store's debug report for a date range into three lists that DoReport clears and
 * refills. It first reads the store's unposted documents of the period with one SQL query. It then
 * loads the store's registry records up to the end of EndDate and groups them into parties by
 * dimension hash. Each party's records are sorted and walked once in Check, which fills one
 * DebugReportRow and adds at most one error through AddError. BeginDate, EndDate and StoreCode are
 * set by DoReport and read by the private methods, so those methods only give sense after DoReport
 * has set them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DALRETRO.Domain.Enum;
using Sector.Registry;
using Sector.Registry.Models;

namespace DALRETRO.AppServices.Reports.STZ
{
    /// <summary>
    /// A receipt or expense document of the store that is not posted to the registry.
    /// </summary>
    public class DebugReportDocument
    {
        public Guid DocID { get; set; }
        public DocType DocType { get; set; }
        public DateTime Date { get; set; }
        public string RegNumber { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// A party of the store whose records do not add up.
    /// </summary>
    public class DebugReportError
    {
        public DateTime Date { get; set; }
        public string Document { get; set; }
        public int Number { get; set; }
        public string Identifier { get; set; }
        public string Product { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The movement of one party of the store in the period.
    /// </summary>
    public class DebugReportRow
    {
        public string Document { get; set; }
        public int Number { get; set; }
        public string Identifier { get; set; }
        public string Product { get; set; }
        public string TNVED { get; set; }
        public decimal BeginQuantity { get; set; }
        public decimal ReceiptQuantity { get; set; }
        public decimal ExpenseQuantity { get; set; }
        public decimal EndQuantity { get; set; }
        public decimal EndCustomCost { get; set; }
    }

    /// <summary>
    /// The debug report of a SEZ store: the store's documents of the period that are not posted,
    /// the parties whose records do not add up (an expense with no receipt, a remain that goes
    /// below zero) and the movement of every party in the period.
    /// </summary>
    public class DebugReport
    {
        public DateTime BeginDate { get; private set; }
        public DateTime EndDate { get; private set; }
        public string StoreCode { get; private set; }

        /// <summary>
        /// Filled from GetNotHeldDocuments, sorted by event date across all three document kinds.
        /// </summary>
        public List<DebugReportDocument> NeedPoolStack { get; } = new List<DebugReportDocument>();
        /// <summary>
        /// At most one entry per party: either the missing-receipt error or the first negative
        /// remain.
        /// </summary>
        public List<DebugReportError> Errors { get; } = new List<DebugReportError>();
        /// <summary>
        /// One row per party, in the order the parties were grouped.
        /// </summary>
        public List<DebugReportRow> Rows { get; } = new List<DebugReportRow>();

        public void DoReport(DateTime beginDate, DateTime endDate, string storeCode, RegistryProgress progress)
        {
            BeginDate = beginDate.Date;
            EndDate = endDate.Date;
            // A null code becomes empty. The code is trimmed and upper-cased to match the SQL
            // side, which compares upper(ltrim(rtrim(s.Code))); the registry filter compares
            // Dimensions.StoreCode with this value as it is.
            StoreCode = (storeCode ?? "").Trim().ToUpper();
            NeedPoolStack.Clear();
            Errors.Clear();
            Rows.Clear();

            Report(progress, "Поиск непроведенных документов...", 0);
            NeedPoolStack.AddRange(GetNotHeldDocuments());

            Report(progress, "Чтение регистра...", 30);
            // Exclusive upper bound that takes in the whole last day: EndDate 31 March gives end 1
            // April, so a record at 23:59 on 31 March is kept. There is no lower bound, because
            // records before BeginDate are needed for the opening quantity and the running remain.
            DateTime end = EndDate.AddDays(1);
            string store = StoreCode;
            List<DetailPartRegistry> records = Configuration.RegistryManager().CreateDetailPartRegistry()
                .SelectRegistry(r => r.Dimensions.StoreCode == store && r.CreateDate < end);

            // A party is the set of records sharing Dimensions.Hash; GroupBy never yields an empty
            // group, which Check relies on.
            var parties = records.GroupBy(r => r.Dimensions.Hash).ToList();
            for (int i = 0; i < parties.Count; i++)
            {
                // Records are sorted by CreateDate, and only records with an identical timestamp
                // are ordered by MovementKind. The running remain in Check depends on this order,
                // so reordering can change which record, if any, is reported as negative.
                Check(parties[i].OrderBy(r => r.CreateDate).ThenBy(r => r.MovementKind).ToList());
                // Integer arithmetic spreads 30..100 over the parties. With 4 parties, the first
                // gives 30 + 70/4 = 47 and the last gives 30 + 280/4 = 100. With no parties the
                // loop does not run, so there is no division by zero.
                Report(progress, "Проверка партий...", 30 + (i + 1) * 70 / parties.Count);
            }
            Report(progress, "Готово", 100);
        }

        /// <summary>
        /// Adds the party's row and its errors. Receipts of a day come before its expenses.
        /// </summary>
        private void Check(List<DetailPartRegistry> records)
        {
            // The group is never empty, so records[0] is safe. A party with no receipt takes its
            // identity from its earliest record.
            var first = records.FirstOrDefault(r => r.MovementKind == MovementKind.Receipt) ?? records[0];
            var row = new DebugReportRow
            {
                Document = first.Dimensions.Document,
                Number = first.Dimensions.Number,
                Identifier = first.Dimensions.Identifier,
                Product = first.Attributes.Product,
                TNVED = first.Attributes.TNVED
            };

            // A party with no receipt is one error, not also a remain below zero.
            bool negative = !records.Any(r => r.MovementKind == MovementKind.Receipt);
            // Setting negative here also stops the loop below from adding a second error for the
            // same party.
            if (negative)
                AddError(records[0], row, "Расход без прихода");

            // Running remain over every record, including those before BeginDate.
            decimal left = 0;
            foreach (var record in records)
            {
                decimal qty = record.Resources.Quantity;
                if (record.MovementKind == MovementKind.Receipt)
                {
                    left += qty;
                    // Movements before BeginDate only shift the opening quantity. Example: receipt
                    // 10 and expense 4 before the period, then receipt 5 and expense 3 in it. This
                    // gives Begin 6, Receipt 5, Expense 3, and left = 8.
                    if (record.CreateDate < BeginDate) row.BeginQuantity += qty; else row.ReceiptQuantity += qty;
                }
                else
                {
                    left -= qty;
                    if (record.CreateDate < BeginDate) row.BeginQuantity -= qty; else row.ExpenseQuantity += qty;
                }
                // Signed custom cost over all loaded records, including those before the period.
                row.EndCustomCost += record.MovementKind == MovementKind.Receipt ? record.Resources.CustomCost : -record.Resources.CustomCost;
                // Only the first time the remain drops below zero is reported, with that remain.
                // Example: receipt 5 then expense 7 reports -2, even if a later receipt brings the
                // remain back up.
                if (left < 0 && !negative)
                {
                    negative = true;
                    AddError(record, row, $"Отрицательный остаток {left}");
                }
            }
            // Each record feeds exactly one of the three buckets, so EndQuantity equals
            // BeginQuantity + ReceiptQuantity − ExpenseQuantity.
            row.EndQuantity = left;
            Rows.Add(row);
        }

        /// <summary>
        /// The date comes from the record that caused the error; the party identity comes from the
        /// row.
        /// </summary>
        private void AddError(DetailPartRegistry record, DebugReportRow row, string message)
        {
            Errors.Add(new DebugReportError
            {
                Date = record.CreateDate,
                Document = row.Document,
                Number = row.Number,
                Identifier = row.Identifier,
                Product = row.Product,
                Message = message
            });
        }

        /// <summary>
        /// The purchase, PT and expense invoices of the store (not deleted) dated in the period
        /// that are not posted.
        /// </summary>
        private List<DebugReportDocument> GetNotHeldDocuments()
        {
            // The three selects have the same column shape: ID, type, date, reg number, comment.
            // The type is a parameter, so each row carries its DocType as an int. PT invoices have
            // no reg number and return null. The period is half-open, [@begin, @end). order by 3
            // sorts the whole union by EventDate.
            const string sql = @"
select d.ID, @purchaseInvoice, h.EventDate, d.RegNum1 + '/' + format(d.RegNum2, 'ddMMyy') + '/' + d.RegNum3, h.Comment
from Documents.PurchaseInvoice d
join Documents.DocHeaders h on h.ID = d.HeaderID
join Catalogs.FreeStores s on s.ID = d.FreeStoreID
where h.IsDeleted = 0 and isnull(d.IsHeld, 0) = 0 and upper(ltrim(rtrim(s.Code))) = @store and h.EventDate >= @begin and h.EventDate < @end
union all
select d.ID, @purchaseInvoicePT, h.EventDate, null, h.Comment
from Documents.PurchaseInvoicePT d
join Documents.DocHeaders h on h.ID = d.HeaderID
join Catalogs.FreeStores s on s.ID = d.FreeStoreID
where h.IsDeleted = 0 and isnull(d.IsHeld, 0) = 0 and upper(ltrim(rtrim(s.Code))) = @store and h.EventDate >= @begin and h.EventDate < @end
union all
select d.ID, @expenseInvoice, h.EventDate, d.RegNum1 + '/' + format(d.RegNum2, 'ddMMyy') + '/' + d.RegNum3, h.Comment
from Documents.ExpenseInvoice d
join Documents.DocHeaders h on h.ID = d.HeaderID
join Catalogs.FreeStores s on s.ID = d.FreeStoreID
where h.IsDeleted = 0 and isnull(d.IsHeld, 0) = 0 and upper(ltrim(rtrim(s.Code))) = @store and h.EventDate >= @begin and h.EventDate < @end
order by 3";

            var result = new List<DebugReportDocument>();
            // Opens its own connection from the session's connection string; the using blocks
            // dispose the connection, command and reader.
            using (var connection = new SqlConnection(Context.SessionManager.Connection.ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@store", StoreCode);
                command.Parameters.AddWithValue("@begin", BeginDate);
                // Same exclusive bound as the registry read, so documents of the whole last day
                // are included.
                command.Parameters.AddWithValue("@end", EndDate.AddDays(1));
                // Enum values are sent as ints and read back with GetInt32(1), so the cast on the
                // way in and the cast on the way out must match.
                command.Parameters.AddWithValue("@purchaseInvoice", (int)DocType.PurchaseInvoice);
                command.Parameters.AddWithValue("@purchaseInvoicePT", (int)DocType.PurchaseInvoicePT);
                command.Parameters.AddWithValue("@expenseInvoice", (int)DocType.ExpenseInvoice);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(new DebugReportDocument
                        {
                            DocID = reader.GetGuid(0),
                            DocType = (DocType)reader.GetInt32(1),
                            Date = reader.GetDateTime(2),
                            RegNumber = reader.IsDBNull(3) ? null : reader.GetString(3),
                            Comment = reader.IsDBNull(4) ? null : reader.GetString(4)
                        });
                    }
                }
            }
            return result;
        }

        private static void Report(RegistryProgress progress, string state, int percent)
        {
            // Progress is optional; a null sink makes every report a no-op.
            if (progress == null) return;
            progress.State = state;
            progress.Percent = percent;
        }
    }
}
