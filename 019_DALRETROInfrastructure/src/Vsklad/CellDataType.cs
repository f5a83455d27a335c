using System.Data;

namespace DALRETRO.Infrastructure.Vsklad
{
    /// <summary>One cell of a table imported into a Vsklad document: the text read from the file.</summary>
    public class CellDataType
    {
        public CellDataType(ExDataColumn column, DataRow row, string value)
        {
            Column = column;
            Row = row;
            StrValue = value;
        }

        public ExDataColumn Column { get; private set; }

        public DataRow Row { get; private set; }

        public string StrValue { get; set; }

        public override string ToString()
        {
            return StrValue ?? string.Empty;
        }
    }
}
