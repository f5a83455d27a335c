/*
 * Produces the customs-warehouse reports as single-sheet Excel workbooks. GetAvailableReports
 * lists the report kinds with their description texts. Each Build method turns its inputs into a
 * title, a header array and row arrays, then hands them to Save, which lays out the sheet and
 * writes the file. The order report reads CS registry records of one store directly. Both remains
 * reports take their parties from DataProviderCS and share the columns of SaveRemains; the
 * expiring report only narrows and reorders that list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ClosedXML.Excel;
using DALRETRO.Domain;
using DALRETRO.Domain.Models.Catalogs;
using Sector.Registry;
using Sector.Registry.Models;

namespace DALRETRO.AppServices.Reports.CS
{
    /// <summary>
    /// The reports of the customs warehouse.
    /// </summary>
    public enum CSReportEnum
    {
        /// <summary>
        /// The Description texts serve twice: GetAvailableReports shows them as names, and each
        /// builder writes its own one as the sheet title.
        /// </summary>
        [Description("Отчет по приказу")]
        CSOrderReport,

        [Description("Отчет по остаткам")]
        CSRemainsReport,

        [Description("Отчет по товарам с истекающими сроками хранения")]
        CSExpiringWithinMonthProductReport
    }

    /// <summary>
    /// Pairs a report kind with the text shown for it; GetAvailableReports fills one per enum
    /// member.
    /// </summary>
    public class CSReportSelectItem
    {
        public CSReportEnum ReportType { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Builds the customs-warehouse reports from the CS registry into Excel files.
    /// </summary>
    public static class CSReportBuilder
    {
        public static List<CSReportSelectItem> GetAvailableReports()
        {
            // Follows the declaration order of the enum, so adding a member with a Description
            // adds a list entry with no other change.
            return System.Enum.GetValues(typeof(CSReportEnum)).Cast<CSReportEnum>()
                .Select(r => new CSReportSelectItem { ReportType = r, Name = Enumerations.GetEnumDescription(r) })
                .ToList();
        }

        /// <summary>
        /// Every receipt and expense of the store within the period, in date order.
        /// </summary>
        public static void BuildOrderReport(string fileName, DateTime beginDate, DateTime endDate, FreeStore freeStore)
        {
            DateTime begin = beginDate.Date;
            // The end is the start of the day after endDate and the filter uses '<', so every
            // record of the last day counts whatever its time of day.
            DateTime end = endDate.Date.AddDays(1);
            string storeCode = freeStore.Code;
            var records = Configuration.RegistryManager().CreateCSPartRegistry()
                .SelectRegistry(r => r.Dimensions.StoreCode == storeCode && r.CreateDate >= begin && r.CreateDate < end);

            // Each row array must keep the order of the header array, since Save writes value c
            // under header c. A receipt row gets a null expense DT, which leaves its cell empty,
            // and shows the receipt procedure in place of the expense one.
            Save(fileName, Enumerations.GetEnumDescription(CSReportEnum.CSOrderReport),
                new[] { "Дата", "Движение", "№ ДТ прихода", "№ товара", "Артикул", "Наименование", "Код ТН ВЭД", "Количество", "Вес брутто", "Вес нетто", "Фактурная стоимость", "№ ДТ расхода", "Процедура" },
                records.Select(r => new object[]
                {
                    r.CreateDate,
                    r.MovementKind == MovementKind.Receipt ? "Приход" : "Расход",
                    r.Dimensions.NumDT,
                    r.Dimensions.GoodyNum,
                    r.Dimensions.Identifier,
                    r.Attributes.Name,
                    r.Attributes.TnvedCode,
                    r.Resources.Quantity,
                    r.Resources.Brutto,
                    r.Resources.Netto,
                    r.Resources.InvoiceCost,
                    r.MovementKind == MovementKind.Receipt ? null : r.Attributes.ExpenseNumDT,
                    r.MovementKind == MovementKind.Receipt ? r.Attributes.ReceiptProcedure : r.Attributes.ExpenseProcedure
                }));
        }

        /// <summary>
        /// What is left in the store at the end of the date.
        /// </summary>
        public static void BuilRemainsReport(string fileName, DateTime date, string article, FreeStore freeStore)
        {
            // Remains are taken at the end of the given day; a null, empty or whitespace article
            // means every article.
            SaveRemains(fileName, Enumerations.GetEnumDescription(CSReportEnum.CSRemainsReport),
                new DataProviderCS().GetRemainReportItems(date, article, freeStore));
        }

        /// <summary>
        /// What is left in the store at the end of the month of the date and must leave it within
        /// that month.
        /// </summary>
        public static void BuilExpiringWithinMonthReport(string fileName, DateTime date, string article, FreeStore freeStore)
        {
            // monthBegin and monthEnd bound the month half-open. In a 30-day month, remains are
            // read at the end of day 30 (monthEnd minus one day). Only parties whose LimitDate
            // falls inside the month are kept, earliest limit first, and parties without a
            // LimitDate drop out.
            DateTime monthBegin = new DateTime(date.Year, date.Month, 1);
            DateTime monthEnd = monthBegin.AddMonths(1);
            SaveRemains(fileName, Enumerations.GetEnumDescription(CSReportEnum.CSExpiringWithinMonthProductReport),
                new DataProviderCS().GetRemainReportItems(monthEnd.AddDays(-1), article, freeStore)
                    .Where(i => i.LimitDate.HasValue && i.LimitDate.Value >= monthBegin && i.LimitDate.Value < monthEnd)
                    .OrderBy(i => i.LimitDate)
                    .ToList());
        }

        /// <summary>
        /// Shared by both remains reports so they write identical columns; the value order of each
        /// row must match the header order.
        /// </summary>
        private static void SaveRemains(string fileName, string title, List<RemainReportItem> items)
        {
            Save(fileName, title,
                new[] { "№ ДТ прихода", "№ товара", "Артикул", "Наименование", "Код ТН ВЭД", "Дата прихода", "Срок хранения", "Количество", "Вес брутто", "Вес нетто", "Фактурная стоимость" },
                items.Select(i => new object[]
                {
                    i.ReceiptNumDT, i.GoodyNum, i.Identifier, i.Name, i.TnvedCode, i.ReceiptDate, i.LimitDate,
                    i.RemainQty, i.RemainBrutto, i.RemainNetto, i.RemainInvoiceCost
                }));
        }

        private static void Save(string fileName, string title, string[] headers, IEnumerable<object[]> rows)
        {
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("Отчет");
                // Layout: the title goes in row 1, row 2 stays blank, headers go in row 3 and data
                // starts at row 4.
                sheet.Cell(1, 1).Value = title;
                sheet.Cell(1, 1).Style.Font.Bold = true;
                for (int c = 0; c < headers.Length; c++)
                {
                    sheet.Cell(3, c + 1).Value = headers[c];
                    sheet.Cell(3, c + 1).Style.Font.Bold = true;
                }

                int row = 4;
                foreach (var values in rows)
                {
                    for (int c = 0; c < values.Length; c++)
                    {
                        // Null values are skipped, so their cells stay empty rather than receiving
                        // a value.
                        if (values[c] != null) sheet.Cell(row, c + 1).Value = values[c];
                    }
                    row++;
                }

                // Widths are fitted after all rows are written, so they cover the data as well as
                // the headers.
                sheet.Columns().AdjustToContents();
                workbook.SaveAs(fileName);
            }
        }
    }
}
