/*
 * Reads the file's bytes once, in the constructor. LoadFromFile then decodes and parses them with
 * the import CSV loader's routines into an ExDataTable bound to the document. Close drops the
 * bytes, and any later load throws.
 */
using System;
using System.Data;
using System.Linq;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.Infrastructure.Vsklad
{
    /// <summary>Loads a CSV file for a Vsklad document, read like the import CSV loader.</summary>
    public class CSVLoader
    {
        private readonly Document document;
        private byte[] content;

        public CSVLoader(string path, Document document)
        {
            this.document = document;
            content = Import.ExcelLoader.ReadSnapshot(path);
        }

        public ExDataTable LoadFromFile()
        {
            if (content == null)
                throw new ObjectDisposedException(nameof(CSVLoader));

            var records = Import.CSVLoader.Parse(Import.CSVLoader.Decode(content));
            var table = new ExDataTable(document);
            // The widest record sets the column count, so ragged files fit. For example, records
            // of 2, 5 and 3 fields give 5 columns, and an empty file gives none.
            var columnCount = records.Count == 0 ? 0 : records.Max(r => r.Count);
            var columns = new ExDataColumn[columnCount];
            for (var c = 0; c < columnCount; c++)
                columns[c] = table.AddColumn();

            table.BeginLoadData();
            foreach (var record in records)
            {
                var row = table.NewRow();
                for (var c = 0; c < columnCount; c++)
                    row[columns[c]] = new CellDataType(columns[c], row, c < record.Count ? record[c] : string.Empty);
                table.Rows.Add(row);
            }
            table.EndLoadData();
            return table;
        }

        public void Close()
        {
            content = null;
        }
    }
}
