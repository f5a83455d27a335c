using System.Collections.Generic;

namespace DALRETRO.Infrastructure.Import.Utils
{
    /// <summary>
    /// Excel column letters: "A" is column 1, "Z" 26, "AA" 27, up to "XFD" (16384), the last
    /// column a sheet can have.
    /// </summary>
    public static class CellHelper
    {
        public const int MaxColumns = 16384;

        private static Dictionary<string, int> columnsDictionary;

        /// <summary>Every sheet column by its letters, with its 1-based number.</summary>
        public static Dictionary<string, int> ColumnsDictionary
        {
            get
            {
                if (columnsDictionary == null)
                {
                    var columns = new Dictionary<string, int>(MaxColumns);
                    for (int i = 1; i <= MaxColumns; i++)
                        columns.Add(ExcelColumnFromNumber(i), i);
                    columnsDictionary = columns;
                }
                return columnsDictionary;
            }
        }

        public static string ExcelColumnFromNumber(int column)
        {
            string name = string.Empty;
            while (column > 0)
            {
                int modulo = (column - 1) % 26;
                name = (char)('A' + modulo) + name;
                column = (column - modulo) / 26;
            }
            return name;
        }

        /// <summary>The 1-based number of the column letters; 0 when the text holds none.</summary>
        public static int NumberFromExcelColumn(string column)
        {
            int number = 0;
            foreach (char ch in column)
            {
                char upper = char.ToUpperInvariant(ch);
                if (upper < 'A' || upper > 'Z')
                    break;
                number = number * 26 + (upper - 'A' + 1);
            }
            return number;
        }
    }
}
