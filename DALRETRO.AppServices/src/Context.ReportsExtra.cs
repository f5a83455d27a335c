/*
 * Writes an Excel workbook for a free-store expense with ClosedXML: a title block, a header row,
 * one row per item in OrderView order and a totals row, then saves it under fileName. Quantity
 * falls back from the write-off quantity to the transport quantity and then to 0, and customs cost
 * from the write-off cost to the customs cost and then to 0. The totals use the same fallbacks, so
 * they equal the sums of the rows.
 */
using System.Linq;
using ClosedXML.Excel;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Reports of a free-store expense written to a file.
    /// </summary>
    public static partial class Context
    {
        /// <summary>
        /// The information on the intended use of the goods of an investment contract: the rows
        /// of the expense with their receipt declaration, quantity and costs, and the totals.
        /// </summary>
        public static void BuildInvestmentContractReport(FSExpense document, string fileName)
        {
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("Сведения");
                sheet.Cell(1, 1).Value = "Сведения о целевом использовании товаров, ввезенных в рамках инвестиционного контракта";
                sheet.Cell(1, 1).Style.Font.Bold = true;
                // A missing DocHeader leaves the date empty in the text.
                sheet.Cell(2, 1).Value = $"Расход № {document.RegNumStringValue} от {document.DocHeader?.EventDate:dd.MM.yyyy}";
                sheet.Cell(3, 1).Value = $"Склад: {document.FreeStore?.Name}";

                string[] headers = { "№", "ДТ прихода", "№ товара в ДТ", "Идентификатор", "Наименование", "Код ТН ВЭД", "Ед. изм.", "Количество", "Таможенная стоимость", "Фактурная стоимость" };
                for (int c = 0; c < headers.Length; c++)
                {
                    sheet.Cell(5, c + 1).Value = headers[c];
                    sheet.Cell(5, c + 1).Style.Font.Bold = true;
                }

                // Items start at row 6, under the header row 5; row 4 stays blank.
                int row = 6;
                int number = 1;
                foreach (var p in document.Items.OrderBy(p => p.OrderView))
                {
                    sheet.Cell(row, 1).Value = number++;
                    sheet.Cell(row, 2).Value = p.ReceiptNumDT;
                    // The goods number is left blank, not 0, when it is absent.
                    if (p.G40NumProduct.HasValue) sheet.Cell(row, 3).Value = p.G40NumProduct.Value;
                    sheet.Cell(row, 4).Value = p.IdentifierG31;
                    sheet.Cell(row, 5).Value = p.Name;
                    sheet.Cell(row, 6).Value = p.TnvedCode;
                    sheet.Cell(row, 7).Value = p.Unit?.Name;
                    // For example, QtyWriteOff null and QtyTransp 5 writes 5; both null writes 0.
                    sheet.Cell(row, 8).Value = p.QtyWriteOff ?? p.QtyTransp ?? 0;
                    sheet.Cell(row, 9).Value = p.CustomsCostWriteOff ?? p.CustomsCost ?? 0;
                    sheet.Cell(row, 10).Value = p.InvoiceCost ?? 0;
                    row++;
                }

                // The totals row directly follows the last item; with no items it lands on row 6
                // with zeros.
                sheet.Cell(row, 5).Value = "Итого";
                sheet.Cell(row, 5).Style.Font.Bold = true;
                sheet.Cell(row, 8).Value = document.Items.Sum(p => p.QtyWriteOff ?? p.QtyTransp ?? 0);
                sheet.Cell(row, 9).Value = document.Items.Sum(p => p.CustomsCostWriteOff ?? p.CustomsCost ?? 0);
                sheet.Cell(row, 10).Value = document.Items.Sum(p => p.InvoiceCost ?? 0);
                // Columns are fitted only after every cell is filled, so the widths cover the
                // totals too.
                sheet.Columns().AdjustToContents();
                workbook.SaveAs(fileName);
            }
        }
    }
}
