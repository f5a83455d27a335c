/*
 * Builds the requested summary reports for one store into a single Excel workbook saved at
 * fileName. The store's detail part registry records up to the end of EndDate are loaded once and
 * shared by every report. For each requested report, ReportBuilder.AddSheet adds one sheet.
 * Remains sum all loaded records, while movement lists only records from BeginDate on.
 * GetAvailable turns the enum into named choices through each value's Description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ClosedXML.Excel;
using DALRETRO.Domain;
using Sector.Registry;
using Sector.Registry.Models;

namespace DALRETRO.AppServices.Reports.STZ
{
    /// <summary>
    /// The summary reports of a special economic zone store.
    /// </summary>
    public enum STZReportEnum
    {
        /// <summary>
        /// This description is the name GetAvailable shows for the report.
        /// </summary>
        [Description("Остатки товаров на конец периода")]
        RemainsReport = 1,

        [Description("Движение товаров за период")]
        MovementReport = 2
    }

    public class STZReportSelectItem
    {
        public STZReportEnum ReportType { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Builds the chosen reports from the store's records of the detail part registry into one
    /// Excel file, a sheet per report.
    /// </summary>
    public static class STZReportBuilder
    {
        /// <summary>
        /// One item per enum value, in the order Enum.GetValues returns them.
        /// </summary>
        public static List<STZReportSelectItem> GetAvailable()
        {
            return Enum.GetValues(typeof(STZReportEnum)).Cast<STZReportEnum>()
                .Select(r => new STZReportSelectItem { ReportType = r, Name = Enumerations.GetEnumDescription(r) })
                .ToList();
        }

        public static void Build(string fileName, DateTime beginDate, DateTime endDate, List<STZReportEnum> reports, string storeCode)
        {
            DateTime begin = beginDate.Date;
            // Exclusive bound that takes in the whole last day, the same as in DebugReport.
            DateTime end = endDate.Date.AddDays(1);
            // A null code becomes empty, and the code is trimmed and upper-cased before it is
            // compared with Dimensions.StoreCode.
            string store = (storeCode ?? "").Trim().ToUpper();

            // There is no lower bound, because remains need every movement before the period as
            // well.
            List<DetailPartRegistry> records = Configuration.RegistryManager().CreateDetailPartRegistry()
                .SelectRegistry(r => r.Dimensions.StoreCode == store && r.CreateDate < end);

            using (var workbook = new XLWorkbook())
            {
                foreach (var report in reports)
                {
                    switch (report)
                    {
                        // Remains are as of the end of EndDate; BeginDate has no effect on this
                        // sheet.
                        case STZReportEnum.RemainsReport:
                            ReportBuilder.AddSheet(workbook, "Остатки",
                                new[] { "ДТ прихода", "№ товара", "Позиция", "Идентификатор", "Наименование", "Код ТН ВЭД", "Ед. изм.", "Количество", "Вес брутто", "Вес нетто", "Таможенная стоимость", "Фактурная стоимость" },
                                GetRemains(records).Select(p => new object[]
                                {
                                    p.Key.Document, p.Key.Number, p.Key.Position, p.Key.Identifier, p.Attributes.Product, p.Attributes.TNVED, p.Attributes.UnitCode,
                                    p.Quantity, p.Brutto, p.Netto, p.CustomCost, p.InvoiceCost
                                }));
                            break;
                        case STZReportEnum.MovementReport:
                            ReportBuilder.AddSheet(workbook, "Движение",
                                new[] { "Дата", "Движение", "ДТ прихода", "№ товара", "Позиция", "Идентификатор", "Наименование", "Код ТН ВЭД", "Количество", "Вес брутто", "Вес нетто", "Таможенная стоимость", "Фактурная стоимость" },
                                records.Where(r => r.CreateDate >= begin).Select(r => new object[]
                                {
                                    r.CreateDate, r.MovementKind == MovementKind.Receipt ? "Приход" : "Расход",
                                    r.Dimensions.Document, r.Dimensions.Number, r.Dimensions.Position, r.Dimensions.Identifier, r.Attributes.Product, r.Attributes.TNVED,
                                    r.Resources.Quantity, r.Resources.Brutto, r.Resources.Netto, r.Resources.CustomCost, r.Resources.InvoiceCost
                                }));
                            break;
                    }
                }
                workbook.SaveAs(fileName);
            }
        }

        /// <summary>
        /// Signed totals of one party together with the dimensions and attributes it is shown
        /// under.
        /// </summary>
        private class PartRemain
        {
            public DetailPartDimension Key;
            public DetailPartAttribute Attributes;
            public decimal Quantity, Brutto, Netto, CustomCost, InvoiceCost;
        }

        /// <summary>
        /// What is left of each party: its receipts less its expenses; parties with nothing left
        /// are not listed. The attributes are those of the party's first receipt.
        /// </summary>
        private static IEnumerable<PartRemain> GetRemains(List<DetailPartRegistry> records)
        {
            // Groups are parties by Dimensions.Hash. Only a zero quantity drops a party, so a
            // negative remain is listed. Example: receipt 10 and expense 10 is dropped, while
            // receipt 5 and expense 7 is listed with -2.
            return records
                .GroupBy(r => r.Dimensions.Hash)
                .Select(g =>
                {
                    // Groups are never empty, so First is safe. A party with no receipt is shown
                    // under its first record.
                    var first = g.FirstOrDefault(r => r.MovementKind == MovementKind.Receipt) ?? g.First();
                    return new PartRemain
                    {
                        Key = first.Dimensions,
                        Attributes = first.Attributes,
                        Quantity = g.Sum(r => Signed(r, r.Resources.Quantity)),
                        Brutto = g.Sum(r => Signed(r, r.Resources.Brutto)),
                        Netto = g.Sum(r => Signed(r, r.Resources.Netto)),
                        CustomCost = g.Sum(r => Signed(r, r.Resources.CustomCost)),
                        InvoiceCost = g.Sum(r => Signed(r, r.Resources.InvoiceCost))
                    };
                })
                .Where(p => p.Quantity != 0)
                .OrderBy(p => p.Key.Document).ThenBy(p => p.Key.Number).ThenBy(p => p.Key.Position);
        }

        private static decimal Signed(DetailPartRegistry record, decimal value)
        {
            // Receipts add and every other movement kind subtracts.
            return record.MovementKind == MovementKind.Receipt ? value : -value;
        }
    }
}
