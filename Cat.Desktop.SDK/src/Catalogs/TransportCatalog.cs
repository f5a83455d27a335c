/*
 * Returns the Transport table in full as TransportDto objects, with no caching between calls.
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
    internal class TransportCatalog : ICatalog<TransportDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public TransportCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<TransportDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // Each call re-queries the database; columns map onto TransportDto properties by
                // name, and unmatched columns are ignored.
                return await connection.QueryAsync<TransportDto>("SELECT * FROM Transport");
            }
        }
    }
}
