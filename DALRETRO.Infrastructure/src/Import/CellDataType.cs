using System.Data;

namespace DALRETRO.Infrastructure.Import
{
    /// <summary>
    /// One cell of an imported table: the text read from the file, and after validation the
    /// value converted for the column's parameter with the state of the check.
    /// </summary>
    public partial class CellDataType
    {
        private string strValue;

        public CellDataType(ExDataColumn column, DataRow row, string value)
        {
            Column = column;
            Row = row;
            strValue = value;
            ValidValue = value;
        }

        public ExDataColumn Column { get; private set; }

        public DataRow Row { get; private set; }

        /// <summary>The text of the cell; setting it checks the new text.</summary>
        public string StrValue
        {
            get { return strValue; }
            set
            {
                strValue = value;
                Validate();
            }
        }

        /// <summary>The value converted for the column's parameter.</summary>
        public object ValidValue { get; set; }

        public ErrortType ErrortType { get; set; }

        /// <summary>The message shown for an error or a warning.</summary>
        public string ErrorContent { get; set; }

        /// <summary>
        /// Checks the text against the column's parameter and fills ValidValue, ErrortType and
        /// ErrorContent. A column without a parameter keeps the text as it is.
        /// </summary>
        public void Validate()
        {
            ValidValue = strValue;
            ErrortType = ErrortType.None;
            ErrorContent = string.Empty;
            ValidateByParameter();
        }

        partial void ValidateByParameter();

        public override string ToString()
        {
            return strValue ?? string.Empty;
        }
    }
}
