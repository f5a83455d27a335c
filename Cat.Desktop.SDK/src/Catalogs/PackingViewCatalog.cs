/*
 * Returns the full PackingView table as PackingViewDto objects through one Dapper query per call.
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
    internal class PackingViewCatalog: ICatalog<PackingViewDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public PackingViewCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<PackingViewDto>> GetAllAsync()
        {
            // Disposing here ends the connection's use as soon as the buffered rows are read, so
            // no connection outlives the call.
            using (SqliteConnection connection = _getConnection())
            {
                return await connection.QueryAsync<PackingViewDto>("SELECT * FROM PackingView");
            }
        }
    }
}
