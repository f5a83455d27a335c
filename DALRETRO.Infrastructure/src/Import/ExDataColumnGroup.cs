using System.Collections.Generic;
using System.Data;
using System.Linq;
using DALRETRO.Domain.Enum;

namespace DALRETRO.Infrastructure.Import
{
    /// <summary>
    /// Columns assigned the same parameter, in their display order: a row's value of the
    /// parameter is their non-empty values joined by a space.
    /// </summary>
    public class ExDataColumnGroup
    {
        public ExDataColumnGroup(ParameterType parameterType, List<ExDataColumn> columns)
        {
            ParameterType = parameterType;
            Columns = columns;
        }

        public ParameterType ParameterType { get; private set; }

        public List<ExDataColumn> Columns { get; private set; }

        /// <summary>The joined value of the row; null when every cell of the group is empty.</summary>
        public string GetValue(DataRow row)
        {
            var values = Columns
                .Select(c => row[c] as CellDataType)
                .Where(cell => cell != null && cell.ErrortType != ErrortType.Error && cell.ValidValue != null)
                .Select(cell => System.Convert.ToString(cell.ValidValue).Trim())
                .Where(v => v.Length > 0)
                .ToList();
            return values.Count == 0 ? null : string.Join(" ", values);
        }
    }
}
