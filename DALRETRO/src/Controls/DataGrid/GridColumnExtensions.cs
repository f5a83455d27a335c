using DevExpress.Xpf.Grid;
using DALRETRO.Domain.Enum;

namespace DALRETRO.Controls.DataGrid
{
    public static class GridColumnExtensions
    {
        /// <summary>
        /// The parameter type a products grid column was built for (its GridColumnTagObject);
        /// null for a column without one.
        /// </summary>
        public static ParameterType? GetParameterType(this GridColumn column)
        {
            return (column.Tag as GridColumnTagObject)?.ParameterType;
        }
    }
}
