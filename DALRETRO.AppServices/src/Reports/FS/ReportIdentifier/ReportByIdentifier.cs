/*
 * Writes the found registry parties to a single-sheet Excel workbook. Row 1 holds the bold
 * headers. Each party gets a bold row in columns 1–9 with its remains. Its per-document movement
 * groups follow on their own rows in columns 10–16, with columns 1–9 left empty. Example: two
 * parties with 2 and 0 groups fill rows 2 (party), 3–4 (groups) and 5 (second party). Only
 * DetailGroups are written; the per-movement Details list is not used.
 */
using System.Collections.Generic;
using ClosedXML.Excel;

namespace DALRETRO.AppServices.Reports.FS.ReportIdentifier
{
    /// <summary>
    /// Excel list of the FS registry parties found by DT number or identifier: a row per party with
    /// its remains, followed by its movements summed per document.
    /// </summary>
    public class ReportByIdentifier
    {
        private static readonly string[] Headers =
        {
            "Склад", "№ ДТ", "№ товара", "Идентификатор", "Наименование", "Остаток количества", "Ед. изм.", "Остаток веса нетто", "Остаток таможенной стоимости",
            "Движение", "Дата", "Количество", "Вес нетто", "Таможенная стоимость", "Документ", "Номер документа"
        };

        public void DoReport(List<FSSearchResultItem> items, string fileName)
        {
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("Поиск по идентификатору");
                for (int c = 0; c < Headers.Length; c++)
                {
                    sheet.Cell(1, c + 1).Value = Headers[c];
                    sheet.Cell(1, c + 1).Style.Font.Bold = true;
                }

                // One counter shared by party rows and movement rows, so each party's groups sit
                // directly beneath it.
                int row = 2;
                foreach (var item in items)
                {
                    sheet.Cell(row, 1).Value = item.StoreCode;
                    sheet.Cell(row, 2).Value = item.NumDT;
                    sheet.Cell(row, 3).Value = item.GoodyNum;
                    sheet.Cell(row, 4).Value = item.Identifier;
                    sheet.Cell(row, 5).Value = item.Name;
                    sheet.Cell(row, 6).Value = item.RemainQty;
                    sheet.Cell(row, 7).Value = item.QtyUnitNameMain;
                    sheet.Cell(row, 8).Value = item.RemainNetto;
                    sheet.Cell(row, 9).Value = item.RemainCustomsCost;
                    // The whole row is bold so that party lines stand apart from their movement
                    // lines.
                    sheet.Row(row).Style.Font.Bold = true;
                    row++;

                    // A party with no groups is followed straight by the next party row.
                    foreach (var detail in item.DetailGroups)
                    {
                        sheet.Cell(row, 10).Value = detail.MovementKindStr;
                        sheet.Cell(row, 11).Value = detail.Date;
                        sheet.Cell(row, 12).Value = detail.Qty;
                        sheet.Cell(row, 13).Value = detail.Netto;
                        sheet.Cell(row, 14).Value = detail.CustomsCost;
                        sheet.Cell(row, 15).Value = detail.DocType;
                        sheet.Cell(row, 16).Value = detail.DocNum;
                        row++;
                    }
                }
                // Widths are fitted after all rows are written so they account for the longest
                // value in each column.
                sheet.Columns().AdjustToContents();
                workbook.SaveAs(fileName);
            }
        }
    }
}
