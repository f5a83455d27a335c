/*
 * Looks up instruction texts for one tnved code under a given country, customs procedure and mode,
 * valid on a date. A single Dapper query joins each information row through its section to the
 * section's countries and regimes, matches the code by prefix or range, and drops any row that an
 * exception entry also matches.
 */
using Cat.Desktop.SDK.Catalogs.Abstract;
using Cat.Desktop.SDK.Dtos.Special;
using Dapper;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Catalogs.Special
{
    internal class TnvedInstructionsCatalog : ITnvedInstructionsCatalog
    {
        private readonly Func<SqliteConnection> _getConnection;
        public TnvedInstructionsCatalog(Func<SqliteConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        public async Task<IEnumerable<TnvedInstructionsDto>> GetInstructionsAsync(string customsProcedure, string customsModeCode, string countryCodeLat, DateTime date, string tnved)
        {
            // With no EndCodeFull, matching is by prefix: BeginCode 8471 matches tnved 8471300000,
            // since its first four characters equal 8471. With EndCodeFull set, the comparison is
            // a text range: 8472100000 lies between 8471000000 and 8473999999. Exceptions use the
            // same rule, so an exception with BeginCode 84713 removes that information for
            // 8471300000. A NULL tnved matches nothing. There is no DISTINCT, so repeated matching
            // country or regime rows repeat the information row.
            var sql = @"SELECT 
                                i.IsWarning AS IsWarning,
                                i.Category AS Category,
                                i.Information AS Information
                               FROM TnvedInstructions_Informations AS i
                               JOIN TnvedInstructions_Sections as s ON i.SectionID = s.ID
                               JOIN TnvedInstructions_SectionCountries AS sc ON sc.SectionID = s.ID
                               JOIN TnvedInstructions_SectionRegimes AS sr ON sr.SectionID = s.ID
                               WHERE sc.CodeLat = @CountryCodeLat 
                                     AND sr.CustomsProcedure = @CustomsProcedure
                                     AND sr.CustomsModeCode = @CustomsModeCode
                                     AND @Date >= i.BeginDate
                                     AND (i.EndDate IS NULL OR @Date <= i.EndDate)
                                     AND ((i.EndCodeFull IS NULL AND substr(@Tnved,1,length(i.BeginCode)) = i.BeginCode) OR (i.EndCodeFull IS NOT NULL AND @Tnved >= i.BeginCode AND @Tnved <= i.EndCodeFull))
                                     AND NOT EXISTS(
                                                    SELECT ie.ID 
                                                    FROM TnvedInstructions_InformationExceptions AS ie 
                                                    WHERE ie.InformationID = i.ID
                                                    AND ((ie.EndCodeFull IS NULL AND substr(@Tnved,1,length(ie.BeginCode)) = ie.BeginCode) OR (ie.EndCodeFull IS NOT NULL AND @Tnved >= ie.BeginCode AND @Tnved <= ie.EndCodeFull))
                                                    ) 
                              ";
            using (var connection = _getConnection())
            {
                // Only the three aliased columns are selected, and they fill the
                // TnvedInstructionsDto properties of the same names.
                return await connection.QueryAsync<TnvedInstructionsDto>(sql, new { CustomsProcedure = customsProcedure, CustomsModeCode = customsModeCode, CountryCodeLat = countryCodeLat, Date = date, Tnved = tnved});
            }
        }
    }
}
