using System;
using System.Collections.ObjectModel;
using System.Data;
using DALRETRO.Infrastructure.Import.Utils;

namespace DALRETRO.Infrastructure.Import
{
    /// <summary>
    /// The table an import works on: columns named by their Excel letters, every cell a
    /// <see cref="CellDataType"/>. The date is the document date the values are checked against.
    /// </summary>
    public partial class ExDataTable : DataTable
    {
        public ExDataTable(DateTime date)
        {
            CatalogsDate = date;
            StartRowImport = 1;
            ErrorCells = new ObservableCollection<CellDataType>();
            WarningCells = new ObservableCollection<CellDataType>();
        }

        /// <summary>The document date: catalog values are looked up as valid on it.</summary>
        public DateTime CatalogsDate { get; set; }

        /// <summary>The first row (1-based) that is imported; the rows above are headers.</summary>
        public int StartRowImport { get; set; }

        /// <summary>Cells whose last check failed.</summary>
        public ObservableCollection<CellDataType> ErrorCells { get; private set; }

        /// <summary>Cells whose last check gave a warning.</summary>
        public ObservableCollection<CellDataType> WarningCells { get; private set; }

        /// <summary>The cell of a column and a row, both by 0-based index.</summary>
        public CellDataType GetData(int column, int row)
        {
            return Rows[row][column] as CellDataType;
        }

        /// <summary>Adds a column named by the next free Excel letter, with an empty cell in every row.</summary>
        public ExDataColumn AddColumn()
        {
            var column = new ExDataColumn();
            var index = Columns.Count + 1;
            var name = CellHelper.ExcelColumnFromNumber(index);
            while (Columns.Contains(name))
                name = CellHelper.ExcelColumnFromNumber(++index);
            column.ColumnName = name;
            column.Caption = name;
            column.Order = Columns.Count;
            Columns.Add(column);

            foreach (DataRow row in Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                    row[column] = new CellDataType(column, row, string.Empty);
            }
            return column;
        }

        /// <summary>Adds a calculated column; its cells are filled by <see cref="ExDataColumn.Evaluate"/>.</summary>
        public ExDataColumn AddExpressionColumn(string expression)
        {
            var column = AddColumn();
            column.ExpressionStr = expression;
            return column;
        }

        /// <summary>Adds a row with an empty cell in every column.</summary>
        public DataRow AddRow()
        {
            var row = NewRow();
            foreach (DataColumn column in Columns)
                row[column] = new CellDataType(column as ExDataColumn, row, string.Empty);
            Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Checks every cell from the start row on and collects the cells with errors and
        /// warnings.
        /// </summary>
        public void Validate()
        {
            ErrorCells.Clear();
            WarningCells.Clear();
            for (int i = Math.Max(StartRowImport, 1) - 1; i < Rows.Count; i++)
            {
                var row = Rows[i];
                if (row.RowState == DataRowState.Deleted)
                    continue;

                foreach (DataColumn column in Columns)
                {
                    var cell = row[column] as CellDataType;
                    if (cell == null)
                        continue;

                    cell.Validate();
                    if (cell.ErrortType == ErrortType.Error)
                        ErrorCells.Add(cell);
                    else if (cell.ErrortType == ErrortType.Warning)
                        WarningCells.Add(cell);
                }
            }
        }
    }
}
