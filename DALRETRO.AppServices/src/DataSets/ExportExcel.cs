/*
 * Writes products to a new Excel workbook with a single sheet. Row 1 holds the column titles in
 * bold, and each product then gets one row, with one cell per column holding that product's value
 * for the column's parameter or user field. Numbers are stored as decimals, dates as dates and
 * anything else as text. A value that cannot be read becomes an empty cell. The columns are
 * widened to fit their contents and the workbook is saved to the given path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ClosedXML.Excel;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.DataSets
{
    /// <summary>
    /// Writes products to an Excel sheet with the columns shown in the products grid.
    /// </summary>
    public static class ExportExcel
    {
        public static void Export(string fileName, List<ExportColumnInfo> columns, IEnumerable<Product> products)
        {
            using (var workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add("Спецификация");
                for (int i = 0; i < columns.Count; i++)
                {
                    // The header falls back from Title to UserField to the enum name, so a column
                    // with neither title nor user field is headed by its ParameterType name.
                    sheet.Cell(1, i + 1).SetValue(columns[i].Title ?? columns[i].UserField ?? columns[i].ParameterType.ToString());
                }
                sheet.Row(1).Style.Font.Bold = true;

                int row = 2;
                foreach (Product product in products)
                {
                    for (int i = 0; i < columns.Count; i++)
                    {
                        object value = GetValue(product, columns[i]);
                        IXLCell cell = sheet.Cell(row, i + 1);
                        // Int, double and decimal values are all written as decimals, so the cell
                        // stays numeric and is not stored as formatted text.
                        if (value is decimal || value is int || value is double)
                        {
                            cell.SetValue(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
                        }
                        else if (value is DateTime)
                        {
                            cell.SetValue((DateTime)value);
                        }
                        else
                        {
                            cell.SetValue(value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture));
                        }
                    }
                    row++;
                }
                sheet.Columns().AdjustToContents();
                workbook.SaveAs(fileName);
            }
        }

        /// <summary>
        /// The product's value of the column's parameter (or user field); blank for a parameter
        /// the product gives no value of.
        /// </summary>
        private static object GetValue(Product product, ExportColumnInfo column)
        {
            try
            {
                // Any exception from the lookup gives null, which the caller writes as an empty
                // string, so one bad value blanks a single cell instead of stopping the export.
                return product.GetValue(column.ParameterType, column.UserField);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
