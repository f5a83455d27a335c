using System.Data;

namespace DALRETRO.Infrastructure.Vsklad
{
    /// <summary>A column of a table imported into a Vsklad document; its cells hold <see cref="CellDataType"/> objects.</summary>
    public class ExDataColumn : DataColumn
    {
        public ExDataColumn()
        {
            DataType = typeof(object);
        }
    }
}
