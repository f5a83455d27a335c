using System.Data;

namespace DALRETRO.Infrastructure.Vsklad
{
    /// <summary>
    /// A column of a table imported into a Vsklad document; its cells hold <see cref="CellDataType"/>
    /// objects. The column may be assigned to a parameter on the key side and on the replace side.
    /// </summary>
    public class ExDataColumn : DataColumn
    {
        private ParameterInfo keyParameter;
        private ParameterInfo replaceParameter;

        public ExDataColumn()
        {
            DataType = typeof(object);
            Width = 150;
        }

        /// <summary>The parameter the products are found by; assigning it checks the column again.</summary>
        public ParameterInfo KeyParameter
        {
            get { return keyParameter; }
            set
            {
                keyParameter = value;
                var table = Table as ExDataTable;
                if (table != null)
                    table.OnParameterChanged(this, true);
            }
        }

        /// <summary>The parameter the column's values are written to; assigning it checks the column again.</summary>
        public ParameterInfo ReplaceParameter
        {
            get { return replaceParameter; }
            set
            {
                replaceParameter = value;
                var table = Table as ExDataTable;
                if (table != null)
                    table.OnParameterChanged(this, false);
            }
        }

        public string KeyParameterTitle { get; set; }

        public string ReplaceParameterTitle { get; set; }

        public double Width { get; set; }
    }
}
