/*
 * Fetches all TransportMarks rows as TransportMarksDto, asking the factory for a connection each
 * time and disposing it once the query returns.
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
    internal class TransportMarksCatalog : ICatalog<TransportMarksDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        public TransportMarksCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<TransportMarksDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // Rows are buffered by Dapper, so the sequence stays readable after the connection
                // closes.
                return await connection.QueryAsync<TransportMarksDto>("SELECT * FROM TransportMarks");
            }
        }
    }
}
