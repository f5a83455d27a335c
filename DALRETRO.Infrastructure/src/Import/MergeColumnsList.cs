/*
 * Lists every column index of an import table as an item, and as an ITypedList gives a grid one
 * string property per shown column. Property 0 names the column; each later property shows the
 * column's cell text in one sample row. The constructor picks up to three sample rows once, so
 * which rows are shown stays fixed for the life of the list. Each ColumnValueDescriptor from
 * GetItemProperties reads through GetPropertyValue, passing the item as the row and its own number
 * as the column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace DALRETRO.Infrastructure.Import
{
    /// <summary>
    /// The columns of an import table offered for a merged value: one item (its index) per
    /// column. Property 0 is the reference that is picked ("[A]", or "[A. Caption]" for a column
    /// assigned to a parameter); the others show the column's values in the first imported rows.
    /// </summary>
    public class MergeColumnsList : List<int>, ITypedList
    {
        private const int SampleRows = 3;

        private readonly ExDataTable dataTable;
        private readonly List<DataRow> sampleRows = new List<DataRow>();

        public MergeColumnsList(ExDataTable dataTable)
        {
            this.dataTable = dataTable;
            for (var i = 0; i < dataTable.Columns.Count; i++)
                Add(i);
            // StartRowImport is taken as 1-based, and Math.Max sends 0 or less to the first row.
            // With StartRowImport 5 the search starts at index 4. Deleted rows are skipped, so
            // samples may come from later rows.
            for (var r = Math.Max(dataTable.StartRowImport, 1) - 1; r < dataTable.Rows.Count && sampleRows.Count < SampleRows; r++)
            {
                if (dataTable.Rows[r].RowState != DataRowState.Deleted)
                    sampleRows.Add(dataTable.Rows[r]);
            }
        }

        public string GetColumnHeader(int index)
        {
            // For a sample at table index 4 the header is "Строка 5": the 1-based row number in
            // the whole table, not the sample number.
            return index == 0 ? "Поле" : "Строка " + (dataTable.Rows.IndexOf(sampleRows[index - 1]) + 1);
        }

        /// <summary>The value of property column of item row.</summary>
        public object GetPropertyValue(int row, int column)
        {
            var dataColumn = dataTable.Columns[this[row]] as ExDataColumn;
            if (column == 0)
            {
                return dataColumn.ParameterInfo == null
                    ? string.Format("[{0}]", dataColumn.ColumnName)
                    : string.Format("[{0}. {1}]", dataColumn.ColumnName, dataColumn.Caption);
            }
            // Property n reads sample row n-1; a cell that is not a CellDataType gives null.
            var cell = sampleRows[column - 1][dataColumn] as CellDataType;
            return cell == null ? null : cell.StrValue;
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // One property per sample plus the reference, so a table with fewer than three usable
            // rows shows fewer columns.
            var properties = new PropertyDescriptor[sampleRows.Count + 1];
            for (var i = 0; i < properties.Length; i++)
                properties[i] = new ColumnValueDescriptor(this, i);
            return new PropertyDescriptorCollection(properties);
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return nameof(MergeColumnsList);
        }

        private sealed class ColumnValueDescriptor : PropertyDescriptor
        {
            private readonly MergeColumnsList list;
            private readonly int column;

            public ColumnValueDescriptor(MergeColumnsList list, int column)
                : base("Column" + column, null)
            {
                this.list = list;
                this.column = column;
            }

            public override Type ComponentType
            {
                // The list items are the boxed column indices, so each component is an int.
                get { return typeof(int); }
            }

            public override bool IsReadOnly
            {
                // Only the reference property 0 reports as editable.
                get { return column > 0; }
            }

            public override Type PropertyType
            {
                get { return typeof(string); }
            }

            public override object GetValue(object component)
            {
                return list.GetPropertyValue((int)component, column);
            }

            public override void SetValue(object component, object value)
            {
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
