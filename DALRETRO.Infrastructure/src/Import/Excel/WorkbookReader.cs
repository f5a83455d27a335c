using System;
using System.Collections.Generic;
using System.IO;

namespace DALRETRO.Infrastructure.Import.Excel
{
    /// <summary>
    /// A workbook read from an in-memory copy of the file: its sheet names, the sheet Excel opens
    /// on, and each sheet's rows as the texts of their cells by 1-based column number.
    /// </summary>
    internal abstract class WorkbookReader
    {
        public const string InvalidFormatMessage = "Некорректный формат файла.";
        public const string NoSheetsMessage = "В файле Excel нет листов.";

        public abstract List<string> SheetNames { get; }

        /// <summary>The index of the sheet the workbook opens on.</summary>
        public abstract int DefaultSheetIndex { get; }

        /// <summary>The rows of a sheet in file order; each row maps a column number to its text.</summary>
        public abstract IEnumerable<SortedList<int, string>> ReadRows(int sheetIndex);

        /// <summary>
        /// Opens the bytes of a workbook: an OOXML package (xlsx, xlsm, xltx, xltm) or a legacy
        /// binary xls. Anything else is an invalid format; a workbook without sheets is refused.
        /// </summary>
        public static WorkbookReader Open(byte[] content, bool legacy)
        {
            WorkbookReader reader;
            try
            {
                var isZip = content.Length >= 4 && content[0] == 0x50 && content[1] == 0x4B;
                if (isZip)
                    reader = new XlsxWorkbookReader(content);
                else if (legacy)
                    reader = new XlsWorkbookReader(content);
                else
                    throw new InvalidDataException();
            }
            catch (Exception ex)
            {
                throw new Exception(InvalidFormatMessage, ex);
            }

            if (reader.SheetNames.Count == 0)
                throw new Exception(NoSheetsMessage);
            return reader;
        }
    }
}
