using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using DALRETRO.Domain.Enum;

namespace DALRETRO.Infrastructure.Import
{
    /// <summary>
    /// Recognises the header row of an imported table and assigns parameters to the columns
    /// whose header names one: a header equal (but for case, spaces and a final colon or dot) to
    /// the description of an importable parameter.
    /// </summary>
    public class ParameterFinder
    {
        /// <summary>The rows searched for the header.</summary>
        private const int SearchRowCount = 30;

        private readonly ExDataTable table;

        public ParameterFinder(ExDataTable table)
        {
            this.table = table;
            HeaderRowIndex = -1;
        }

        /// <summary>The 0-based index of the header row; -1 when no row names a parameter.</summary>
        public int HeaderRowIndex { get; private set; }

        /// <summary>
        /// Takes as header the row among the first ones that names the most parameters, and gives
        /// each column of that row that names a parameter (and has none yet) that parameter. A
        /// parameter is given to one column only.
        /// </summary>
        public void TryRecognizeColumnParameter()
        {
            var descriptions = Descriptions();
            int bestRow = -1;
            int bestCount = 0;
            for (int i = 0; i < Math.Min(table.Rows.Count, SearchRowCount); i++)
            {
                if (table.Rows[i].RowState == DataRowState.Deleted)
                    continue;
                int count = table.Columns.OfType<ExDataColumn>().Count(c => Find(descriptions, table.Rows[i][c]) != null);
                if (count > bestCount)
                {
                    bestCount = count;
                    bestRow = i;
                }
            }

            HeaderRowIndex = bestRow;
            if (bestRow < 0)
                return;

            var used = new HashSet<ParameterType>(table.Columns.OfType<ExDataColumn>()
                .Where(c => c.ParameterInfo != null).Select(c => c.ParameterInfo.ParameterType));
            foreach (var column in table.Columns.OfType<ExDataColumn>())
            {
                if (column.ParameterInfo != null && column.ParameterInfo.ParameterType != ParameterType.None)
                    continue;
                var parameterType = Find(descriptions, table.Rows[bestRow][column]);
                if (parameterType == null || used.Contains(parameterType.Value))
                    continue;
                column.ParameterInfo = ParameterInfo.Create(parameterType.Value);
                used.Add(parameterType.Value);
            }
        }

        private static ParameterType? Find(Dictionary<string, ParameterType> descriptions, object cell)
        {
            ParameterType parameterType;
            var text = Normalize(cell == null ? null : cell.ToString());
            return text.Length > 0 && descriptions.TryGetValue(text, out parameterType) ? parameterType : (ParameterType?)null;
        }

        /// <summary>The descriptions of the importable parameters; the first parameter of a description wins.</summary>
        private static Dictionary<string, ParameterType> Descriptions()
        {
            var result = new Dictionary<string, ParameterType>();
            foreach (var field in typeof(ParameterType).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = field.GetCustomAttribute<DescriptionAttribute>();
                var parameterType = (ParameterType)field.GetValue(null);
                if (attribute == null || parameterType == ParameterType.None || parameterType == ParameterType.UserField
                    || !ParameterInfo.IsImportable(parameterType))
                    continue;
                var key = Normalize(attribute.Description);
                if (key.Length > 0 && !result.ContainsKey(key))
                    result.Add(key, parameterType);
            }
            return result;
        }

        private static string Normalize(string text)
        {
            if (text == null)
                return string.Empty;
            text = string.Join(" ", text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            return text.TrimEnd(':', '.').Trim().ToLowerInvariant();
        }
    }
}
