/*
 * Writes one expense invoice's goods to a new one-sheet Excel workbook saved at fileName. Rows 1
 * and 2 hold the registration number and event date, and row 4 holds bold headers. From row 5
 * there is one row per item, in OrderView order, numbered from 1. Each write-off value is written
 * only when present.
 */
using System.Linq;
using ClosedXML.Excel;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Reports.STZ
{
    /// <summary>
    /// The goods of a SEZ expense for the railway carrier (KTZh): the expense's registration
    /// number and date, then a row per goods, in display order, with what it writes off.
    /// </summary>
    public static class ReportKTG
    {
        private static readonly string[] Headers =
        {
            "№", "Наименование", "Код ТН ВЭД", "Идентификатор", "ДТ прихода", "Количество", "Вес нетто", "Вес брутто", "Таможенная стоимость"
        };

        public static void Build(ExpenseInvoice document, string fileName)
        {
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("Отчет для КТЖ");
                sheet.Cell(1, 1).Value = "Расход";
                sheet.Cell(1, 2).Value = document.RegNumStringValue;
                sheet.Cell(2, 1).Value = "Дата";
                sheet.Cell(2, 2).Value = document.DocHeader.EventDate;

                for (int c = 0; c < Headers.Length; c++)
                {
                    sheet.Cell(4, c + 1).Value = Headers[c];
                    sheet.Cell(4, c + 1).Style.Font.Bold = true;
                }

                // Row 3 stays blank. The running number counts written rows from 1 and does not
                // depend on the OrderView values.
                int row = 5, number = 1;
                foreach (var product in document.Items.OrderBy(p => p.OrderView))
                {
                    sheet.Cell(row, 1).Value = number++;
                    sheet.Cell(row, 2).Value = product.Name;
                    sheet.Cell(row, 3).Value = product.TnvedCode;
                    sheet.Cell(row, 4).Value = product.IdentifierG31;
                    sheet.Cell(row, 5).Value = product.ReceiptNumDT;
                    // Empty write-off values leave their cells blank rather than 0, here and in
                    // the next three columns.
                    if (product.QtyWriteOff.HasValue) sheet.Cell(row, 6).Value = product.QtyWriteOff.Value;
                    if (product.WeightWriteOff.HasValue) sheet.Cell(row, 7).Value = product.WeightWriteOff.Value;
                    if (product.BruttoWriteOff.HasValue) sheet.Cell(row, 8).Value = product.BruttoWriteOff.Value;
                    if (product.CustomsCostWriteOff.HasValue) sheet.Cell(row, 9).Value = product.CustomsCostWriteOff.Value;
                    row++;
                }
                // Columns are sized after all rows are written.
                sheet.Columns().AdjustToContents();
                workbook.SaveAs(fileName);
            }
        }
    }
}
