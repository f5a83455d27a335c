/*
 * Returns every PaymentKind row mapped to PaymentKindDto, using a connection obtained from the
 * injected factory and disposed at the end of the call.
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
    internal class PaymentKindCatalog : ICatalog<PaymentKindDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public PaymentKindCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<PaymentKindDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // There is no WHERE or ORDER BY, so all rows come back in the order SQLite returns
                // them.
                return await connection.QueryAsync<PaymentKindDto>("SELECT * FROM PaymentKind");
            }
        }
    }
}
