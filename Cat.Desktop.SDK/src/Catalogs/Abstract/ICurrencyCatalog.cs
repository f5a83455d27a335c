/*
 * Asynchronous read contract for CurrencyDto records, with one full listing and one listing
 * restricted by GetNotDeletedAsync.
 */
using Cat.Desktop.SDK.Dtos.Special;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs.Abstract
{
    public interface ICurrencyCatalog
    {
        Task<System.Collections.Generic.IEnumerable<CurrencyDto>> GetAllAsync();
        Task<System.Collections.Generic.IEnumerable<CurrencyDto>> GetNotDeletedAsync();
    }
}
