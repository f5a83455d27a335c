/*
 * Returns the full UnitsEECCategories table as UnitsEECCategoriesDto items, one connection from
 * the factory per call.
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
    internal class UnitsEECCategoriesCatalog : ICatalog<UnitsEECCategoriesDto>
    {
        /// <summary>
        /// Each connection this returns is owned and disposed by GetAllAsync.
        /// </summary>
        private readonly Func<SqliteConnection> _getConnection;
        
        public UnitsEECCategoriesCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<UnitsEECCategoriesDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // The read is buffered with no filter or order; an empty table gives an empty
                // sequence.
                return await connection.QueryAsync<UnitsEECCategoriesDto>("SELECT * FROM UnitsEECCategories");
            }
        }
    }
}
