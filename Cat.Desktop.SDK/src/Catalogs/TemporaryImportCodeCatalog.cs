/*
 * Returns every TemporaryImportCode row as a TemporaryImportCodeDto, using a connection from the
 * injected factory that is disposed when the call ends.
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
    internal class TemporaryImportCodeCatalog : ICatalog<TemporaryImportCodeDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public TemporaryImportCodeCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<TemporaryImportCodeDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // Awaiting inside the using keeps the connection alive until Dapper has buffered
                // all rows.
                return await connection.QueryAsync<TemporaryImportCodeDto>("SELECT * FROM TemporaryImportCode");
            }
        }
    }
}
