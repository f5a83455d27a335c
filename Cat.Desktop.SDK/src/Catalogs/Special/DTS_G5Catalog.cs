/*
 * Reads DTS_G5 rows from SQLite with Dapper, either all of them or only those whose Code is
 * missing from a caller-supplied list. The filtered path writes the codes into a temporary table
 * within a wrapper transaction, selects DTS_G5 rows that have no match there, and commits; any
 * exception rolls back and is rethrown unchanged.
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
    internal class DTS_G5Catalog : IDTS_G5Catalog
    {
        /// <summary>
        /// Each method asks this factory for a connection: GetAllAsync disposes it, and
        /// GetToCompleteAsync uses only its connection string.
        /// </summary>
        private readonly Func<SqliteConnection> _getConnection;
        public DTS_G5Catalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<DTS_G5Dto>> GetAllAsync()
        {
            using (var connection = _getConnection())
            {
                // Dapper's default buffering loads all rows before the connection is disposed.
                return await connection.QueryAsync<DTS_G5Dto>("SELECT * FROM DTS_G5");
            }
        }

        public async Task<IEnumerable<DTS_G5Dto>> GetToCompleteAsync(IEnumerable<string> existCodes)
        {
            using (var wrapper = new InMemoryDbWrapper(_getConnection().ConnectionString))
            {
                wrapper.BeginTransaction();

                try
                {
                    // Dropping the table first clears codes left from an earlier call.
                    var firstSql = @"DROP TABLE IF EXISTS ExistDTS_G5Codes;
                                                  CREATE TEMP TABLE ExistDTS_G5Codes (Code TEXT COLLATE NOCASE NOT NULL PRIMARY KEY);";
                    await wrapper.ExecuteInMemoryAsync(firstSql, null);

                    var secondSql = @"INSERT INTO ExistDTS_G5Codes (Code) VALUES (@Code)";
                    // The NOCASE primary key rejects repeated codes, including case variants, and
                    // the resulting error triggers the rollback path.
                    await wrapper.ExecuteInMemoryAsync(secondSql, existCodes.Select(x => new { Code = x }));

                    // With existing codes X and Y and table codes X, Y and Z, only Z comes back;
                    // if existCodes is empty, every row does.
                    var resSql = @"
                                              SELECT * FROM DTS_G5 AS g5
                                              LEFT JOIN ExistDTS_G5Codes AS ex ON g5.Code = ex.Code
                                              WHERE ex.Code IS NULL
                                            ";
                    var res = wrapper.QueryMainDb<DTS_G5Dto>(resSql);

                    wrapper.CommitTransaction();

                    return res;
                }
                catch (Exception)
                {
                    // Reached as well when existCodes is null, because Select throws inside the
                    // try.
                    wrapper.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
