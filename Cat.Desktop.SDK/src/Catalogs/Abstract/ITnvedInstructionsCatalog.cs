/*
 * Contract that returns TnvedInstructionsDto entries matching a customs procedure, mode code,
 * Latin country code, date and tnved code.
 */
using Cat.Desktop.SDK.Dtos.Special;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs.Abstract
{
    public interface ITnvedInstructionsCatalog
    {
        Task<IEnumerable<TnvedInstructionsDto>> GetInstructionsAsync(string customsProcedure, string customsModeCode, string countryCodeLat, DateTime date, string tnved);
    }
}
