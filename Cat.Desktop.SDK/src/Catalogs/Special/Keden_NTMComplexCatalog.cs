/*
 * Returns KEDEN_NTMTAR rows valid on a date whose HS_COD code overlaps a g33 code by prefix, each
 * paired with its KEDEN_NTMTAB and KEDEN_NTMCAT row. One query builds the rows, and Dapper
 * multi-mapping splits each row into a tuple.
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
    public class Keden_NTMComplexCatalog : IKedenNTMComplexCatalog
    {
        private readonly Func<SqliteConnection> _getConnection;
        public Keden_NTMComplexCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<(KEDEN_NTMTARDto, KEDEN_NTMTABDto, KEDEN_NTMCATDto)>> GetFilteredData(string g33, DateTime date)
        {
            using (var connection = _getConnection())
            {
                // Prefix match runs both ways: g33 8471300000 matches HS_COD 8471, and g33 84
                // matches HS_COD 8471. A NULL FLG_REM also drops the row, because NULL <> 1 is not
                // true. Microsoft.Data.Sqlite binds a DateTime as text, so the date comparisons
                // are text comparisons.
                var sql = @"
SELECT 
    tar.*, tab.*, cat.*
FROM 
    KEDEN_NTMTAR as tar
INNER JOIN 
    KEDEN_NTMTAB tab on tab.NTM_COD = tar.NTM_COD
INNER JOIN 
    KEDEN_NTMCAT cat on cat.NTM_CAT = tar.NTM_CAT
WHERE 
    tar.VALID_FROM <= @Date AND 
    (tar.VALID_TO IS NULL OR tar.VALID_TO >= @Date) AND
    (@G33 LIKE tar.HS_COD || '%' OR tar.HS_COD LIKE @G33 || '%') AND
    tab.FLG_REM <> 1
";
                // splitOn marks where the tab and cat column groups begin, so the select list must
                // keep the order tar, tab, cat.
                return await connection.QueryAsync<KEDEN_NTMTARDto, KEDEN_NTMTABDto, KEDEN_NTMCATDto, (KEDEN_NTMTARDto, KEDEN_NTMTABDto, KEDEN_NTMCATDto)>(sql, (tar, tab, cat) => (tar, tab, cat), new { G33 = g33, Date = date }, splitOn: "NTM_COD,NTM_CAT");
            }
        }
    }
}
