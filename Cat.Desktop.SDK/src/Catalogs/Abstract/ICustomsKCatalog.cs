/*
 * Asynchronous read contract for CustomsKDto records: a full listing, and a listing that takes the
 * Guid ids the caller already holds.
 */
using Cat.Desktop.SDK.Dtos.Special;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs.Abstract
{
    public interface ICustomsKCatalog
    {
        Task<IEnumerable<CustomsKDto>> GetAllAsync();
        Task<IEnumerable<CustomsKDto>> GetToCompleteAsync(IEnumerable<Guid> existCustomsKIds);
    }
}
