using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DALRETRO.Domain.Enum;

namespace DALRETRO.Infrastructure.Import
{
    public partial class ExDataTable
    {
        private readonly List<ExDataColumnGroup> groups = new List<ExDataColumnGroup>();

        /// <summary>
        /// The groups of columns assigned the same parameter: their values are joined into one
        /// value of the parameter.
        /// </summary>
        public List<ExDataColumnGroup> Groups
        {
            get { return groups; }
        }

        /// <summary>The group of the parameter, or null when its columns are not grouped.</summary>
        public ExDataColumnGroup GetGroup(ParameterType parameterType)
        {
            return groups.FirstOrDefault(g => g.ParameterType == parameterType);
        }

        /// <summary>
        /// Groups the columns (all of one parameter), replacing any group of that parameter.
        /// </summary>
        public ExDataColumnGroup CreateGroup(List<ExDataColumn> columns)
        {
            if (columns == null || columns.Count == 0 || columns[0].ParameterInfo == null)
                return null;

            var parameterType = columns[0].ParameterInfo.ParameterType;
            RemoveGroup(parameterType);
            var group = new ExDataColumnGroup(parameterType, columns.OrderBy(c => c.Order).ToList());
            groups.Add(group);
            return group;
        }

        public void RemoveGroup(ParameterType parameterType)
        {
            groups.RemoveAll(g => g.ParameterType == parameterType);
        }

        /// <summary>
        /// Brings the check of the rows between two row indices (0-based, both included) up to
        /// date after the start row moved from one to the other: the rows now above the start row
        /// leave the lists of cells with errors and warnings, the others are checked again.
        /// </summary>
        public void ValidateRange(int firstRow, int secondRow)
        {
            int from = Math.Max(Math.Min(firstRow, secondRow), 0);
            int to = Math.Min(Math.Max(firstRow, secondRow), Rows.Count - 1);
            for (int i = from; i <= to; i++)
            {
                var row = Rows[i];
                if (row.RowState == DataRowState.Deleted)
                    continue;

                foreach (DataColumn column in Columns)
                {
                    var cell = row[column] as CellDataType;
                    if (cell == null)
                        continue;

                    ErrorCells.Remove(cell);
                    WarningCells.Remove(cell);
                    if (i < StartRowImport - 1)
                        continue;

                    cell.Validate();
                    if (cell.ErrortType == ErrortType.Error)
                        ErrorCells.Add(cell);
                    else if (cell.ErrortType == ErrortType.Warning)
                        WarningCells.Add(cell);
                }
            }
        }

        /// <summary>
        /// Whether the row has a value in every key column; a table without key columns has
        /// valid keys in every row.
        /// </summary>
        public bool IsKeyValid(DataRow row)
        {
            foreach (var column in Columns.OfType<ExDataColumn>().Where(c => c.IsKey))
            {
                var cell = row[column] as CellDataType;
                if (cell == null || string.IsNullOrWhiteSpace(cell.StrValue) || cell.ErrortType == ErrortType.Error)
                    return false;
            }
            return true;
        }
    }
}
