/*
 * Contract returning KZNTMTAR, KZNTMTAB and KZNTMCAT rows joined as triples, filtered by a g33
 * code and a date.
 */
using Cat.Desktop.SDK.Dtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs.Abstract
{
    public interface IKzntmComplexCatalog
    {
        Task<IEnumerable<(KZNTMTARDto, KZNTMTABDto, KZNTMCATDto)>> GetFilteredData(string g33, DateTime date);
    }
}
