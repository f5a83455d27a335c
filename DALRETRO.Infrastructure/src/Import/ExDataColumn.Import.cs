using System.Data;

namespace DALRETRO.Infrastructure.Import
{
    public partial class ExDataColumn
    {
        /// <summary>
        /// Whether the column is a key of the rows: a row is imported only with a value in every
        /// key column (see <see cref="ExDataTable.IsKeyValid"/>). Kept in a saved schema.
        /// </summary>
        public bool IsKey { get; set; }

        /// <summary>The width of the column in the import grid (kept in a saved schema).</summary>
        public double Width { get; set; } = DefaultWidth;

        public const double DefaultWidth = 100;

        /// <summary>
        /// Checks the column's cells from the table's start row on, and brings the table's lists
        /// of cells with errors and warnings up to date for this column.
        /// </summary>
        public void Validate()
        {
            var table = Table as ExDataTable;
            if (table == null)
                return;

            for (int i = 0; i < table.Rows.Count; i++)
            {
                var row = table.Rows[i];
                if (row.RowState == DataRowState.Deleted)
                    continue;
                var cell = row[this] as CellDataType;
                if (cell == null)
                    continue;

                table.ErrorCells.Remove(cell);
                table.WarningCells.Remove(cell);
                if (i < table.StartRowImport - 1)
                    continue;

                cell.Validate();
                if (cell.ErrortType == ErrortType.Error)
                    table.ErrorCells.Add(cell);
                else if (cell.ErrortType == ErrortType.Warning)
                    table.WarningCells.Add(cell);
            }
        }
    }
}
