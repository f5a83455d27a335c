/*
 * Reads CustomsK rows either all at once or as the subset whose IDs are absent from a caller-given
 * Guid list. The subset path writes the given IDs into a scratch ExistCustomsKIds table inside a
 * transaction, runs an anti-join against CustomsK, then commits; any failure rolls back and
 * rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cat.Desktop.SDK.Catalogs.Abstract;
using Cat.Desktop.SDK.Dtos.Special;
using Cat.Desktop.SDK.Helpers;
using Dapper;
using Microsoft.Data.Sqlite;

namespace Cat.Desktop.SDK.Catalogs.Special
{
    internal class CustomsKCatalog : ICustomsKCatalog
    {
        private const string SQL_SELECT_ALL = "SELECT * FROM CustomsK";

        /// <summary>
        /// Dropping first means each call starts with an empty ids table, so IDs from an earlier
        /// call never filter this one.
        /// </summary>
        private const string SQL_DROP_AND_CREATE_EXISTIDS_TABLE = @"DROP TABLE IF EXISTS ExistCustomsKIds;
                                                  CREATE TABLE ExistCustomsKIds (Id TEXT COLLATE NOCASE NOT NULL PRIMARY KEY);";

        private const string SQL_INSERT_EXISTIDS_TABLE = @"INSERT INTO ExistCustomsKIds (Id) VALUES (@Id)";

        /// <summary>
        /// Keeps only CustomsK rows with no matching ExistCustomsKIds entry; for ids {A} and rows
        /// A, B the result is B alone.
        /// </summary>
        private const string SQL_SELECT_TO_COMPLETE = @"
                                              SELECT * FROM CustomsK AS ck
                                              LEFT JOIN ExistCustomsKIds AS ex ON ck.ID = ex.Id
                                              WHERE ex.Id IS NULL
                                            ";

        private readonly Func<SqliteConnection> _getConnection;

        /// <summary>
        /// Create instance of <see cref="CustomsKCatalog"/>.
        /// </summary>
        /// <param name="getConnection">Function that provide db connection object.</param>
        public CustomsKCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<CustomsKDto>> GetAllAsync()
        {
            using (var connection = _getConnection())
            {
                return await connection.QueryAsync<CustomsKDto>(SQL_SELECT_ALL);
            }
        }

        public async Task<IEnumerable<CustomsKDto>> GetToCompleteAsync(IEnumerable<Guid> existCustomsKIds)
        {
            using (var dbWrapper = new InMemoryDbWrapper(_getConnection().ConnectionString))
            {
                dbWrapper.BeginTransaction();
                try
                {
                    await dbWrapper.ExecuteInMemoryAsync(SQL_DROP_AND_CREATE_EXISTIDS_TABLE, null);
                    // Guids become their default lowercase hyphenated text, so they match only
                    // CustomsK IDs stored in that form; a repeated Guid breaks the primary key and
                    // sends control to the rollback.
                    await dbWrapper.ExecuteInMemoryAsync(SQL_INSERT_EXISTIDS_TABLE,
                        existCustomsKIds.Select(x => new { Id = x.ToString() }));

                    // Runs after the ids are inserted, since the join reads them; an empty id list
                    // leaves the table empty, so every row is returned.
                    var result = dbWrapper.QueryMainDb<CustomsKDto>(SQL_SELECT_TO_COMPLETE, null);
                    dbWrapper.CommitTransaction();

                    return result;
                }
                catch (Exception)
                {
                    dbWrapper.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
