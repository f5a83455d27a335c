/*
 * Generic contract that asynchronously returns every item of a class type T.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs.Abstract
{
    public interface ICatalog<T> where T : class
    {
        Task<IEnumerable<T>> GetAllAsync();
    }
}
