using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Import.Converters
{
    /// <summary>
    /// A conversion bound to an import schema by its tag: it reshapes the imported table, and
    /// prepares the products of a declaration imported with that schema before export.
    /// </summary>
    public interface IConverter
    {
        event ProgressChangedEventHandler ProgressChanged;

        void Convert(DataTable table);

        void BeforeExportToFile(List<Product> products);
    }
}
