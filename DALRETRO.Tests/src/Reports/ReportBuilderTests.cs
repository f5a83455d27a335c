/*
 * Checks that FormatDTReportBuilder can build an Excel print form from a template that holds every
 * parameter its GetAllReportParameters offers. A FormatDt document with one product is written to
 * a temporary .xlsx and reopened with ClosedXML. The checks confirm one column per parameter and
 * that three known product values land in their parameters' columns. The file is removed in
 * finally.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using AwesomeAssertions;
using ClosedXML.Excel;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Reports;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Reports;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Reports
{
    [TestClass]
    public class ReportBuilderTests
    {
        /// <summary>
        /// A print form with every parameter the template editor offers builds, one column each.
        /// </summary>
        [TestMethod]
        public void Build_TemplateWithEveryOfferedParameter_WritesEveryColumn()
        {
            // Runs before Context creates the document.
            Grouping.EmptyUserFields.Initialize();
            var document = Context.CreateFormatDt("Отчет");
            var product = document.Items.Add();
            product.Name = "НАСОС";
            product.TnvedCode = "0101210000";
            product.Supplier = new Supplier { Name = "ООО ПОСТАВЩИК" };
            var builder = new FormatDTReportBuilder(document);
            // Column order in the sheet follows the order GetAllReportParameters returns. The
            // FindIndex lookups below depend on this order.
            var template = new ReportTemplate { Parameters = new ObservableCollection<ReportParameter>(builder.GetAllReportParameters()) };
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
            try
            {
                builder.Build(template, file);

                using (var book = new XLWorkbook(file))
                {
                    var sheet = book.Worksheet(1);
                    var columns = template.Parameters.ToList();
                    // The last used column equals the parameter count, so no parameter is dropped
                    // or written twice.
                    sheet.LastColumnUsed().ColumnNumber().Should().Be(columns.Count);
                    // Row 2 is the first product row below the header. FindIndex is zero-based
                    // while worksheet columns start at 1, hence the + 1.
                    sheet.Cell(2, columns.FindIndex(p => p.ParameterType == ParameterType.Supplier) + 1).GetString().Should().Be("ООО ПОСТАВЩИК");
                    sheet.Cell(2, columns.FindIndex(p => p.ParameterType == ParameterType.Name) + 1).GetString().Should().Be("НАСОС");
                    sheet.Cell(2, columns.FindIndex(p => p.ParameterType == ParameterType.TnvedCode) + 1).GetString().Should().Be("0101210000");
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
