using System.Data;
using DALRETRO.Domain.Models.Vsklad;
using DALRETRO.Infrastructure.Import.Utils;

namespace DALRETRO.Infrastructure.Vsklad
{
    /// <summary>
    /// A table imported into a Vsklad document: columns named by their Excel letters, every cell a
    /// <see cref="CellDataType"/>.
    /// </summary>
    public class ExDataTable : DataTable
    {
        public ExDataTable(Document document)
        {
            Document = document;
            StartRowImport = 1;
        }

        /// <summary>The document the rows are imported into; may be null.</summary>
        public Document Document { get; private set; }

        /// <summary>The first row (1-based) that is imported; the rows above are headers.</summary>
        public int StartRowImport { get; set; }

        /// <summary>Adds a column named by the next Excel letter, with an empty cell in every row.</summary>
        public ExDataColumn AddColumn()
        {
            var column = new ExDataColumn();
            column.ColumnName = CellHelper.ExcelColumnFromNumber(Columns.Count + 1);
            column.Caption = column.ColumnName;
            Columns.Add(column);
            foreach (DataRow row in Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                    row[column] = new CellDataType(column, row, string.Empty);
            }
            return column;
        }
    }
}
