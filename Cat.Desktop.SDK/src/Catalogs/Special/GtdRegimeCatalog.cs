/*
 * Reads GtdRegime rows from SQLite with Dapper, either the whole table or only rows whose ID the
 * caller does not already hold. For the filtered read, the caller's Guids are written as text into
 * a temporary table under a wrapper transaction, and GtdRegime is anti-joined against that table.
 * The transaction commits before the result is returned; any failure rolls it back and is
 * rethrown.
 */
using Cat.Desktop.SDK.Catalogs.Abstract;
using Cat.Desktop.SDK.Dtos.Special;
using Cat.Desktop.SDK.Helpers;
using Dapper;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs.Special
{
    internal class GtdRegimeCatalog : IGtdRegimeCatalog
    {
        /// <summary>
        /// Invoked once per call: GetAllAsync disposes what it gets, and GetToCompleteAsync uses
        /// only the connection string.
        /// </summary>
        private readonly Func<SqliteConnection> _getConnection;
        public GtdRegimeCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<GtdRegimeDto>> GetAllAsync()
        {
            using (var connection = _getConnection())
            {
                // Dapper's default buffering reads all rows before the connection closes.
                return await connection.QueryAsync<GtdRegimeDto>("SELECT * FROM GtdRegime");
            }
        }

        public async Task<IEnumerable<GtdRegimeDto>> GetToCompleteAsync(IEnumerable<Guid> existGtdRegimeIds)
        {
            using (var wrapper = new InMemoryDbWrapper(_getConnection().ConnectionString))
            {
                wrapper.BeginTransaction();

                try
                {
                    // Dropping first means each call starts with an empty Id table.
                    var firstSql = @"DROP TABLE IF EXISTS ExistGtdRegimeIds;
                                                  CREATE TEMP TABLE ExistGtdRegimeIds (Id TEXT COLLATE NOCASE NOT NULL PRIMARY KEY);";
                    await wrapper.ExecuteInMemoryAsync(firstSql, null);

                    var secondSql = @"INSERT INTO ExistGtdRegimeIds (Id) VALUES (@Id)";
                    // Guids become 36-character hyphenated lower-case text to compare with
                    // GtdRegime.ID; a duplicate Guid breaks the primary key and sends control to
                    // the rollback.
                    await wrapper.ExecuteInMemoryAsync(secondSql, existGtdRegimeIds.Select(x => new { Id = x.ToString() }));

                    // Only unmatched GtdRegime rows remain: for ids P and Q over rows P, Q and R,
                    // the result is R alone.
                    var resSql = @"
                                              SELECT * FROM GtdRegime AS gr
                                              LEFT JOIN ExistGtdRegimeIds AS ex ON gr.ID = ex.Id
                                              WHERE ex.Id IS NULL
                                            ";
                    var res = wrapper.QueryMainDb<GtdRegimeDto>(resSql);

                    wrapper.CommitTransaction();

                    return res;
                }
                catch (Exception)
                {
                    // A null existGtdRegimeIds also lands here, since Select throws inside the
                    // try.
                    wrapper.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
