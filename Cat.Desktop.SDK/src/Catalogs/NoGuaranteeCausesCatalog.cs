/*
 * Exposes the NoGuaranteeCauses table through the generic catalog interface, returning every row
 * as NoGuaranteeCausesDto.
 */
using Cat.Desktop.SDK.Catalogs.Abstract;
using Cat.Desktop.SDK.Dtos;
using Dapper;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs
{
    internal class NoGuaranteeCausesCatalog : ICatalog<NoGuaranteeCausesDto>
    {
        /// <summary>
        /// Called once per GetAllAsync; each connection it yields is disposed by that call.
        /// </summary>
        private readonly Func<SqliteConnection> _getConnection;
        
        public NoGuaranteeCausesCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<NoGuaranteeCausesDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // An empty table gives an empty sequence, not null; SELECT * maps columns onto DTO
                // properties by matching names.
                return await connection.QueryAsync<NoGuaranteeCausesDto>("SELECT * FROM NoGuaranteeCauses");
            }
        }
    }
}
