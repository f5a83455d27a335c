using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DALRETRO.AppServices.Import.Marking
{
    /// <summary>
    /// Reads a text file of marking codes: one code a line, seven columns separated by tabs,
    /// grouped by the first column.
    /// </summary>
    public static class ImportMarkingFileParser
    {
        private const int ColumnCount = 7;

        /// <summary>
        /// The lines grouped by their first column; null when a line has another number of
        /// columns. Empty lines are skipped.
        /// </summary>
        public static IDictionary<string, List<MarkingCode>> Evaluate(string fileName)
        {
            var result = new Dictionary<string, List<MarkingCode>>();
            foreach (string line in File.ReadAllLines(fileName, Encoding.UTF8).Where(l => l.Trim().Length > 0))
            {
                string[] columns = line.Split('\t').Select(c => c.Trim()).ToArray();
                if (columns.Length != ColumnCount)
                {
                    return null;
                }
                List<MarkingCode> codes;
                if (!result.TryGetValue(columns[0], out codes))
                {
                    codes = new List<MarkingCode>();
                    result.Add(columns[0], codes);
                }
                codes.Add(new MarkingCode(columns));
            }
            return result;
        }
    }
}
