/*
 * Loads every KategoryBeforeSubmission row into KategoryBeforeSubmissionDto objects with Dapper,
 * pairing each call with its own connection from the injected factory and disposing it afterwards.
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
    internal class KategoryBeforeSubmissionCatalog : ICatalog<KategoryBeforeSubmissionDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public KategoryBeforeSubmissionCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        /// <inheritdoc cref="ICatalog{TEntity}.GetAllAsync" />
        public async Task<IEnumerable<KategoryBeforeSubmissionDto>> GetAllAsync()
        {
            // Because the connection is disposed here, the factory must not return one shared with
            // other callers.
            using (var connection = _getConnection())
            {
                return await connection.QueryAsync<KategoryBeforeSubmissionDto>(
                    "SELECT * FROM KategoryBeforeSubmission");
            }
        }
    }
}
