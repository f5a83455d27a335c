/*
 * Builds the selected free-store reports into one ClosedXML workbook and saves it to a file.
 * Display names come from each enum value's Description attribute. The BuiltReports list drives
 * both the selection offered to the user and the check at the start of Build. Build rejects any
 * unsupported report before any query runs. For each requested report, in the order given, it
 * reads rows from one DataProviderFS and writes them through ReportBuilder.AddSheet, one or two
 * sheets per report. It saves the workbook only after every sheet has been added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ClosedXML.Excel;
using DALRETRO.Domain;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.AppServices.Reports.FS
{
    /// <summary>
    /// The reports of a free store.
    /// </summary>
    public enum FSReportEnum
    {
        [Description("Отчет по приходам")]
        ReceiptReport = 1,

        [Description("Отчет о приходе и расходе товаров")]
        ReceiptExpenseReport = 2,

        [Description("Отчет ИМ/ЭК-78")]
        Imek78Report = 3,

        [Description("Журнал регистрации операций с товарами")]
        RegisterOfGoodsJournal = 4,

        /// <summary>
        /// The sales values 10–15 are not in BuiltReports, so GetAvailableReports never offers them
        /// and Build rejects them.
        /// </summary>
        [Description("Продажи")]
        Sales = 10,

        [Description("Продажи покупателям за период по складу")]
        SalesBuyersPerPeriodByStore = 11,

        [Description("Продажи покупателям за период по покупателю")]
        SalesBuyersPerPeriodByBuyer = 12,

        [Description("Продажи покупателям за период по товарам")]
        SalesBuyersPerPeriodByProducts = 13,

        [Description("Продажи покупателям за период по складу с детализацией")]
        SalesBuyersPerPeriodByStoreWithDetail = 14,

        [Description("Продажи покупателям за период по покупателю с детализацией")]
        SalesBuyersPerPeriodByBuyerWithDetail = 15
    }

    /// <summary>
    /// GetAvailableReports sets only ReportType and Name, so IsCheckedByDefault stays false and
    /// FreeStoreType stays null on every item it returns.
    /// </summary>
    public class FSReportSelectItem
    {
        public FSReportEnum ReportType { get; set; }

        public string Name { get; set; }

        public bool IsCheckedByDefault { get; set; }

        /// <summary>
        /// The kind of store the report is for; null for any store.
        /// </summary>
        public FreeStoreType? FreeStoreType { get; set; }
    }

    /// <summary>
    /// Builds the chosen free-store reports from the FS registry and the documents into one Excel
    /// file, a sheet per report.
    /// </summary>
    public static class FSReportBuilder
    {
        /// <summary>
        /// The single list of supported reports. A new case in Build's switch must also be added
        /// here, or Build rejects that report before reaching the switch.
        /// </summary>
        private static readonly FSReportEnum[] BuiltReports =
        {
            FSReportEnum.ReceiptReport, FSReportEnum.ReceiptExpenseReport, FSReportEnum.Imek78Report, FSReportEnum.RegisterOfGoodsJournal
        };

        /// <summary>
        /// The reports this builder makes. The sales reports are not among them: their data is
        /// not part of this code base.
        /// </summary>
        public static List<FSReportSelectItem> GetAvailableReports()
        {
            // Name is the Description text of the value, so the list shows the same captions as
            // the enum and keeps BuiltReports order.
            return BuiltReports.Select(r => new FSReportSelectItem { ReportType = r, Name = Enumerations.GetEnumDescription(r) }).ToList();
        }

        public static void Build(string fileName, DateTime beginDate, DateTime endDate, List<FSReportEnum> reports, FreeStore freeStore)
        {
            // Except compares distinct values, so a report requested twice appears once in the
            // error text. Failing here happens before any data query, so no partial file is
            // written.
            var unsupported = reports.Except(BuiltReports).ToList();
            if (unsupported.Count > 0)
                throw new NotSupportedException("Отчет не поддерживается: " + string.Join(", ", unsupported.Select(r => Enumerations.GetEnumDescription(r))));

            // One provider serves every report in this call.
            var provider = new DataProviderFS();
            using (var workbook = new XLWorkbook())
            {
                // Sheets follow the order of the reports list. A report listed twice would add
                // sheets with the same names a second time.
                foreach (var report in reports)
                {
                    switch (report)
                    {
                        case FSReportEnum.ReceiptReport:
                            // Only endDate is passed, so this sheet shows the parties as of the
                            // end date and ignores beginDate. For a non-PT party the last value is
                            // null, and AddSheet leaves a null cell empty.
                            ReportBuilder.AddSheet(workbook, "Приходы",
                                new[] { "№ ДТ", "№ товара", "Идентификатор", "Код ТН ВЭД", "Ед. изм.", "Количество", "Остаток количества", "Вес нетто", "Остаток веса нетто", "Таможенная стоимость", "Остаток таможенной стоимости", "ПТ" },
                                provider.GetReceiptReportItems(endDate, freeStore).Select(i => new object[]
                                {
                                    i.NumDT, i.GoodyNum, i.FSIdentifier, i.TnvedCode, i.Unit, i.QtyOnStart, i.QtyRemainder,
                                    i.WeightOnStart, i.WeightRemainder, i.CostOnStart, i.CostRemainder, i.IsPT ? "Да" : null
                                }));
                            break;
                        case FSReportEnum.ReceiptExpenseReport:
                            // For a party with no expense in the period, the nullable expense
                            // fields are null, so columns 14–18 of its row stay empty.
                            ReportBuilder.AddSheet(workbook, "Приход и расход",
                                new[] { "№ ДТ прихода", "№ товара", "Процедура прихода", "Идентификатор", "Наименование", "Код ТН ВЭД", "Ед. изм.", "Количество", "Вес нетто", "Таможенная стоимость", "Остаток на начало периода", "Вес нетто на начало периода", "Стоимость на начало периода", "№ ДТ расхода", "Дата расхода", "Процедура расхода", "Количество расхода", "Остаток после расхода" },
                                provider.GetElectrovozReportItems(beginDate, endDate, freeStore).Select(i => new object[]
                                {
                                    i.ReceiptNumDT, i.ReceiptGoodyNum, i.ReceiptProcedure, i.Identifier, i.Name, i.TnvedCode, i.UnitCode,
                                    i.ReceiptQty, i.ReceiptNetto, i.ReceiptCustomsCost, i.QtyOstatokOnDate, i.NettoOstatokOnDate, i.CostOstatokOnDate,
                                    i.ExpenseNumDT, i.ExpenseDate, i.ExpenseProcedure, i.ExpenseQty, i.QtyOstatokAfterExpense
                                }));
                            break;
                        case FSReportEnum.Imek78Report:
                            // Both sections share the same six columns, and ImekRow fills them in
                            // this order.
                            var imekHeaders = new[] { "№ ДТ", "№ товара", "Идентификатор", "Код ТН ВЭД", "Количество", "Остаток на начало периода" };
                            ReportBuilder.AddSheet(workbook, "ИМ-ЭК-78 раздел 1", imekHeaders,
                                provider.GetImek78ReportPage1Items(beginDate, endDate, freeStore).Select(ImekRow));
                            ReportBuilder.AddSheet(workbook, "ИМ-ЭК-78 раздел 2", imekHeaders,
                                provider.GetImek78ReportPage2Items(beginDate, endDate, freeStore).Select(ImekRow));
                            break;
                        case FSReportEnum.RegisterOfGoodsJournal:
                            // The expense journal sheet is added before the receipt journal sheet,
                            // so it comes first in the workbook.
                            ReportBuilder.AddSheet(workbook, "Журнал расхода", new[] { "Дата", "№ ДТ", "Наименование" },
                                provider.GetRegisterOfGoodsExpenseReportItems(beginDate, endDate, freeStore).Select(i => new object[] { i.Date, i.DT, i.Name }));
                            ReportBuilder.AddSheet(workbook, "Журнал прихода", new[] { "Дата", "№ ДТ", "Процедура", "№ товара", "Идентификатор", "Наименование", "Количество" },
                                provider.GetRegisterOfGoodsReceiptReportItems(beginDate, endDate, freeStore).Select(i => new object[] { i.Date, i.DT, i.Procedure, i.GoodyNum, i.Identifier, i.Name, i.Quantity }));
                            break;
                    }
                }
                // A failing query or sheet throws before this point, so the file is only written
                // when every report has been built.
                workbook.SaveAs(fileName);
            }
        }

        /// <summary>
        /// The value order must match imekHeaders: Count goes under the quantity column,
        /// CountOnStart under the start-of-period remainder column.
        /// </summary>
        private static object[] ImekRow(Imek78ReportItem item)
        {
            return new object[] { item.DT, item.GoodyNum, item.Identifier, item.Tnved, item.Count, item.CountOnStart };
        }
    }
}
