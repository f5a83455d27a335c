/*
 * Checks that ReportsContext.CreateReport writes rows in the order set by the template parameters'
 * SortIndex and SortOrder. Here that is invoice number ascending first, then name descending. The
 * report is written to a uniquely named temp file, read back with ClosedXML from sheet "Отчет",
 * and deleted in finally even if an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using DALRETRO.AppServices.Vsklad.Reports;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Vsklad
{
    [TestClass]
    public class VskladExcelReportTests
    {
        /// Отчет Excel по шаблону: строки идут в порядке сортировки, заданной на странице сортировки мастера.
        [TestMethod]
        public void CreateReport_RowsFollowTemplateSortIndexAndOrder()
        {
            var document = new Document();
            int key = 1;
            // Four lines over two invoices, deliberately unsorted, so that both sort keys decide
            // the result.
            foreach (var pair in new[] { new[] { "INV-2", "БОЛТ" }, new[] { "INV-1", "ГАЙКА" }, new[] { "INV-2", "ШАЙБА" }, new[] { "INV-1", "БОЛТ" } })
            {
                document.Products.Add(new Product
                {
                    Key = key++,
                    ProductType = VskladProductType.SpecificationProduct,
                    Document = document,
                    InvoiceNumber = pair[0],
                    Name = pair[1],
                });
            }
            var template = new ReportTemplate { Name = "Сортировка" };
            // The parameters are added opposite to their SortIndex order, so the expected rows
            // show that SortIndex, not insertion order, decides which key sorts first.
            template.Parameters.Add(new ParameterInfo { Parameter = VskladParameterType.Name, Name = "Наименование", SortIndex = 1, SortOrder = SortOrder.Descending });
            template.Parameters.Add(new ParameterInfo { Parameter = VskladParameterType.InvoiceNumber, Name = "Номер инвойса", SortIndex = 0, SortOrder = SortOrder.Ascending });
            string path = Path.Combine(Path.GetTempPath(), "dalretro_sorted_report_" + Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                ReportsContext.CreateReport(document, template, path, false);

                using (var workbook = new XLWorkbook(path))
                {
                    var sheet = workbook.Worksheet("Отчет");
                    // Rows 9 to 12 are read, and column 2 is joined before column 1 so each entry
                    // reads invoice then name. Within INV-1, ГАЙКА precedes БОЛТ because names
                    // sort descending.
                    var rows = Enumerable.Range(9, 4).Select(r => sheet.Cell(r, 2).GetString() + " " + sheet.Cell(r, 1).GetString()).ToArray();
                    CollectionAssert.AreEqual(new[] { "INV-1 ГАЙКА", "INV-1 БОЛТ", "INV-2 ШАЙБА", "INV-2 БОЛТ" }, rows);
                }
            }
            finally
            {
                // The guid in the file name keeps parallel runs apart; the delete only runs if the
                // report was written.
                if (File.Exists(path)) File.Delete(path);
            }
        }
    }
}
