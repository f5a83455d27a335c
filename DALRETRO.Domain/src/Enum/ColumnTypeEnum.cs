/*
 * Separates data columns (0) from calculated columns (1).
 */
using System;

namespace DALRETRO.Domain.Enum
{
    public enum ColumnTypeEnum
    {
        DataColumn = 0,

        CalcColumn = 1
    }
}
