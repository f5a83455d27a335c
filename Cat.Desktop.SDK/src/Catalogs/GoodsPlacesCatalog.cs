/*
 * Loads the full GoodsPlaces table as GoodsPlacesDto objects using Dapper and one short-lived
 * connection per call, taken from the factory given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cat.Desktop.SDK.Catalogs.Abstract;
using Cat.Desktop.SDK.Dtos;
using Dapper;
using Microsoft.Data.Sqlite;

namespace Cat.Desktop.SDK.Catalogs
{
    internal class GoodsPlacesCatalog : ICatalog<GoodsPlacesDto>
    {
        private readonly Func<SqliteConnection> _getConnection;

        /// <summary>
        /// The factory is stored as given and is first invoked in GetAllAsync, not here.
        /// </summary>
        public GoodsPlacesCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        /// <inheritdoc cref="ICatalog{TEntity}.GetAllAsync" />
        public async Task<IEnumerable<GoodsPlacesDto>> GetAllAsync()
        {
            using (var connection = _getConnection())
            {
                return await connection.QueryAsync<GoodsPlacesDto>(
                    "SELECT * FROM GoodsPlaces");
            }
        }
    }
}
