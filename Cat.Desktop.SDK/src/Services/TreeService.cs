/*
 * Reads code rows from a local SQLite database through Dapper, opening a new read-only connection
 * for each call and keeping none between calls. Most queries keep rows whose StartDate to EndDate
 * window contains the given date, and a null EndDate leaves the window open. Each count method
 * uses the same filter as its list method, so the two agree for one date. Rows read from TnvedTree
 * pass through СatalogDencryptionHelper.Decrypt with the injected encryption service, while
 * TnvedDopCodes rows are returned as read.
 */
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Models;
using Dapper;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Services
{
    public class TreeService : BaseService, ITreeService
    {
        /// <summary>
        /// Handed to the decryption helper for every row read from TnvedTree.
        /// </summary>
        private readonly IEncryptionService _encryptionService;
        /// <summary>
        /// Combined with SqliteOpenMode.ReadOnly in GetConnectionString on every call, so no
        /// connection is held by the service.
        /// </summary>
        private readonly string _dataSource;
        public TreeService(string dataSource, IEncryptionService encryptionService)
            :base()
        {
            _encryptionService = encryptionService;
            _dataSource = dataSource;
        }

        public List<TnvedDescriptionDto> GetDescription(DateTime date, string tnved)
        {
            // A fresh connection is opened for each call. The using disposes it even when the
            // query throws, and the catch below only rethrows.
            using (SqliteConnection connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();

                try
                {
                    // LIKE lets the caller pass a pattern. "01%" matches every code starting with
                    // 01, while a value without % or _ matches only that code. Both window bounds
                    // are inclusive, and a null EndDate never closes the window.
                    var sql = $@"
                        SELECT
                            [TreeName],
                            [Name],
                            [CData]
                        FROM
                            [TnvedTree]
                        where
                            code like @tnved
                            and @date >= StartDate
                            and (
                                @date <= EndDate
                                or EndDate is null
                            )";

                    // Dapper binds the anonymous object's date and tnved to @date and @tnved.
                    // ToList runs the per-row decryption now, before the connection is disposed.
                    var query = connection
                        .Query<TnvedDescriptionDto>(sql, new { date, tnved })
                        .Select(p => СatalogDencryptionHelper.Decrypt<TnvedDescriptionDto>(p, _encryptionService))
                        .ToList();

                    return query;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Возвращает количество устаревших ТНВЭД
        /// </summary>
        /// <param name="date">Дата</param>
        /// <returns>Количество устаревших ТНВЭД</returns>
        public int GetExpiredCount(DateTime date)
        {
            using (SqliteConnection connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();

                try
                {
                    // A row counts as expired once its EndDate is on or before the date, and only
                    // rows with is10 = 1 are counted. Rows with a null EndDate never match,
                    // because a comparison with NULL is not true.
                    var count = connection
                            .ExecuteScalar<int>("select count([ID]) from [TnvedTree] where is10 = 1 and @date >= EndDate", new { date });

                    return count;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Возвращает список устаревших кодов ТНВЭД
        /// </summary>
        /// <param name="date">Дата</param>
        /// <returns>Список устаревших кодов ТНВЭД</returns>
        public List<ITnved> GetExpired(DateTime date)
        {
            // Uses the same filter as GetExpiredCount, so on unchanged data the list length
            // matches that count. Rows are sorted by Code.
            using (SqliteConnection connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();

                try
                {
                    // The aliases rename ID to Key and EdIzm to UnitId, because Dapper matches
                    // columns to TnvedDto properties by name.
                    var sql = $@"
                        select
                            [ID] as Key,
                            [Code],
                            [TreeName],
                            [Name],
                            [EdIzm] as UnitId,
                            [StartDate],
                            [EndDate],
                            [LangID],
                            [Is10],
                            [Parent],
                            [ViewOrder],
                            [CData]
                        from
                            [TnvedTree]
                        where
                            is10 = 1
                            and @date >= EndDate
                        order by
                            Code";

                    // Each row is decrypted and exposed as ITnved. ToList evaluates all of it
                    // before the connection closes.
                    var query = connection
                        .Query<TnvedDto>(sql, new { date })
                        .Select(p => СatalogDencryptionHelper.Decrypt<TnvedDto>(p, _encryptionService))
                        .ToList<ITnved>();

                    return query;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Возвращает количество ТНВЭД
        /// </summary>
        /// <param name="date">Дата</param>
        /// <returns>Количество ТНВЭД</returns>
        public int GetCount(DateTime date)
        {
            // A row whose EndDate equals the date is counted here and, if its is10 is 1, also by
            // GetExpiredCount, because both comparisons are inclusive.
            using (SqliteConnection connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();

                try
                {
                    // This returns the number of rows valid on date. When no rows match, the
                    // count is zero.
                    var count = connection
                        .ExecuteScalar<int>("select count([ID]) from [TnvedTree] where @date >= StartDate and (@date <= EndDate or EndDate is null)", new { date });

                    return count;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Возвращает список актуальных кодов ТНВЭД
        /// </summary>
        /// <param name="date">Дата</param>
        /// <returns>Список актуальных кодов ТНВЭД</returns>
        public List<ITnved> GetActual(DateTime date)
        {
            using (SqliteConnection connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();

                try
                {
                    // Uses the same window as GetCount, so the list matches that count for one
                    // date. Rows are sorted by Code.
                    var sql = $@"
                        select
                            [ID] as Key,
                            [Code],
                            [TreeName],
                            [Name],
                            [EdIzm] as UnitId,
                            [StartDate],
                            [EndDate],
                            [LangID],
                            [Is10],
                            [Parent],
                            [ViewOrder],
                            [CData]
                        from
                            [TnvedTree]
                        where
                            @date >= StartDate and (@date <= EndDate or EndDate is null)
                        order by
                            Code";

                    var query = connection
                        .Query<TnvedDto>(sql, new { date })
                        .Select(p => СatalogDencryptionHelper.Decrypt<TnvedDto>(p, _encryptionService))
                        .ToList<ITnved>();

                    return query;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Counts the TnvedDopCodes rows valid on the date, using the same filter as GetAdditional.
        /// </summary>
        public int GetAdditionalCount(DateTime date)
        {
            using (SqliteConnection connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();

                try
                {
                    // date() reduces StartDate to its day as YYYY-MM-DD text before the
                    // comparison, while EndDate is compared as stored. A null EndDate leaves the
                    // window open.
                    var count = connection
                        .ExecuteScalar<int>(@"
select
    count([ID])
from
    [TnvedDopCodes]
where
    @date >= date([StartDate])
    and (
        EndDate is null
        or @date <= EndDate)", new { date });

                    return count;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Sorting by Tnved and then ID keeps the entries of one code together. Unlike the
        /// TnvedTree reads, no decryption is applied.
        /// </summary>
        public List<TnvedAdditionalCodes> GetAdditional(DateTime date)
        {
            using (SqliteConnection connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();

                try
                {
                    var sql = $@"
select
    [Tnved],
    [ID],
    [ParentID],
    [Code],
    [Name],
    [StartDate],
    [EndDate]
from
    [TnvedDopCodes]
where
    @date >= date([StartDate])
    and (EndDate is null or @date <= EndDate)
order by
    [Tnved],
    [ID] ";

                    var query = connection
                        .Query<TnvedAdditionalCodes>(sql, new { date }).ToList();

                    return query;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads every TnvedTree row with no date filter and no ORDER BY, so the row order is
        /// whatever SQLite returns.
        /// </summary>
        public async Task<List<ITnved>> GetFlatTree()
        {
            using (SqliteConnection connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();
                // Awaiting inside the using keeps the connection open until the rows arrive. Open
                // above runs synchronously.
                var query = await connection.QueryAsync<TnvedDto>(@"
                        select
                            [ID] as Key,
                            [Code],
                            [TreeName],
                            [Name],
                            [EdIzm] AS UnitId,
                            [StartDate],
                            [EndDate],
                            [LangID],
                            [Is10],
                            [Parent],
                            [ViewOrder],
                            [CData]
                        from
                            [TnvedTree]");

                // Each row is decrypted as in the other tree reads and returned as ITnved.
                return query
                        .Select(p => СatalogDencryptionHelper.Decrypt<TnvedDto>(p, _encryptionService))
                        .ToList<ITnved>();
            }
        }
    }
}
