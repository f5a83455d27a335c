/*
 * Reads the TransitMovementFeatures table whole into TransitMovementFeaturesDto objects, one query
 * and one connection per call.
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
    internal class TransitMovementFeaturesCatalog : ICatalog<TransitMovementFeaturesDto>
    {
        /// <summary>
        /// Invoked on each GetAllAsync; this class disposes whatever connection it returns.
        /// </summary>
        private readonly Func<SqliteConnection> _getConnection;

        public TransitMovementFeaturesCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<TransitMovementFeaturesDto>> GetAllAsync()
        {
            using (SqliteConnection connection = _getConnection())
            {
                // An empty table yields an empty sequence rather than null.
                return await connection.QueryAsync<TransitMovementFeaturesDto>("SELECT * FROM TransitMovementFeatures");
            }
        }
    }
}
