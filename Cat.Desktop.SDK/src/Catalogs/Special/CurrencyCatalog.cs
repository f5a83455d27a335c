/*
 * Reads currencies from the Currency table in two views, both sorted by ViewOrder: every row, or
 * only rows not flagged as deleted. Each method gets its own connection from the injected factory
 * and disposes it after the buffered Dapper query.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cat.Desktop.SDK.Catalogs.Abstract;
using Cat.Desktop.SDK.Dtos.Special;
using Dapper;
using Microsoft.Data.Sqlite;

namespace Cat.Desktop.SDK.Catalogs.Special
{
    internal class CurrencyCatalog : ICurrencyCatalog
    {
        private const string SQL_SELECT_ORDERED_BY_VIEWORDER = "SELECT * FROM Currency ORDER BY ViewOrder";
        /// <summary>
        /// IsDeleted &lt;&gt; 1 is NULL when IsDeleted is NULL, so such rows are dropped too; only
        /// rows with a non-null value other than 1 remain.
        /// </summary>
        private const string SQL_SELECT_WHERE_NOT_DELETED_ORDERED_BY_VIEWORDER = "SELECT * FROM Currency WHERE IsDeleted <> 1 ORDER BY ViewOrder";

        private readonly Func<SqliteConnection> _getConnection;

        /// <summary>
        /// Create instance of <see cref="CurrencyCatalog"/>.
        /// </summary>
        /// <param name="getConnection">Function that provide db connection object.</param>
        public CurrencyCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        /// <summary>
        /// Includes rows flagged as deleted, still in ViewOrder order.
        /// </summary>
        public async Task<IEnumerable<CurrencyDto>> GetAllAsync()
        {
            using (var connection = _getConnection())
            {
                return await connection.QueryAsync<CurrencyDto>(SQL_SELECT_ORDERED_BY_VIEWORDER);
            }
        }

        public async Task<IEnumerable<CurrencyDto>> GetNotDeletedAsync()
        {
            using (var connection = _getConnection())
            {
                return await connection.QueryAsync<CurrencyDto>(SQL_SELECT_WHERE_NOT_DELETED_ORDERED_BY_VIEWORDER);
            }
        }
    }
}
