/*
 * Asynchronous read contract for GtdRegimeDto rows; GtdRegimeCatalog's GetToCompleteAsync returns
 * rows whose ID is not among the Guids passed in.
 */
using Cat.Desktop.SDK.Dtos.Special;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs.Abstract
{
    public interface IGtdRegimeCatalog
    {
        Task<IEnumerable<GtdRegimeDto>> GetAllAsync();
        Task<IEnumerable<GtdRegimeDto>> GetToCompleteAsync(IEnumerable<Guid> existGtdRegimeIds);
    }
}
