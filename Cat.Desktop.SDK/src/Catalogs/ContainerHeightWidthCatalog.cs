/*
 * Loads the whole ContainerHeightWidth table as ContainerHeightWidthDto objects, taking a new
 * connection from the injected factory on every call.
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
    internal class ContainerHeightWidthCatalog : ICatalog<ContainerHeightWidthDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public ContainerHeightWidthCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<ContainerHeightWidthDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // Dapper buffers rows by default, so the list is complete before the using block
                // disposes the connection.
                return await connection.QueryAsync<ContainerHeightWidthDto>("SELECT * FROM ContainerHeightWidth");
            }
        }
    }
}
