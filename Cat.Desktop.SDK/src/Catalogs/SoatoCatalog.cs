/*
 * Returns all Soato rows as SoatoDto, with a connection from the factory that is disposed once the
 * query finishes.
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
    internal class SoatoCatalog : ICatalog<SoatoDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public SoatoCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<SoatoDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // Rows come back unfiltered and unordered; columns map onto SoatoDto properties by
                // name.
                return await connection.QueryAsync<SoatoDto>("SELECT * FROM Soato");
            }
        }
    }
}
