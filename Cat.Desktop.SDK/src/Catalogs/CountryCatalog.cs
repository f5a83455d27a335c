/*
 * Loads all rows of the Country table as CountryDto objects via Dapper, using a new connection
 * from the injected factory on each call.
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
    internal class CountryCatalog : ICatalog<CountryDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public CountryCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        /// <inheritdoc cref="ICatalog{TEntity}.GetAllAsync" />
        public async Task<IEnumerable<CountryDto>> GetAllAsync()
        {
            // This connection is disposed after the query, so the factory must return one that
            // nothing else still uses.
            using (var connection = _getConnection())
            {
                return await connection.QueryAsync<CountryDto>(
                    "SELECT * FROM Country");
            }
        }
    }
}
