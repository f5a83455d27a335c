/*
 * Validates one cell as a decimal number, setting its ValidValue, ErrortType and ErrorContent; a
 * blank cell is valid and has no value.
 */
using System;

namespace DALRETRO.Infrastructure.Import.DataConverter
{
    /// <summary>Checks that a cell holds a number and puts it into ValidValue as a decimal.</summary>
    public static class DecimalValidator
    {
        public static void Validate(CellDataType cell)
        {
            cell.ErrorContent = string.Empty;
            if (string.IsNullOrWhiteSpace(cell.StrValue))
            {
                cell.ValidValue = null;
                cell.ErrortType = ErrortType.None;
                return;
            }

            double value;
            // The range check keeps the decimal cast from overflowing: 1e30 is above about 7.9e28,
            // so it is reported as an error, and a NaN fails the comparison too.
            if (ExcelLoader.GetDouble(cell.StrValue, out value) && Math.Abs(value) <= (double)decimal.MaxValue)
            {
                cell.ValidValue = (decimal)value;
                cell.ErrortType = ErrortType.None;
                return;
            }

            cell.ValidValue = null;
            cell.ErrortType = ErrortType.Error;
            cell.ErrorContent = "Значение должно быть числом.";
        }
    }
}
