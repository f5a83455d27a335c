using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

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
                        DateTime? date = reader.IsDBNull(3) ? (DateTime?)null : reader.GetDateTime(3);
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
            return items
                .OrderBy(i => i.Date)
                .ThenBy(i => i.DT, StringComparer.Ordinal)
                .ThenBy(i => i.Procedure)
                .ToList();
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
            const string sql = @"
select e.Dimensions_NumDT, e.Dimensions_GoodyNum, e.Dimensions_Identifier, max(e.Attributes_TnvedCode),
       sum(e.Resources_Quantity),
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
                command.Parameters.AddWithValue("@assembly", assembly ? 1 : 0);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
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
            command.Parameters.AddWithValue("@beginDate", beginDate.Date);
            command.Parameters.AddWithValue("@endDate", endDate.Date.AddDays(1));
            command.Parameters.AddWithValue("@storeCode", freeStore.Code ?? string.Empty);
        }

        private static string FormatNumDT(string regNum1, DateTime? date, string regNum3)
        {
            return string.Format("{0}/{1}/{2}", (regNum1 ?? "").Trim(), date.HasValue ? date.Value.ToString("ddMMyy") : "", (regNum3 ?? "").Trim());
        }
    }
}
