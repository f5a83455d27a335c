using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Infrastructure.Import.Excel;

namespace DALRETRO.Infrastructure.Vsklad
{
    /// <summary>
    /// Loads a sheet of an Excel workbook (xlsx, xlsm, xltx, xltm or legacy xls) for a Vsklad
    /// document, read like the import loader (DALRETRO.Infrastructure.Import.ExcelLoader): a
    /// snapshot of the file taken when the loader is made, no temporary files, one table row for
    /// each row of the sheet, columns named by their letters.
    /// </summary>
    public class ExcelLoader
    {
        private static readonly string[] Extensions = { ".xlsx", ".xlsm", ".xltx", ".xltm", ".xls" };

        private readonly Document document;
        private WorkbookReader workbook;

        public ExcelLoader(string path, Document document)
        {
            this.document = document;
            var extension = (Path.GetExtension(path) ?? string.Empty).ToLowerInvariant();
            if (!Extensions.Contains(extension))
                throw new Exception(WorkbookReader.InvalidFormatMessage);

            workbook = WorkbookReader.Open(Import.ExcelLoader.ReadSnapshot(path), extension == ".xls");
        }

        public List<string> GetAllSheetNames()
        {
            return new List<string>(Workbook.SheetNames);
        }

        public string GetDefaultSheetName()
        {
            return Workbook.SheetNames[Workbook.DefaultSheetIndex];
        }

        public ExDataTable LoadFromFile(string sheetName)
        {
            var index = Workbook.SheetNames.IndexOf(sheetName);
            if (index < 0)
                throw new ArgumentException(string.Format("В файле Excel нет листа «{0}».", sheetName), nameof(sheetName));

            var rows = Workbook.ReadRows(index).ToList();
            var table = new ExDataTable(document);
            var columnCount = rows.Count == 0 ? 0 : rows.Max(r => r.Count == 0 ? 0 : r.Keys[r.Count - 1]);
            var columns = new ExDataColumn[columnCount];
            for (var c = 0; c < columnCount; c++)
                columns[c] = table.AddColumn();

            table.BeginLoadData();
            foreach (var cells in rows)
            {
                var row = table.NewRow();
                for (var c = 0; c < columnCount; c++)
                {
                    string text;
                    cells.TryGetValue(c + 1, out text);
                    row[columns[c]] = new CellDataType(columns[c], row, text ?? string.Empty);
                }
                table.Rows.Add(row);
            }
            table.EndLoadData();
            return table;
        }

        /// <summary>Lets the copy of the file go. May be called more than once.</summary>
        public void Close()
        {
            workbook = null;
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
    }
}
