/*
 * Returns KZNTMTAR rows valid on a date whose HS_COD code shares a prefix with g33, each joined to
 * its KZNTMTAB and KZNTMCAT row. Dapper splits each result row into a three-part tuple.
 */
using Cat.Desktop.SDK.Catalogs.Abstract;
using Cat.Desktop.SDK.Dtos;
using Dapper;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs.Special
{
    internal class KzntmComplexCatalog : IKzntmComplexCatalog
    {
        private readonly Func<SqliteConnection> _getConnection;
        public KzntmComplexCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<(KZNTMTARDto, KZNTMTABDto, KZNTMCATDto)>> GetFilteredData(string g33, DateTime date)
        {
            using (var connection = _getConnection())
            {
                // Either code may be the prefix of the other, so HS_COD 8471 fits both g33
                // 84713000 and g33 84. Rows whose FLG_REM is NULL are excluded along with rows
                // where it is 1.
                var sql = @"
SELECT 
    tar.*, tab.*, cat.*
FROM 
    KZNTMTAR as tar
INNER JOIN 
    KZNTMTAB tab on tab.NTM_COD = tar.NTM_COD
INNER JOIN 
    KZNTMCAT cat on cat.NTM_CAT = tar.NTM_CAT
WHERE 
    tar.VALID_FROM <= @Date AND 
    (tar.VALID_TO IS NULL OR tar.VALID_TO >= @Date) AND
    (@G33 LIKE tar.HS_COD || '%' OR tar.HS_COD LIKE @G33 || '%') AND
    tab.FLG_REM <> 1
";
                // The split columns only work while the select keeps the order tar, tab, cat.
                return await connection.QueryAsync<KZNTMTARDto, KZNTMTABDto, KZNTMCATDto, (KZNTMTARDto, KZNTMTABDto, KZNTMCATDto)>(sql, (tar, tab, cat) => (tar, tab, cat), new { G33 = g33, Date = date }, splitOn: "NTM_COD,NTM_CAT");
            }
        }
    }
}
