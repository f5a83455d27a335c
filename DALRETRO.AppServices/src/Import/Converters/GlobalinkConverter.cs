using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using DALRETRO.AppServices.Import.Marking;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Import.Converters
{
    /// <summary>
    /// The converter of the "globalink2" schemas, which also takes the marking codes read from a
    /// marking file (keyed by the file's first column). Its conversion is customer-specific and
    /// not part of this code base (see <see cref="ConverterResolver"/>): only what the import
    /// window hands it is declared here.
    /// </summary>
    public abstract class GlobalinkConverter : IConverter
    {
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>The marking codes to put on the converted products.</summary>
        public Dictionary<string, List<MarkingCode>> MarkingCodes { get; set; }

        public abstract void Convert(DataTable table);

        public abstract void BeforeExportToFile(List<Product> products);

        protected void OnProgressChanged(int percent)
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(percent, null));
        }
    }
}
