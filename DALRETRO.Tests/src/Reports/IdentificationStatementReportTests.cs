/*
 * Builds a grouped identification statement for a temporary free-store expense into a temporary
 * .docx. The file is reopened with the Open XML SDK, and the cell texts of the last table in the
 * body are read. Rows that share a receipt DT and goods number are expected to merge into one row,
 * with identifiers joined and quantities summed. The file is deleted in finally however the check
 * ends.
 */
using System.IO;
using System.Linq;
using AwesomeAssertions;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Reports;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests.Reports
{
    [TestClass]
    public class IdentificationStatementReportTests
    {
        /// <summary>
        /// The grouped free-store statement sums the written-off rows of one receipt goods item
        /// into one row and keeps rows of another item apart.
        /// </summary>
        [TestMethod]
        public void GroupedStatement_SumsRowsOfOneReceiptItem()
        {
            // Runs before the context creates the expense document.
            Grouping.EmptyUserFields.Initialize();
            var expense = Context.CreateTempFSExpense("Новый");
            AddRow(expense, "ДТ-1", 1, "Деталь", "ID-1", 2);
            AddRow(expense, "ДТ-1", 1, "Деталь", "ID-2", 3);
            // Same receipt DT as the two rows above but goods number 2, so this row must stay a
            // separate line.
            AddRow(expense, "ДТ-1", 2, "Другая деталь", "ID-3", 4);
            expense.FormatDt.Items.Add().Name = "Изделие";
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
            try
            {
                new IdentificationStatementReport(expense, true, true).CreatePackage(file);

                using (var document = WordprocessingDocument.Open(file, false))
                {
                    // Skip(1) drops the table's header row. Each remaining row becomes an array of
                    // its cell texts.
                    var rows = document.MainDocumentPart.Document.Body.Elements<Table>().Last().Elements<TableRow>()
                        .Skip(1)
                        .Select(r => r.Elements<TableCell>().Select(c => c.InnerText).ToArray())
                        .ToList();
                    rows.Should().HaveCount(2);
                    // The ID-1 and ID-2 rows collapse into one: identifiers are joined with ", "
                    // and quantities are summed, 2 + 3 = 5. The fifth cell stays empty.
                    rows[0].Should().Equal("1", "ДТ-1", "1", "Деталь", "", "ID-1, ID-2", "5");
                    // Index 6 is the quantity column; the "Другая деталь" row keeps its own 4.
                    rows[1][6].Should().Be("4");
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static void AddRow(DALRETRO.Domain.Models.Documents.FSExpense expense, string receipt, int number, string name, string identifier, decimal qty)
        {
            var product = expense.Items.Add();
            product.ReceiptNumDT = receipt;
            product.G40NumProduct = number;
            product.Name = name;
            product.IdentifierG31 = identifier;
            product.QtyTransp = qty;
        }
    }
}
