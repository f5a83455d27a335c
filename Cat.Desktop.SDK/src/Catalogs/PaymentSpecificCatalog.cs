/*
 * Loads all PaymentSpecific rows as PaymentSpecificDto through Dapper; the class holds no state
 * beyond the connection factory.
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
    internal class PaymentSpecificCatalog : ICatalog<PaymentSpecificDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public PaymentSpecificCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<PaymentSpecificDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // The await stays inside the using block so the connection is disposed only after
                // the query has completed.
                return await connection.QueryAsync<PaymentSpecificDto>("SELECT * FROM PaymentSpecific");
            }
        }
    }
}
