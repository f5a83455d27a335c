/*
 * Checks the FS goods-register expense and receipt journals against whatever data the database
 * copy holds. A probe query picks the store with the most register rows joined to DT specification
 * products, plus the date span of those rows and how many joined product rows have blank names.
 * The test loads that store from the catalog and builds both journals for that span. It asserts
 * that the expense journal is non-empty, that rows in both journals have names, and that each
 * journal is in non-decreasing date order.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using static DALRETRO.AppServices.Context;
using DALRETRO.AppServices.Reports.FS;
using DALRETRO.Domain.Models.Catalogs;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Reports.FS
{
   /// <summary>
   /// Журналы регистра товаров FS: склады без собственной строки в каталоге,
   /// пустые наименования после перехода на обмен спецификаций для ДТ.
   /// </summary>
   [TestClass]
   public class RegisterOfGoodsJournalDbTests : BaseDbTest
   {
      [TestMethod]
      [TestCategory("FSReports")]
      public void Journals_OnCopy_HaveNamesAndAreDateOrdered()
      {
         // Ищем на копии пару (склад, диапазон дат) с расходами СС, по которым
         // есть спецификации для ДТ (FormatDT). Жёсткого диапазона дат не
         // навязываем — копия может датирована не 2025 годом.
         Guid   fsId;
         DateTime beginDate, endDate;
         int withoutNameInBase;

         using (SqlConnection cnn = new SqlConnection(SessionManager.Connection.ConnectionString))
         {
            cnn.Open();
            using (SqlCommand cmd = cnn.CreateCommand())
            {
               // Register rows are filtered to MovementKind 1 and to expenses whose IsPT is null
               // or 0, and store codes match ignoring case and trailing spaces. Counting is per
               // joined row, so a register row with three products counts three times in both the
               // ordering and the blank-name sum.
               cmd.CommandText =
                  @"
select top 1 fs.ID, min(r.CreateDate), max(r.CreateDate),
       sum(case when nullif(ltrim(rtrim(p.GoodyName)), '') is null then 1 else 0 end)
from Registries.FSParts r
join Documents.FSExpense e on e.HeaderID = r.RecorderId
join Documents.FormatDT f on f.ID = e.FormatDtID
join Documents.Products p on p.DocumentID = f.HeaderID
join Catalogs.FreeStores fs on upper(rtrim(fs.Code)) = upper(rtrim(r.Dimensions_StoreCode))
where r.MovementKind = 1 and (e.IsPT is null or e.IsPT = 0)
group by fs.ID
order by count(*) desc";
               using (SqlDataReader rdr = cmd.ExecuteReader())
               {
                  // With no qualifying rows the test is inconclusive rather than failed.
                  if (!rdr.Read())
                     Assert.Inconclusive("На копии нет расходов СС со спецификацией для ДТ.");

                  fsId           = rdr.GetGuid(0);
                  // Times are dropped, so a span from 10:15 on one day to 09:00 on a later day
                  // becomes midnight of each of those days.
                  beginDate      = rdr.GetDateTime(1).Date;
                  endDate        = rdr.GetDateTime(2).Date;
                  // Used only in the failure message, to show how many source product rows were
                  // already blank.
                  withoutNameInBase = rdr.GetInt32(3);
               }
            }
         }

         // склад на копии мог не иметь собственной строки — отчёт должен его распознать
         FreeStore fs = SessionManager.Catalogs.FreeStores.GetFreeStoreByID(fsId);
         // The store is resolved by the ID from the probe, so a catalog without that entry fails
         // here before any journal is built.
         Assert.IsNotNull(fs, "склад по ID из регистра не найден в каталоге");

         DataProviderFS provider = new DataProviderFS();

         var expenses = provider.GetRegisterOfGoodsExpenseReportItems(beginDate, endDate, fs);
         Assert.IsTrue(expenses.Count > 0, "журнал расхода пуст на выбранном диапазоне");

         // Whitespace-only names count as missing, the same as null or empty ones.
         var expensesWithoutName = expenses.Where(e => string.IsNullOrWhiteSpace(e.Name)).ToList();
         Assert.AreEqual(0, expensesWithoutName.Count,
            $"строк журнала расхода без наименования: {expensesWithoutName.Count} из {expenses.Count} " +
            $"(строк ДТ с пустой характеристикой на копии: {withoutNameInBase})");

         for (int i = 1; i < expenses.Count; i++)
         {
            // A null date is compared as DateTime.MinValue, so null-dated rows pass only before
            // every dated row.
            Assert.IsTrue((expenses[i - 1].Date ?? DateTime.MinValue) <= (expenses[i].Date ?? DateTime.MinValue),
               "журнал расхода не по дате документа на строке " + i);
         }

         var receipts = provider.GetRegisterOfGoodsReceiptReportItems(beginDate, endDate, fs);
         for (int i = 1; i < receipts.Count; i++)
         {
            // Checking each adjacent pair for non-decreasing dates is enough to show the whole
            // journal is sorted.
            Assert.IsTrue(receipts[i - 1].Date <= receipts[i].Date,
               "журнал прихода не по дате документа на строке " + i);
         }
         // Unlike the expense journal, the receipt journal may be empty, since All returns true
         // for an empty list.
         Assert.IsTrue(receipts.All(r => !string.IsNullOrWhiteSpace(r.Name)),
            "в журнале прихода есть строки без наименования");
      }
   }
}
