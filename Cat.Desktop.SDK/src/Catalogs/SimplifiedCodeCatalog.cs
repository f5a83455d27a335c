/*
 * Lists the whole SimplifiedCode table as SimplifiedCodeDto objects through a single Dapper query
 * per call.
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
    internal class SimplifiedCodeCatalog : ICatalog<SimplifiedCodeDto>
    {
        /// <summary>
        /// Supplies the connection for each query; since each returned connection is disposed,
        /// handing out a shared instance would close it for every other user.
        /// </summary>
        private readonly Func<SqliteConnection> _getConnection;

        public SimplifiedCodeCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<SimplifiedCodeDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                return await connection.QueryAsync<SimplifiedCodeDto>("SELECT * FROM SimplifiedCode");
            }
        }
    }
}
