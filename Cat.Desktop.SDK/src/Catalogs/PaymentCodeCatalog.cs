/*
 * Lists all PaymentCode rows as PaymentCodeDto; nothing is cached, so every call re-reads the
 * table through a new query.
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
    internal class PaymentCodeCatalog : ICatalog<PaymentCodeDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public PaymentCodeCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<PaymentCodeDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // Columns without a matching property are ignored by Dapper, and properties
                // without a column keep their default values.
                return await connection.QueryAsync<PaymentCodeDto>("SELECT * FROM PaymentCode");
            }
        }
    }
}
