/*
 * Reads a legacy binary workbook, held as bytes, through ExcelDataReader. The constructor walks
 * the results once to list the sheet names. Every ReadRows call opens a fresh reader over the same
 * bytes, skips to the requested sheet and yields each row as texts keyed by 1-based column.
 * CellText turns every value into the text an OOXML cell would give, passing numbers and dates
 * through the cell's number format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DALRETRO.Infrastructure.Import.Utils;
using ExcelDataReader;

namespace DALRETRO.Infrastructure.Import.Excel
{
    /// <summary>
    /// Reads a legacy binary workbook (xls, BIFF) through ExcelDataReader. Numbers are rendered
    /// by the cell's number format like the cells of an OOXML workbook.
    /// </summary>
    internal sealed class XlsWorkbookReader : WorkbookReader
    {
        private readonly byte[] content;
        private readonly List<string> sheetNames = new List<string>();

        public XlsWorkbookReader(byte[] content)
        {
            this.content = content;
            using (var reader = OpenReader())
            {
                // The reader starts on the first sheet, so each name is taken before NextResult
                // moves on.
                do
                {
                    sheetNames.Add(reader.Name ?? string.Empty);
                }
                while (reader.NextResult());
            }
        }

        public override List<string> SheetNames
        {
            get { return sheetNames; }
        }

        public override int DefaultSheetIndex
        {
            // The sheet the workbook opens on is not read; the first sheet is used.
            get { return 0; }
        }

        public override IEnumerable<SortedList<int, string>> ReadRows(int sheetIndex)
        {
            using (var reader = OpenReader())
            {
                for (var i = 0; i < sheetIndex; i++)
                    reader.NextResult();

                while (reader.Read())
                {
                    var cells = new SortedList<int, string>();
                    for (var column = 0; column < reader.FieldCount; column++)
                    {
                        var text = CellText(reader, column);
                        // Empty cells are left out, but a blank row still yields an empty list, so
                        // row positions stay in step with the sheet.
                        if (!string.IsNullOrEmpty(text))
                            cells[column + 1] = text;
                    }
                    yield return cells;
                }
            }
        }

        private static string CellText(IExcelDataReader reader, int column)
        {
            var value = reader.GetValue(column);
            if (value == null)
                return null;

            if (value is string)
                return (string)value;
            if (value is bool)
                return (bool)value ? "ИСТИНА" : "ЛОЖЬ";

            double number;
            if (value is DateTime)
            {
                number = ((DateTime)value).ToOADate();
                // The reader moves serials before 1 March 1900 one day on, past Excel's 29 February
                // 1900; taken back, a time of day stays a fraction of a day.
                if (number < 61)
                    number -= 1;
            }
            else if (value is double || value is int || value is long || value is float || value is decimal)
                number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            else
                return Convert.ToString(value, CultureInfo.InvariantCulture);

            // Without a format string, the built-in code for the format index is used.
            var format = reader.GetNumberFormatString(column);
            if (format == null)
                format = ExcelNumberFormat.BuiltInCode(reader.GetNumberFormatIndex(column));
            return ExcelNumberFormat.Format(number, format);
        }

        private IExcelDataReader OpenReader()
        {
            // The stream is read-only over the shared bytes, so each reader starts from the
            // beginning of the file.
            return ExcelReaderFactory.CreateBinaryReader(new MemoryStream(content, false));
        }
    }
}
