using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Models;
using Dapper;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Cat.Desktop.SDK.Services;

public class MNRService : BaseService, IMNRService
{
    private readonly ITnvedCodeObfuscationService _obfuscationService;
    private readonly string _dataSource;

    public MNRService(string dataSource, ITnvedCodeObfuscationService obfuscationService)
    {
        _obfuscationService = obfuscationService;
        _dataSource = dataSource;
    }

    /// <summary>
    /// Returns rows whose trimmed GroupCode is a prefix of tnved and that are in force on date for
    /// one direction, ordered by act start date, then by act ID descending.
    /// </summary>
    public List<MnrNotTariffViewDto> GetNotTariffView(DateTime date, string tnved, int direction, string regime,
        bool allRegimes)
    {
        // Null, empty or whitespace codes return an empty list before any connection opens.
        if (string.IsNullOrWhiteSpace(tnved))
            return [];

        // The prefix test compares against stored GroupCode values, so the input is converted to
        // the same form first.
        tnved = _obfuscationService.Obfuscate(tnved);

        using (var cn = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
        {
            cn.Open();
            try
            {
                // On stored values, GroupCode '0101  ' gives the pattern '0101%', which matches
                // tnved '0101210000'; a % or _ inside GroupCode acts as a wildcard. A null start
                // or end date leaves that side open, and only acts with no CountryId or the fixed
                // one pass. Unless @allRegimes is 1, a row with Regime = 1 is kept only if its
                // Regimes text contains @regime, as '40' is contained in '10,40'; a null Regimes
                // then drops the row.
                const string sql = @"
SELECT
    Codes.ID AS CodesID,
    Codes.DocId,
    Codes.GroupCode,
    Codes.IsException,
    Codes.Comment AS CodeComment,
    [Document].DocName AS [Document],
    [Document].comment AS DocComment,
    Codes.StartDate,
    Codes.EndDate,
    Codes.Regime,
    Codes.Regimes,
    Doc.ID,
    Doc.Name AS NormAct,
    Doc.Nomer AS ActNomer,
    Doc.StartDate AS ActDate,
    Doc.Description AS ActDescr,
    Doc.EndDate AS ActEndDate,
    Codes.Dir,
    Doc.CountryId
FROM
    MNRDocsTnvedCode AS Codes
INNER JOIN 
    MNRNormAct AS Doc ON Codes.DocId = Doc.ID AND Codes.Dir = Doc.Dir
INNER JOIN 
    MNRDocument AS [Document] ON Codes.DocumentId = [Document].id
WHERE
    @tnved like RTrim(Codes.GroupCode) || '%'
    and (Codes.StartDate is null or Codes.StartDate <= @date)
    and (Codes.EndDate is null or Codes.EndDate >= @date)
    and (Doc.EndDate is null or Doc.EndDate >= @date)
    and Codes.Dir = @dir
    and (Doc.CountryId is null or Doc.CountryId = 'CB260BDC-9CC0-46CC-87B6-756EC8FC43F9')
     AND (
        @allRegimes = 1
        OR (
            Codes.Regime IS NULL
            OR Codes.Regime <> 1
            OR (Codes.Regimes IS NOT NULL AND Codes.Regimes LIKE '%' || @regime || '%')
        )
    )
ORDER BY
    Doc.StartDate,
    Doc.ID desc";

                // Dapper fills MnrNotTariffViewDto by column name, hence aliases such as CodesID
                // and NormAct. Direction 1 is sent as Dir 0 and any other value as Dir 1, and
                // allRegimes is bound as 1 or 0.
                var result = cn.Query<MnrNotTariffViewDto>(sql, new
                    {
                        date,
                        tnved,
                        dir = direction == 1 ? 0 : 1, //Предопределенные коды для прямого и обратного направелний. 
                        regime,
                        allRegimes
                    })
                    .ToList();

                result.ForEach(p => p.GroupCode = _obfuscationService.Deobfuscate(p.GroupCode));

                return result;
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Returns the GroupCode and IsException rows of one fixed document that are in force on date,
    /// treating null dates as open-ended.
    /// </summary>
    public List<MnrCodeExceptionsDto> GetCodeExceptions(DateTime date)
    {
        using (var cn = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
        {
            cn.Open();
            try
            {
                const string sql = @"
select
    GroupCode,
    IsException
from
    [MNRDocsTnvedCode]
where
    DocumentId = 'D1993F96-BF4C-4C62-A065-FC464BF0F42D'
    and (StartDate is null or StartDate <= @date)
    and (EndDate is null or EndDate >= @date)";

                var result = cn.Query<MnrCodeExceptionsDto>(sql, new { date }).ToList();

                result.ForEach(p => p.GroupCode = _obfuscationService.Deobfuscate(p.GroupCode));

                return result;
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Returns GroupCode and EndDate for the rows of two fixed documents; there is no date filter,
    /// so expired rows come back along with their EndDate.
    /// </summary>
    public List<MnrGoodsRopDto> GetGoodsRop()
    {
        using (var cn = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
        {
            cn.Open();
            try
            {
                const string sql = @"
select
    GroupCode,
    EndDate
from
    MNRDocsTnvedCode
where
    ([DocumentId] = '04083C06-8313-43EF-B1FB-200954795069' or [DocumentId] = '93BB8373-131F-4AC0-AB28-B1B763E32A20')";

                var result = cn.Query<MnrGoodsRopDto>(sql).ToList();

                result.ForEach(p => p.GroupCode = _obfuscationService.Deobfuscate(p.GroupCode));

                return result;
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Returns one tuple for each pairing of a requested code with a matching code row, act and
    /// document, so a code matching three rows appears three times and an unmatched code does not
    /// appear. request.Direction is compared with Dir unchanged, with no 1-to-0 mapping.
    /// </summary>
    public List<(string TnvedIt, IMNRDocsTnvedCode Codes, IMNRNormAct Norm, IMNRDocument Doc)> GetMNRProducts(
        MNRRequest request)
    {
        using (var db = new InMemoryDbWrapper(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
        {
            db.BeginTransaction();

            try
            {
                db.ExecuteInMemory(@"
                        CREATE TABLE IF NOT EXISTS MNRRequestKeys (
                            Tnved TEXT NOT NULL
                        );",
                    null
                );

                db.ExecuteInMemory(
                    "INSERT INTO MNRRequestKeys (Tnved) VALUES (@Tnved)",
                    request.TnvedCodes.Select(x => new { Tnved = _obfuscationService.Obfuscate(x) })
                );

                // A code row joins a key when its trimmed GroupCode is a prefix of that key: '
                // 0101 ' trims to '0101', and substr('0101210000', 1, 4) is '0101'. Rows with
                // Regime null or 0 pass the regime test, rows with Regime 1 pass when Regimes is
                // null or contains @Regime, and other Regime values are excluded. The
                // Split-prefixed aliases are the split points named in the last argument, which
                // cut each row into key, code, act and document in that order.
                var results = db.QueryMainDb<string, MNRDocsTnvedCode, MNRNormAct, MNRDocument, (string TnvedIt,
                    IMNRDocsTnvedCode Codes, IMNRNormAct Norm, IMNRDocument Doc)>(@"
                        SELECT
                            it.Tnved AS TnvedIt,

                            Codes.ID AS SplitCodesID,
                            Codes.DocId,
                            Codes.GroupCode,
                            Codes.IsException,
                            Codes.Comment,
                            Codes.StartDate,
                            Codes.EndDate,
                            Codes.Regime,
                            Codes.Regimes,
                            Codes.Dir,
                            Codes.DocumentId,

                            Doc.ID AS SplitNormActID,
                            Doc.Name,
                            Doc.Nomer,
                            Doc.StartDate,

                            [Document].id AS SplitDocumentId,
                            [Document].ShortName,
                            [Document].DocName
                        FROM
                            MNRRequestKeys AS it
                        INNER JOIN
                            {mainDbAlias}.MNRDocsTnvedCode AS Codes ON substr(it.Tnved, 1, length(trim(Codes.GroupCode))) = trim(Codes.GroupCode)
                        INNER JOIN
                            {mainDbAlias}.MNRNormAct AS Doc ON Codes.DocId = Doc.ID AND Codes.Dir = Doc.Dir
                        INNER JOIN
                            {mainDbAlias}.MNRDocument AS [Document] ON Codes.DocumentId = [Document].id
                        WHERE
                            it.Tnved IS NOT NULL
                            AND Codes.GroupCode IS NOT NULL
                            AND (Codes.StartDate IS NULL OR Codes.StartDate <= @Date)
                            AND (Codes.EndDate IS NULL OR Codes.EndDate >= @Date)
                            AND (Doc.EndDate IS NULL OR Doc.EndDate >= @Date)
                            AND (Doc.CountryId IS NULL OR Doc.CountryId = @CountryId)
                            AND Codes.Dir = @Direction
                            AND ((Codes.Regime IS NULL OR NOT Codes.Regime) OR (Codes.Regime = 1 AND (Codes.Regimes IS NULL OR Codes.Regimes LIKE '%' || @Regime || '%')))
                        ORDER BY
                            Doc.StartDate,
                            Doc.ID DESC",
                    (tnved, code, normAct, document) =>
                    {
                        if (!string.IsNullOrEmpty(tnved)) tnved = _obfuscationService.Deobfuscate(tnved);

                        if (!string.IsNullOrEmpty(code?.GroupCode)) code.GroupCode = _obfuscationService.Deobfuscate(code.GroupCode);

                        return ((
                            tnved,
                            (IMNRDocsTnvedCode)code,
                            (IMNRNormAct)normAct,
                            (IMNRDocument)document
                        ));
                    },
                    new
                        {
                            Date = request.Date,
                            CountryId = request.CountryId,
                            Regime = request.Regime,
                            Direction = request.Direction
                        }, "SplitCodesID,SplitNormActID,SplitDocumentId");

                db.CommitTransaction();

                return results.ToList();
            }
            catch
            {
                // Rollback undoes the key inserts before the original exception is rethrown.
                db.RollbackTransaction();
                throw;
            }
        }
    }

    /// <summary>
    /// Dapper fills the (int, string) tuple by column position, so the select must keep id before
    /// name; rows come back ordered by id.
    /// </summary>
    public List<(int, string)> GetExistingDocumentTypes()
    {
        using (var cn = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
        {
            return cn.Query<(int, string)>("select [id], [name] from [MNRDocumentType] order by [id]").ToList();
        }
    }
}
