/*
 * Reads every ResolutionTS row into a ResolutionTSDto, asking the factory for a connection each
 * time GetAllAsync runs.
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
    internal class ResolutionTSCatalog : ICatalog<ResolutionTSDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public ResolutionTSCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<ResolutionTSDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // Dapper returns an empty sequence for an empty table, and buffers rows so they
                // survive the connection's disposal.
                return await connection.QueryAsync<ResolutionTSDto>("SELECT * FROM ResolutionTS");
            }
        }
    }
}
