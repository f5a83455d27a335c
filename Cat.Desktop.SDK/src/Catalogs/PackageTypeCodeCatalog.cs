/*
 * Fetches every PackageTypeCode row as a PackageTypeCodeDto; each call gets its own connection
 * through the factory and releases it when the query finishes.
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
    internal class PackageTypeCodeCatalog : ICatalog<PackageTypeCodeDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public PackageTypeCodeCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<PackageTypeCodeDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // Dapper opens the connection if it is closed and buffers all rows before the
                // using block disposes it.
                return await connection.QueryAsync<PackageTypeCodeDto>("SELECT * FROM PackageTypeCode");
            }
        }
    }
}
