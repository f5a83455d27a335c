/*
 * Returns all rows of the MetodTS table mapped to MetodTSDto, using one connection from the
 * factory per call.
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
    internal class MetodTSCatalog : ICatalog<MetodTSDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public MetodTSCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<MetodTSDto>> GetAllAsync()
        {
            // The connection is disposed when the block ends, so the factory must hand out one
            // that this method may own and close.
            using (SqliteConnection connection = _getConnection())
            {
                return await connection.QueryAsync<MetodTSDto>("SELECT * FROM MetodTS");
            }
        }
    }
}
