using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.Infrastructure.Expressions
{
    /// <summary>
    /// The parts of a merged value, joined into a CONCAT expression: a part naming a column of the
    /// table ("[A]" or "[A. Caption]") becomes the identifier [A], any other part a text constant.
    /// Empty parts are left out.
    /// </summary>
    public class MergeFieldList : BindingList<MergeFieldValue>
    {
        private static readonly Regex FieldReference = new Regex(@"^\[(?<name>[^\].]+)(\.[^\]]*)?\]$");

        private readonly ExDataTable dataTable;

        public MergeFieldList(ExDataTable dataTable)
        {
            this.dataTable = dataTable;
        }

        /// <summary>The CONCAT expression of the parts, or null when every part is empty.</summary>
        public string GetExpression()
        {
            var parts = new List<string>();
            foreach (var item in this)
            {
                if (item == null || string.IsNullOrEmpty(item.Value))
                    continue;

                var match = FieldReference.Match(item.Value.Trim());
                if (match.Success && dataTable != null && dataTable.Columns.Contains(match.Groups["name"].Value))
                    parts.Add("[" + match.Groups["name"].Value + "]");
                else
                    parts.Add("'" + item.Value.Replace("\\", "\\\\").Replace("'", "\\'") + "'");
            }
            return parts.Count == 0 ? null : "CONCAT(" + string.Join(", ", parts) + ")";
        }
    }
}
