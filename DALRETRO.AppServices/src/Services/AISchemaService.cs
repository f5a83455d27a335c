using System.Threading.Tasks;
using DALRETRO.ExceptionHandling;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.AppServices.Services
{
    /// <summary>
    /// Stand-in for the maker's remote data-analysis service, which maps the columns of an
    /// imported table to parameters and collects the schemas users apply. Its address and
    /// protocol are not part of this code base: nothing is sent, and a mapping request finds the
    /// service unavailable.
    /// </summary>
    public class AISchemaService
    {
        /// <summary>Would send the applied schema and the table's mapping to the service; sends nothing.</summary>
        public void SendSchema(object document, ExDataTable dataTable, string schemaName)
        {
        }

        /// <summary>Would map the table's columns through the service; the service is unavailable.</summary>
        public Task AutoMap(object document, ExDataTable dataTable)
        {
            return Task.Run(() =>
            {
                throw new ServiceUnavailableException("Сервис анализа данных не доступен.");
            });
        }
    }
}
