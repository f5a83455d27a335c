/*
 * Reads the MovementType table in full and returns its rows as MovementTypeDto, with no filter or
 * ordering, so row order is whatever SQLite yields.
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
    internal class MovementTypeCatalog : ICatalog<MovementTypeDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public MovementTypeCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<MovementTypeDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // The Dapper query is buffered, so the rows are materialized before disposal and
                // callers can enumerate them after the method returns.
                return await connection.QueryAsync<MovementTypeDto>("SELECT * FROM MovementType");
            }
        }
    }
}
