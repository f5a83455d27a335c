/*
 * Holds a parameter type and a user field string for a grid column.
 */
using DALRETRO.Domain.Enum;

namespace DALRETRO
{
    public class GridColumnTagObject
    {
        public ParameterType ParameterType { get; set; }
        public string UserField { get; set; }
    }
}
