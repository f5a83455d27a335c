using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETRO.Infrastructure.Import.Validators
{
    /// <summary>
    /// Checks a list of marking codes: codes are separated by commas, semicolons, line breaks or
    /// spaces and are joined back with ", "; each code may be at most 100 characters long, the
    /// list as a whole has no limit. A blank cell gives no value.
    /// </summary>
    public static class MarkingCodesValidator
    {
        public const int MaxCodeLength = 100;

        private static readonly char[] Separators = { ',', ';', '\r', '\n', '\t', ' ' };

        public static void Validate(CellDataType cell)
        {
            var codes = Split(cell.StrValue);
            if (codes.Count == 0)
            {
                cell.ValidValue = null;
                return;
            }

            var tooLong = new List<int>();
            for (var i = 0; i < codes.Count; i++)
            {
                if (codes[i].Length > MaxCodeLength)
                    tooLong.Add(i + 1);
            }

            if (tooLong.Count > 0)
            {
                cell.ValidValue = null;
                cell.ErrortType = ErrortType.Error;
                cell.ErrorContent = string.Format("Коды не должны превышать {0} символов. (порядковый номер некорректного кода: {1}).",
                    MaxCodeLength, string.Join(", ", tooLong));
                return;
            }

            cell.ValidValue = string.Join(", ", codes);
        }

        public static List<string> Split(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return new List<string>();
            return value.Split(Separators, StringSplitOptions.RemoveEmptyEntries).Select(code => code.Trim())
                .Where(code => code.Length > 0).ToList();
        }
    }
}
