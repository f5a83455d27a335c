/*
 * Asynchronous read contract for DTS_G5Dto rows; DTS_G5Catalog's GetToCompleteAsync returns rows
 * whose Code is absent from existCodes.
 */
using Cat.Desktop.SDK.Dtos.Special;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs.Abstract
{
    public interface IDTS_G5Catalog
    {
        Task<IEnumerable<DTS_G5Dto>> GetAllAsync();
        Task<IEnumerable<DTS_G5Dto>> GetToCompleteAsync(IEnumerable<string> existCodes);
    }
}
