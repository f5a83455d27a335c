/*
 * Writes product search results to a new one-sheet Excel workbook saved at fileName. Row 1 holds
 * bold headers. Only posted items are written, one per row from row 2, sorted by date, and columns
 * are sized after all rows are filled.
 */
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using DALRETRO.AppServices.Registry;

namespace DALRETRO.AppServices.Reports.STZ.ReportIdentifier
{
    /// <summary>
    /// Excel list of the posted SEZ document products found by identifier.
    /// </summary>
    public class ReportByIdentifier
    {
        private static readonly string[] Headers = { "Документ", "Дата", "Рег. номер", "№ товара", "Идентификатор", "Наименование", "Количество", "Комментарий" };

        public void DoReport(List<SearchResult> items, string fileName)
        {
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("Поиск по идентификатору");
                for (int c = 0; c < Headers.Length; c++)
                {
                    sheet.Cell(1, c + 1).Value = Headers[c];
                    sheet.Cell(1, c + 1).Style.Font.Bold = true;
                }

                int row = 2;
                // Unposted items are skipped. OrderBy is stable, so items with the same date keep
                // their input order.
                foreach (var item in items.Where(i => i.IsHeld).OrderBy(i => i.Date))
                {
                    sheet.Cell(row, 1).Value = item.DocTypeStr;
                    sheet.Cell(row, 2).Value = item.Date;
                    sheet.Cell(row, 3).Value = item.RegNumber;
                    sheet.Cell(row, 4).Value = item.ProductNum;
                    sheet.Cell(row, 5).Value = item.IdentifierG31;
                    sheet.Cell(row, 6).Value = item.Name;
                    // A missing quantity leaves the cell empty rather than writing 0.
                    if (item.Qty.HasValue) sheet.Cell(row, 7).Value = item.Qty.Value;
                    sheet.Cell(row, 8).Value = item.Comment;
                    row++;
                }
                // Sizing runs after every row is written, so it measures all content.
                sheet.Columns().AdjustToContents();
                workbook.SaveAs(fileName);
            }
        }
    }
}
