using System;
using System.Data;

namespace DALRETRO.Infrastructure.Import
{
    /// <summary>
    /// A column of an imported table. Its cells hold <see cref="CellDataType"/> objects; a
    /// calculated column fills them from an expression over the other columns of the row.
    /// </summary>
    public partial class ExDataColumn : DataColumn
    {
        public ExDataColumn()
        {
            DataType = typeof(object);
        }

        /// <summary>The expression of a calculated column, null for a column read from the file.</summary>
        public string ExpressionStr { get; set; }

        public bool HasExpression
        {
            get { return !string.IsNullOrEmpty(ExpressionStr); }
        }

        /// <summary>The parsed expression of a calculated column; null for a column read from the file.</summary>
        public NCalc.Expression GetExpression()
        {
            return HasExpression ? Expressions.ExpressionFactory.CreateExpression(ExpressionStr) : null;
        }

        /// <summary>The display order of the column in the import grid.</summary>
        public int Order { get; set; }

        /// <summary>
        /// Fills every cell of a calculated column from its expression; each row is passed to the
        /// expression as the parameter "row". An expression that fails leaves its message in the
        /// cell as an error.
        /// </summary>
        public void Evaluate()
        {
            if (!HasExpression || Table == null)
                return;

            var expression = Expressions.ExpressionFactory.CreateExpression(ExpressionStr);
            foreach (DataRow row in Table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;

                var cell = row[this] as CellDataType;
                if (cell == null)
                {
                    cell = new CellDataType(this, row, string.Empty);
                    row[this] = cell;
                }

                try
                {
                    expression.Parameters["row"] = row;
                    var result = expression.Evaluate();
                    cell.StrValue = result == null ? string.Empty : Convert.ToString(result);
                }
                catch (Exception ex)
                {
                    cell.StrValue = string.Empty;
                    cell.ErrortType = ErrortType.Error;
                    cell.ErrorContent = ex.Message;
                }
            }
        }
    }
}
