using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using DALRETRO.Infrastructure.Import.Excel;

namespace DALRETRO.Infrastructure.Import
{
    /// <summary>
    /// Loads a sheet of an Excel workbook (xlsx, xlsm, xltx, xltm or legacy xls) into an
    /// <see cref="ExDataTable"/>: one table row for each row of the sheet in file order, columns
    /// named by their letters, cells as Excel shows them (dates as dd.MM.yyyy, numbers with the
    /// decimals and grouping of their format). The file is read once into memory when the loader
    /// is made: the source is never written, may be open in another program, may be replaced
    /// afterwards, and no temporary file is made.
    /// </summary>
    public class ExcelLoader
    {
        private static readonly string[] Extensions = { ".xlsx", ".xlsm", ".xltx", ".xltm", ".xls" };

        private readonly DateTime date;
        private WorkbookReader workbook;
        private volatile bool interrupted;

        public event ProgressChangedEventHandler ProgressChanged;

        public ExcelLoader(string path, DateTime date)
        {
            this.date = date;
            var extension = (Path.GetExtension(path) ?? string.Empty).ToLowerInvariant();
            if (!Extensions.Contains(extension))
                throw new Exception(WorkbookReader.InvalidFormatMessage);

            workbook = WorkbookReader.Open(ReadSnapshot(path), extension == ".xls");
        }

        /// <summary>Reads the whole file, sharing it with a program that holds it open for writing.</summary>
        internal static byte[] ReadSnapshot(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public List<string> GetAllSheetNames()
        {
            return new List<string>(Workbook.SheetNames);
        }

        /// <summary>The sheet the workbook opens on, or the first sheet.</summary>
        public string GetDefaultSheetName()
        {
            return Workbook.SheetNames[Workbook.DefaultSheetIndex];
        }

        public ExDataTable LoadFromFile(string sheetName)
        {
            var index = Workbook.SheetNames.IndexOf(sheetName);
            if (index < 0)
                throw new ArgumentException(string.Format("В файле Excel нет листа «{0}».", sheetName), nameof(sheetName));

            interrupted = false;
            var rows = Workbook.ReadRows(index).ToList();
            var table = new ExDataTable(date);
            table.BeginLoadData();
            try
            {
                var columnCount = rows.Count == 0 ? 0 : rows.Max(r => r.Count == 0 ? 0 : r.Keys[r.Count - 1]);
                var columns = new ExDataColumn[columnCount];
                for (var c = 0; c < columnCount; c++)
                    columns[c] = table.AddColumn();

                var percent = -1;
                for (var r = 0; r < rows.Count && !interrupted; r++)
                {
                    var row = table.NewRow();
                    for (var c = 0; c < columnCount; c++)
                    {
                        string text;
                        rows[r].TryGetValue(c + 1, out text);
                        row[columns[c]] = new CellDataType(columns[c], row, text ?? string.Empty);
                    }
                    table.Rows.Add(row);
                    var done = (int)((r + 1) * 100L / rows.Count);
                    if (done != percent)
                        OnProgressChanged(percent = done);
                }
            }
            finally
            {
                table.EndLoadData();
            }
            return table;
        }

        /// <summary>Stops a load in progress; the rows read so far stay in the table.</summary>
        public void DoInterrupt()
        {
            interrupted = true;
        }

        /// <summary>Lets the copy of the file go. May be called more than once.</summary>
        public void Close()
        {
            workbook = null;
        }

        /// <summary>
        /// Reads a number written with a comma or a point as the decimal separator; spaces and
        /// no-break spaces used as digit grouping are ignored.
        /// </summary>
        public static bool GetDouble(string text, out double value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            var normalized = text.Trim().Replace(" ", string.Empty).Replace("\u00A0", string.Empty)
                .Replace("\u202F", string.Empty).Replace(',', '.');
            return double.TryParse(normalized, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private WorkbookReader Workbook
        {
            get
            {
                if (workbook == null)
                    throw new ObjectDisposedException(nameof(ExcelLoader));
                return workbook;
            }
        }

        private void OnProgressChanged(int percent)
        {
            var handler = ProgressChanged;
            if (handler != null)
                handler(this, new ProgressChangedEventArgs(percent, null));
        }
    }
}
