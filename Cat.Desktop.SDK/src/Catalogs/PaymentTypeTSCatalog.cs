/*
 * Fetches the PaymentTypeTS table in full as PaymentTypeTSDto objects, one connection per call
 * from the factory.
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
    internal class PaymentTypeTSCatalog : ICatalog<PaymentTypeTSDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public PaymentTypeTSCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<PaymentTypeTSDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // Any SQLite error, such as a missing table, surfaces as an exception from the
                // returned task after the connection is disposed.
                return await connection.QueryAsync<PaymentTypeTSDto>("SELECT * FROM PaymentTypeTS");
            }
        }
    }
}
