/*
 * Reads the PaymentGuaranteeMethods table whole and returns it as PaymentGuaranteeMethodsDto
 * items, one query per call.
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
    internal class PaymentGuaranteeMethodsCatalog : ICatalog<PaymentGuaranteeMethodsDto>
    {
        /// <summary>
        /// Source of connections; the catalog takes ownership of each one returned and disposes it
        /// after its query.
        /// </summary>
        private readonly Func<SqliteConnection> _getConnection;
        
        public PaymentGuaranteeMethodsCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<PaymentGuaranteeMethodsDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // Results are buffered, so nothing is read lazily after disposal.
                return await connection.QueryAsync<PaymentGuaranteeMethodsDto>("SELECT * FROM PaymentGuaranteeMethods");
            }
        }
    }
}
