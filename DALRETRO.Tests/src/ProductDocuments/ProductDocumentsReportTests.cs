/*
 * Writes a product-documents report to a temporary Excel file through PDContext.SaveReport, then
 * reads it back with ClosedXML to check the title, the row order and the document cells. The file
 * name carries a fresh GUID so runs do not collide. The file is deleted in finally even when an
 * assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AwesomeAssertions;
using ClosedXML.Excel;
using DALRETRO.AppServices.PDServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Document;
using DALRETRO.Domain.Models.Documents;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.ProductDocuments
{
    /// <summary>
    /// Отчет о документах по товарам (PDR): строки "товар — документ" выгружаются в Excel в
    /// порядке выбранной группировки.
    /// </summary>
    [TestClass]
    public class ProductDocumentsReportTests
    {
        [TestMethod]
        public void SaveReport_GroupedByProduct_WritesProductsInPositionOrderWithTheirDocuments()
        {
            Grouping.EmptyUserFields.Initialize();
            var certificate = new Document
            {
                Number = "KZ-123",
                Name = "Сертификат",
                Date = new DateTime(2026, 1, 15),
                DocumentCode = new DocumentCode { Code = "01191" },
            };
            var second = new Product { Position = 2, TnvedCode = "8516500000", Name = "ПЕЧЬ" };
            var first = new Product { Position = 1, TnvedCode = "8516108000", Name = "ЧАЙНИК" };
            // The items are listed with position 2 first, so the expected rows below show that
            // grouping by product sorts by Position instead of keeping input order.
            var items = new List<ProductDocumentItem>
            {
                new ProductDocumentItem(second, certificate),
                new ProductDocumentItem(first, certificate),
            };
            string path = Path.Combine(Path.GetTempPath(), "dalretro_pdr_" + Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                new PDContext(null).SaveReport(items, "Спецификация 7", new DateTime(2026, 2, 1), PDReportGroupType.Product, path);

                using (var workbook = new XLWorkbook(path))
                {
                    IXLWorksheet sheet = workbook.Worksheet("Отчет");
                    // Row 2 holds the report name and the date in dd.MM.yyyy form. Product rows
                    // start at row 5, with the product code in column 2, the document code in
                    // column 6 and the full document description in column 7.
                    sheet.Cell(2, 1).GetString().Should().Be("Спецификация 7 от 01.02.2026");
                    sheet.Cell(5, 2).GetString().Should().Be("8516108000");
                    sheet.Cell(6, 2).GetString().Should().Be("8516500000");
                    sheet.Cell(5, 6).GetString().Should().Be("01191");
                    sheet.Cell(5, 7).GetString().Should().Be("[01191] №KZ-123 от 15.01.2026 - Сертификат");
                    // Column 1 of row 7 stays empty, so nothing follows the two product rows: one
                    // certificate shared by two products yields exactly two rows.
                    sheet.Cell(7, 1).IsEmpty().Should().BeTrue();
                }
            }
            finally
            {
                if (File.Exists(path)) File.Delete(path);
            }
        }
    }
}
