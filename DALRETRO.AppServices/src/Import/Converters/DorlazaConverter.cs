using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Import.Converters
{
    /// <summary>
    /// The converter of the "dorlaza" schemas. Its conversion is customer-specific and not part
    /// of this code base (see <see cref="ConverterResolver"/>): only the type is declared here.
    /// </summary>
    public abstract class DorlazaConverter : IConverter
    {
        public event ProgressChangedEventHandler ProgressChanged;

        public abstract void Convert(DataTable table);

        public abstract void BeforeExportToFile(List<Product> products);
    }
}
