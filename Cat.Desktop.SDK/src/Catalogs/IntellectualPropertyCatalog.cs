/*
 * Fetches all IntellectualProperty rows as IntellectualPropertyDto objects through Dapper; the
 * class keeps only the connection factory and creates a new connection for each GetAllAsync call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cat.Desktop.SDK.Catalogs.Abstract;
using Cat.Desktop.SDK.Dtos;
using Dapper;
using Microsoft.Data.Sqlite;

namespace Cat.Desktop.SDK.Catalogs
{
    internal class IntellectualPropertyCatalog : ICatalog<IntellectualPropertyDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public IntellectualPropertyCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        /// <inheritdoc cref="ICatalog{TEntity}.GetAllAsync" />
        public async Task<IEnumerable<IntellectualPropertyDto>> GetAllAsync()
        {
            using (var connection = _getConnection())
            {
                // No filter or ORDER BY is applied, so every row comes back in whatever order
                // SQLite returns it.
                return await connection.QueryAsync<IntellectualPropertyDto>(
                    "SELECT * FROM IntellectualProperty");
            }
        }
    }
}
