/*
 * Reads DocumentCode rows from SQLite with Dapper, either all of them or only those whose ID is
 * not among caller-supplied Guids. The filtered path stores the Guids as text in a temporary table
 * inside a wrapper transaction, then selects DocumentCode rows with no matching entry. The
 * transaction commits before the rows are returned, and any failure rolls back and is rethrown.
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
    internal class DocumentCodeCatalog : IDocumentCodeCatalog
    {
        /// <summary>
        /// Called per operation; GetAllAsync disposes the connection it gets, and
        /// GetToCompleteAsync takes only its connection string.
        /// </summary>
        private readonly Func<SqliteConnection> _getConnection;
        public DocumentCodeCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<DocumentCodeDto>> GetAllAsync()
        {
            using (var connection = _getConnection())
            {
                // Dapper buffers by default, so the full result exists before disposal.
                return await connection.QueryAsync<DocumentCodeDto>("SELECT * FROM DocumentCode");
            }
        }

        public async Task<IEnumerable<DocumentCodeDto>> GetToCompleteAsync(IEnumerable<Guid> existDocumentCodeIds)
        {
            using (var wrapper = new InMemoryDbWrapper(_getConnection().ConnectionString))
            {
                wrapper.BeginTransaction();

                try
                {
                    // The drop clears any table left from a previous call, so the Id list starts
                    // empty each time.
                    var firstSql = @"DROP TABLE IF EXISTS ExistDocumentCodeIds;
                                                  CREATE TEMP TABLE ExistDocumentCodeIds (Id TEXT COLLATE NOCASE NOT NULL PRIMARY KEY);";
                    await wrapper.ExecuteInMemoryAsync(firstSql, null);

                    var secondSql = @"INSERT INTO ExistDocumentCodeIds (Id) VALUES (@Id)";
                    // Guid.ToString() yields the 36-character hyphenated lower-case form, and this
                    // text is what is compared with DocumentCode.ID; a repeated Guid violates the
                    // primary key and rolls the transaction back.
                    await wrapper.ExecuteInMemoryAsync(secondSql, existDocumentCodeIds.Select(x => new { Id = x.ToString() }));

                    // Rows whose ID has no partner in the temp table survive, so passing no Guids
                    // returns the whole table.
                    var resSql = @"
                                              SELECT * FROM DocumentCode AS dc
                                              LEFT JOIN ExistDocumentCodeIds AS ex ON dc.ID = ex.Id
                                              WHERE ex.Id IS NULL
                                            ";
                    var res = wrapper.QueryMainDb<DocumentCodeDto>(resSql);

                    wrapper.CommitTransaction();

                    return res;
                }
                catch (Exception)
                {
                    // A null existDocumentCodeIds also arrives here, since Select throws inside
                    // the try.
                    wrapper.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
