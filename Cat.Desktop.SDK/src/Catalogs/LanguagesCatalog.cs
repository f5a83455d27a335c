/*
 * Reads all Languages rows as LanguagesDto objects via Dapper, on a fresh connection per call
 * obtained from the factory passed to the constructor.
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
    internal class LanguagesCatalog : ICatalog<LanguagesDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public LanguagesCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        /// <inheritdoc cref="ICatalog{TEntity}.GetAllAsync" />
        public async Task<IEnumerable<LanguagesDto>> GetAllAsync()
        {
            using (var connection = _getConnection())
            {
                // An empty Languages table gives an empty sequence, and a failed query propagates
                // its exception after the connection is disposed.
                return await connection.QueryAsync<LanguagesDto>(
                    "SELECT * FROM Languages");
            }
        }
    }
}
