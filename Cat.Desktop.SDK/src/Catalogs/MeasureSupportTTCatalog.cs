/*
 * Loads the whole MeasureSupportTT table as MeasureSupportTTDto objects, asking the injected
 * factory for a connection on each call and disposing it afterwards.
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
    internal class MeasureSupportTTCatalog : ICatalog<MeasureSupportTTDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public MeasureSupportTTCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<MeasureSupportTTDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // Dapper buffers results by default, so every row is read before the connection is
                // disposed; columns map to properties by name.
                return await connection.QueryAsync<MeasureSupportTTDto>("SELECT * FROM MeasureSupportTT");
            }
        }
    }
}
