/*
 * Loads the UnitsEEC table as UnitsEECDto objects, using a connection from the injected factory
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
    internal class UnitsECCCatalog : ICatalog<UnitsEECDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public UnitsECCCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<UnitsEECDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // The query names the UnitsEEC table directly, so the class name plays no part in
                // which table is read.
                return await connection.QueryAsync<UnitsEECDto>("SELECT * FROM UnitsEEC");
            }
        }
    }
}
