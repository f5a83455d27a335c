/*
 * Lists all TransitType rows as TransitTypeDto through Dapper, getting a connection from the
 * factory per call and disposing it afterwards.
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
    internal class TransitTypeCatalog : ICatalog<TransitTypeDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public TransitTypeCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<TransitTypeDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // No filter or ordering is applied; any sorting is left to the caller.
                return await connection.QueryAsync<TransitTypeDto>("SELECT * FROM TransitType");
            }
        }
    }
}
