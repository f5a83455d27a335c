/*
 * Finds product lines whose graph-31 identifier matches the given one across purchase, PT purchase
 * and expense invoices, using one UNION ALL query, and maps each row to a SearchResult. The query
 * runs on a new SqlConnection opened from the session's connection string and closed when the
 * method returns. Rows come back sorted by event date, then document ID, then product order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using DALRETRO.Domain.Enum;

namespace DALRETRO.AppServices.Registry
{
    /// <summary>
    /// The SEZ registry of purchase and expense invoices.
    /// </summary>
    public static partial class RegistryContext
    {
        /// <summary>
        /// The products of the purchase, PT and expense invoices (not deleted) whose identifier
        /// (graph 31) is the given one, case and outer spaces ignored.
        /// </summary>
        public static List<SearchResult> SearchByIdentifierFromDocs(string identifier)
        {
            // All three branches select the same eleven columns in the same order, because the
            // reader reads them by position. The document type comes in as a constant parameter so
            // each row shows which table it came from. The PT branch has no registration number
            // and yields null there. "order by 4, 1, 10" sorts by EventDate, document ID and
            // OrderView.
            const string sql = @"
select d.ID, p.ID, @purchaseInvoice, h.EventDate, h.Comment, d.IsHeld, d.RegNum1 + '/' + format(d.RegNum2, 'ddMMyy') + '/' + d.RegNum3, p.Name, p.IdentifierG31, p.OrderView, p.QtyTransp
from Documents.Products p
join Documents.DocHeaders h on h.ID = p.DocumentID
join Documents.PurchaseInvoice d on d.HeaderID = h.ID
where h.IsDeleted = 0 and upper(ltrim(rtrim(p.IdentifierG31))) = @identifier
union all
select d.ID, p.ID, @purchaseInvoicePT, h.EventDate, h.Comment, d.IsHeld, null, p.Name, p.IdentifierG31, p.OrderView, p.QtyTransp
from Documents.Products p
join Documents.DocHeaders h on h.ID = p.DocumentID
join Documents.PurchaseInvoicePT d on d.HeaderID = h.ID
where h.IsDeleted = 0 and upper(ltrim(rtrim(p.IdentifierG31))) = @identifier
union all
select d.ID, p.ID, @expenseInvoice, h.EventDate, h.Comment, d.IsHeld, d.RegNum1 + '/' + format(d.RegNum2, 'ddMMyy') + '/' + d.RegNum3, p.Name, p.IdentifierG31, p.OrderView, p.QtyTransp
from Documents.Products p
join Documents.DocHeaders h on h.ID = p.DocumentID
join Documents.ExpenseInvoice d on d.HeaderID = h.ID
where h.IsDeleted = 0 and upper(ltrim(rtrim(p.IdentifierG31))) = @identifier
order by 4, 1, 10";

            var result = new List<SearchResult>();
            using (var connection = new SqlConnection(Context.SessionManager.Connection.ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                // The input is normalized the same way as the SQL side, which does
                // upper(ltrim(rtrim(...))). For example, " ab12 " becomes "AB12". A null
                // identifier becomes an empty string.
                command.Parameters.AddWithValue("@identifier", (identifier ?? string.Empty).Trim().ToUpper());
                // Enum values go in as ints and are read back with GetInt32 and a cast.
                command.Parameters.AddWithValue("@purchaseInvoice", (int)DocType.PurchaseInvoice);
                command.Parameters.AddWithValue("@purchaseInvoicePT", (int)DocType.PurchaseInvoicePT);
                command.Parameters.AddWithValue("@expenseInvoice", (int)DocType.ExpenseInvoice);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Columns 0–3 and 9 are read without IsDBNull checks, so a NULL there
                        // would throw. A NULL IsHeld becomes false, and a NULL Qty stays null.
                        result.Add(new SearchResult
                        {
                            DocID = reader.GetGuid(0),
                            ProducID = reader.GetGuid(1),
                            DocType = (DocType)reader.GetInt32(2),
                            Date = reader.GetDateTime(3),
                            Comment = reader.IsDBNull(4) ? null : reader.GetString(4),
                            IsHeld = !reader.IsDBNull(5) && reader.GetBoolean(5),
                            RegNumber = reader.IsDBNull(6) ? null : reader.GetString(6),
                            Name = reader.IsDBNull(7) ? null : reader.GetString(7),
                            IdentifierG31 = reader.IsDBNull(8) ? null : reader.GetString(8),
                            ProductNum = reader.GetInt32(9),
                            Qty = reader.IsDBNull(10) ? (decimal?)null : reader.GetDecimal(10)
                        });
                    }
                }
            }
            // Returns an empty list when no row matches.
            return result;
        }
    }
}
