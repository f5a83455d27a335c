/*
 * Asynchronous read contract for DocumentCodeDto rows; DocumentCodeCatalog's GetToCompleteAsync
 * returns rows whose ID is not among the Guids passed in.
 */
using Cat.Desktop.SDK.Dtos.Special;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs.Abstract
{
    public interface IDocumentCodeCatalog
    {
        Task<IEnumerable<DocumentCodeDto>> GetAllAsync();
        Task<IEnumerable<DocumentCodeDto>> GetToCompleteAsync(IEnumerable<Guid> existDocumentCodeIds);
    }
}
