/*
 * Contract returning KEDEN_NTMTAR, KEDEN_NTMTAB and KEDEN_NTMCAT rows joined as triples, filtered
 * by a g33 code and a date.
 */
using Cat.Desktop.SDK.Dtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs.Abstract
{
    public interface IKedenNTMComplexCatalog
    {
        Task<IEnumerable<(KEDEN_NTMTARDto, KEDEN_NTMTABDto, KEDEN_NTMCATDto)>> GetFilteredData(string g33, DateTime date);
    }
}
