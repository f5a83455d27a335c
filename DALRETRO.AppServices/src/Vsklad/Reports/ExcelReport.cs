/*
 * Writes a one-sheet Excel workbook: header text in rows 1 to 6, column titles in HeaderRow, then
 * one row per lowest product of the document. Rows come from ReportRows.GetRows in key order.
 * Marking codes are dealt over them once, then the rows are sorted by the template. Each cell
 * value goes through ReportRows.Format, and the workbook is saved to fileName and disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad.Reports
{
    /// <summary>
    /// Excel report of a warehouse document: the declaration's header, then a table with the
    /// columns of the template and, after them, the invoices of graph 44 of each row.
    /// </summary>
    public static class ExcelReport
    {
        /// <summary>
        /// Row 7 stays blank between the header text and the table, and data starts at row 9.
        /// </summary>
        private const int HeaderRow = 8;
        private const string InvoiceDocumentsTitle = "Инвойсы товара ДТ (гр. 44)";

        public static void SaveReport(Document document, ReportTemplate template, string fileName)
        {
            SaveReport(document, template, fileName, false);
        }

        /// <summary>
        /// With errorsExists the report carries a warning that the goods table has errors.
        /// </summary>
        public static void SaveReport(Document document, ReportTemplate template, string fileName, bool errorsExists)
        {
            using (var workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add("Отчет");
                sheet.Cell(1, 1).SetValue(template.Name ?? string.Empty);
                sheet.Cell(2, 1).SetValue("ДТ: " + ReportRows.GetRegistryNumber(document));
                sheet.Cell(3, 1).SetValue("Отправитель: " + document.Consignor);
                sheet.Cell(4, 1).SetValue("Получатель: " + document.Consignee);
                // The report date comes from the local clock at the time of saving.
                sheet.Cell(5, 1).SetValue("Дата отчета: " + DateTime.Now.ToString("dd.MM.yyyy"));
                if (errorsExists)
                {
                    sheet.Cell(6, 1).SetValue("Внимание! Табличная часть документа содержит ошибки.");
                }

                int column = 1;
                foreach (ParameterInfo parameter in template.Parameters)
                {
                    sheet.Cell(HeaderRow, column++).SetValue(parameter.Name ?? string.Empty);
                }
                // The invoices column follows the template's columns: with three parameters it is
                // column 4.
                sheet.Cell(HeaderRow, column).SetValue(InvoiceDocumentsTitle);
                sheet.Row(HeaderRow).Style.Font.Bold = true;

                List<Product> rows = ReportRows.GetRows(document);
                // Codes are dealt before sorting because the dealing goes by each row's place
                // among its siblings in key order. The same dictionary then feeds both the sort
                // keys and the cells.
                Dictionary<Product, string> markingCodes = ReportRows.DealMarkingCodes(document, rows);

                // The rows follow the template's sort parameters in their sort order.
                rows = AppServices.Reports.ReportBuilder.Sort(rows, template.Parameters.Where(p => p.SortIndex.HasValue).OrderBy(p => p.SortIndex)
                        .Select(sort => ((Func<Product, object>)(p => sort.Parameter == Domain.Enum.VskladParameterType.MarkingCode
                            ? markingCodes[p]
                            : ReportRows.GetValue(document, p, sort.Parameter)), sort.SortOrder == Domain.Enum.SortOrder.Descending)))
                    ?? rows;

                // If Sort yields null, the rows stay in the key order from GetRows.
                int row = HeaderRow + 1;
                foreach (Product product in rows)
                {
                    column = 1;
                    foreach (ParameterInfo parameter in template.Parameters)
                    {
                        // A marking-code column takes the dealt code; any other parameter is read
                        // by name through ReportRows.GetValue.
                        object value = parameter.Parameter == Domain.Enum.VskladParameterType.MarkingCode
                            ? markingCodes[product]
                            : ReportRows.GetValue(document, product, parameter.Parameter);
                        sheet.Cell(row, column++).SetValue(ReportRows.Format(value));
                    }
                    sheet.Cell(row, column).SetValue(G44InvoiceDocuments.GetReportText(product));
                    row++;
                }

                workbook.SaveAs(fileName);
            }
        }
    }
}
