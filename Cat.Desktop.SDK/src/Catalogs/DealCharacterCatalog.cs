/*
 * Returns every DealCharacter table row as a DealCharacterDto, with Dapper filling properties by
 * column name, on a fresh connection from the stored factory for each call.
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
    internal class DealCharacterCatalog : ICatalog<DealCharacterDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public DealCharacterCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        /// <inheritdoc cref="ICatalog{TEntity}.GetAllAsync" />
        public async Task<IEnumerable<DealCharacterDto>> GetAllAsync()
        {
            using (var connection = _getConnection())
            {
                // Dapper buffers the rows by default, so the list is complete before the using
                // block disposes the connection.
                return await connection.QueryAsync<DealCharacterDto>(
                    "SELECT * FROM DealCharacter");
            }
        }
    }
}
