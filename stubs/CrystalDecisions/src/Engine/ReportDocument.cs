// Stand-in for CrystalDecisions.CrystalReports.Engine.ReportDocument (Crystal Reports runtime).
// A report engine stand-in: it keeps what it is given and renders nothing.
using System.ComponentModel;
using System.Data;
using System.IO;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : Component
    {
        private readonly PrintOptions printOptions = new PrintOptions();

        public string FileName { get; private set; }

        public PrintOptions PrintOptions
        {
            get { return printOptions; }
        }

        public void Load(string filename)
        {
            FileName = filename;
        }

        public void SetDataSource(DataSet dataSet)
        {
        }

        /// <summary>
        /// No engine stands behind this class, so the exported document is empty.
        /// </summary>
        public Stream ExportToStream(ExportFormatType formatType)
        {
            return new MemoryStream();
        }

        public void Close()
        {
        }
    }
}
