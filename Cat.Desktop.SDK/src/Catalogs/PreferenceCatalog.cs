/*
 * Returns all rows of the Preferency table as PreferenceDto, using a connection from the factory
 * that is disposed after the query.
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
    internal class PreferenceCatalog : ICatalog<PreferenceDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public PreferenceCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<PreferenceDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // The table name in the query is Preferency; renaming the class or DTO does not
                // change which table is read.
                return await connection.QueryAsync<PreferenceDto>("SELECT * FROM Preferency");
            }
        }
    }
}
