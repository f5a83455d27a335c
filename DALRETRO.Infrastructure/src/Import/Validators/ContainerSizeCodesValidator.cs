using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Infrastructure.Import.Validators
{
    /// <summary>
    /// Container size codes: two characters, the length code (annex 30) and the width/height
    /// code (annex 31), as "K6". The text is trimmed and upper-cased; each code is exactly one
    /// character. A blank cell is valid and gives no value.
    /// </summary>
    public static class ContainerSizeCodesValidator
    {
        public const string ErrorMessage =
            "Коды размеров должны состоять из кода длины (Прил. 30) и кода ширины/высоты (Прил. 31), например K6.";

        public static void Validate(CellDataType cell, List<ContainerLength> lengths, List<ContainerHeightWidth> heightWidths)
        {
            if (string.IsNullOrWhiteSpace(cell.StrValue))
            {
                cell.ValidValue = null;
                cell.ErrortType = ErrortType.Success;
                cell.ErrorContent = string.Empty;
                return;
            }

            var size = Parse(cell.StrValue, lengths, heightWidths);
            if (size == null)
            {
                cell.ValidValue = null;
                cell.ErrortType = ErrortType.Error;
                cell.ErrorContent = ErrorMessage;
                return;
            }

            cell.ValidValue = size;
            cell.ErrortType = ErrortType.Success;
            cell.ErrorContent = string.Empty;
        }

        /// <summary>The size the codes name, or null when they are not one known length and one known width/height code.</summary>
        public static ContainerSize Parse(string value, IEnumerable<ContainerLength> lengths, IEnumerable<ContainerHeightWidth> heightWidths)
        {
            if (string.IsNullOrWhiteSpace(value) || lengths == null || heightWidths == null)
                return null;

            var codes = value.Trim().ToUpperInvariant();
            if (codes.Length != 2)
                return null;

            var lengthCode = codes.Substring(0, 1);
            var heightWidthCode = codes.Substring(1, 1);
            var length = lengths.FirstOrDefault(l => l != null && string.Equals(l.Code, lengthCode, StringComparison.OrdinalIgnoreCase));
            var heightWidth = heightWidths.FirstOrDefault(h => h != null && string.Equals(h.Code, heightWidthCode, StringComparison.OrdinalIgnoreCase));
            if (length == null || heightWidth == null)
                return null;

            return new ContainerSize(length, heightWidth);
        }
    }
}
