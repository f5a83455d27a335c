using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Entities;
using Cat.Desktop.SDK.Enums;
using Cat.Desktop.SDK.Helpers;
using Cat.Desktop.SDK.Models;
using Dapper;
using Microsoft.Data.Sqlite;
using SqlMapper = Dapper.SqlMapper;

namespace Cat.Desktop.SDK.Services
{
    /// <inheritdoc/>
    public class RatesService : BaseService, IRatesService
    {
        private readonly IEncryptionService _encryptionService;
        private readonly string _dataSource;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="dataSource">База данных любого типа ставок</param>
        /// <param name="encryptionService">Сервис для рашифровки данных</param>
        public RatesService(string dataSource, IEncryptionService encryptionService)
        {
            _encryptionService = encryptionService;
            _dataSource = dataSource;
        }

        /// <inheritdoc/>
        public List<TradeRemedyRateDto> GetTradeRemedyRates(DateTime date, Guid programCountryId)
        {
            using (var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                return connection.Query<TradeRemedyRateDto>(@"
                    SELECT r.[GroupeCode] AS Tnved, r.[HasException], r.[RateID]
                    FROM [Rates] r
                    JOIN [GovermentResolutions] g ON (r.PPID = g.ID)
                    WHERE r.[RateID] IN (5, 6, 7)
                        AND r.[ignore_sign] = 0
                        AND r.[BeginDate] <= @Date
                        AND (r.[EndDate] IS NULL OR r.[EndDate] >= @Date)
                        AND (g.[CountryID] IS NULL OR g.[CountryID] = @ProgramCountryId)
                    ORDER BY r.[GroupeCode]", new { Date = date.Date.ToString("yyyy-MM-dd"), ProgramCountryId = programCountryId }).ToList();
            }
        }

        /// <inheritdoc/>
        public List<Rate> GetRates(RateType rateType, string tnved, DateTime date, Guid countryId,
            bool vtoSign = false, string preferency = "")
        {
            using (var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();
                // Both queries run inside one read transaction, so the ignored-resolution list and
                // the rate rows come from the same snapshot. Any failure rolls back and rethrows.
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        const string CountryWorkId = "CB260BDC-9CC0-46CC-87B6-756EC8FC43F9";
                        // Resolutions named as InsteadOfID by other resolutions valid on the date
                        // are left out, so a replaced decree's rates never come back next to the
                        // decree that replaces it.
                        var ignoredResolutionIds = GetIgnoredResolutions(connection, transaction, rateType, tnved, date, Guid.Parse(CountryWorkId));
                        var query = @"
                            SELECT
                                T.ID AS Id,
                                T.GroupeCode AS GroupeCode,
                                T.Comment,
                                T.TaxAdvalor,
                                T.TaxSpecific,
                                T.TaxBase,
                                T.TaxUnitID AS TaxUnitId,
                                T.TaxCurrencyID AS TaxCurrencyId,
                                T.TaxSign,
                                T.AddCode,
                                T.TaxesCalc,
                                T.TaxAdvalor2,
                                T.TaxSpecific2,
                                T.TaxBase2,
                                T.TaxEmpty,
                                T.TaxUnitID2 AS TaxUnitId2,
                                T.TaxCurrencyID2 AS TaxCurrencyId2,
                                T.HasException,
                                T.BeginDate,
                                T.EndDate,
                                T.pref AS Pref,
                                T.RateDetail,
                                T.RateID AS RateId,
                                T.PPID,
                                T.VTO_sign,
                                T.ett_sign AS Ett_sign,
                                T.Paymentcode AS PaymentCode,
                                T.description AS Description,
                                T.CData
                            FROM
                                Rates T
                            JOIN
                                GovermentResolutions gr ON gr.id = t.ppid
                            LEFT JOIN
                                RatesCountryOUT RCO ON RCO.RateID = T.ID AND RCO.CountryID = @CountryId
                            LEFT JOIN
                                RatesCountryIN RCI1 ON RCI1.RateID = T.ID
                                AND RCI1.CountryID = @CountryId
                            WHERE
                                T.ignore_sign = 0
                                AND T.RateID = @RateType
                                AND (T.GroupeCode = @Tnved OR @Tnved LIKE T.GroupeCode || '%')
                                AND T.BeginDate IS NOT NULL
	                            AND ((T.BeginDate IS NULL OR DATE(T.BeginDate) <= DATE(@Date))
	                                AND (T.EndDate IS NULL OR DATE(T.EndDate) >= DATE(@Date)))
                                AND RCO.RateID IS NULL
                                AND (RCI1.RateID IS NOT NULL
                                    OR NOT EXISTS(
                                        SELECT *
                                        FROM RatesCountryIN
                                        WHERE RatesCountryIN.RateID = T.ID))
                                AND (gr.CountryID IS NULL OR gr.CountryID = @CountryWorkId)";

                        var parameters = new DynamicParameters();
                        parameters.Add("RateType", rateType);
                        parameters.Add("Tnved", tnved);
                        // Only the date part is sent, in "yyyy-MM-dd" form. The SQL compares it
                        // with DATE(), so time of day has no effect.
                        parameters.Add("Date", date.ToString("yyyy-MM-dd"));
                        parameters.Add("CountryWorkId", Guid.Parse(CountryWorkId));
                        parameters.Add("CountryId", countryId);

                        if (ignoredResolutionIds.Count > 0)
                        {
                            // One named parameter per id, because this query is built with
                            // DynamicParameters and not with a list expansion. Example: two ids
                            // give "@ignoredResolutionId0,@ignoredResolutionId1".
                            var resolutionParameters = string.Join(",", ignoredResolutionIds.Select((_, index) => $"@ignoredResolutionId{index}"));
                            query += $" AND gr.ID NOT IN ({resolutionParameters})";
                            for (var index = 0; index < ignoredResolutionIds.Count; index++)
                            {
                                parameters.Add($"ignoredResolutionId{index}", ignoredResolutionIds[index]);
                            }
                        }

                        // The ORDER BY has to come after the NOT IN clause is appended, or the SQL
                        // is invalid.
                        query += " ORDER BY T.GroupeCode DESC";

                        int counter = 0;
                        int modul = 0;
                        int exceptionMask = 0;

                        var _ratesArray = new List<Rate>();

                        var rates = connection.Query<Rate>(query, parameters, transaction);
                        foreach (var item in rates)
                        {
                            // With no preference requested, preferential rows are dropped. With a
                            // preference requested, only rows whose Pref matches it are kept.
                            // Spaces in Pref are removed and case is ignored, so "A B" matches
                            // "ab".
                            if (string.IsNullOrEmpty(preferency) && !string.IsNullOrEmpty(item.Pref))
                            {
                                continue;
                            }

                            if (!string.IsNullOrEmpty(preferency)
                                && string.IsNullOrEmpty(item.Pref))
                            {
                                continue;
                            }

                            if (!string.IsNullOrEmpty(preferency)
                                                        && !string.IsNullOrEmpty(item.Pref)
                                                        && string.Equals(preferency, item.Pref.Replace(" ", ""), StringComparison.OrdinalIgnoreCase) == false)
                            {
                                continue;
                            }

                            var grcode = item.GroupeCode.Trim();
                            if (grcode.Length == tnved.Length)
                            {
                                // Counts rows that match the full requested length. The fast path
                                // needs exactly one.
                                ++counter;
                            }
                            // Bit n marks that some matched row has a code of n characters. An int
                            // holds bits up to 31, so codes longer than 30 characters overflow the
                            // shift.
                            modul |= 1 << grcode.Length;
                            if (item.HasException != 0)
                            {
                                // Bit n marks that at least one row of code length n carries an
                                // exception. This blocks length n from being used to choose rows
                                // below.
                                exceptionMask |= 1 << grcode.Length;
                            }

                            // Only import-tax rows are filtered by the VTO flag. They still count
                            // toward the masks above, because the masks are built before this
                            // check.
                            if (rateType != RateType.ImpTax || item.VTO_sign == vtoSign)
                            {
                                _ratesArray.Add(item);
                            }
                        }

                        var res = new List<Rate>();
                        if (_ratesArray.Count > 0)
                        {
                            // Fast path: take the first row alone when exactly one row matches the
                            // full code length and that length carries no exception flag, or when
                            // only one row survived and no row has an exception. Rows come sorted
                            // by GroupeCode descending, so the first one is the longest, most
                            // specific code.
                            if ((counter == 1 && (exceptionMask & (1 << tnved.Length)) == 0)
                                || (_ratesArray.Count == 1 && exceptionMask == 0))
                            {
                                res.Add(СatalogDencryptionHelper.Decrypt(_ratesArray[0], _encryptionService));
                            }
                            else
                            {
                                // Otherwise walk prefix lengths from one below the full length
                                // down to 1 and stop at the longest one that some row has and no
                                // row of that length flags an exception. Example: tnved
                                // "8471300000" (10 chars) with rows of length 4 and 6, and the
                                // 6-char row has HasException set. Length 6 is skipped, length 4
                                // is chosen, and only rows at least 4 long that share the first 4
                                // characters with tnved are kept.
                                for (var i = tnved.Length - 1; i >= 1; i--)
                                {
                                    if ((modul & (1 << i)) != 0 && (exceptionMask & (1 << i)) == 0)
                                    {
                                        // Go backwards so RemoveAt does not shift the rows still
                                        // to be checked.
                                        for (var q = _ratesArray.Count - 1; q >= 0; q--)
                                        {
                                            // Check the length first so Substring never reads past
                                            // the end of a shorter code.
                                            if (_ratesArray[q].GroupeCode.Length < i
                                             || tnved.Substring(0, i) != _ratesArray[q].GroupeCode.Substring(0, i))
                                            {
                                                _ratesArray.RemoveAt(q);
                                            }
                                        }
                                        // Only the first length that qualifies is used. If none
                                        // qualifies, every row is kept.
                                        break;
                                    }
                                }
                                if (_ratesArray.Count > 0)
                                {
                                    for (var i = 0; i < _ratesArray.Count; ++i)
                                    {
                                        res.Add(СatalogDencryptionHelper.Decrypt(_ratesArray[i], _encryptionService));
                                    }
                                }
                            }
                        }

                        transaction.Commit();

                        return res;
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <inheritdoc/>
        public bool IsSupportVto(RateType rateType, string tnved, DateTime date, Guid countryId)
        {
            using (var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    var hasvto = false;
                    try
                    {
                        const string CountryWorkId = "CB260BDC-9CC0-46CC-87B6-756EC8FC43F9";
                        var ignoredResolutionIds = GetIgnoredResolutions(connection, transaction, rateType, tnved, date, Guid.Parse(CountryWorkId));
                        var query = @"
                            SELECT
                                T.GroupeCode,
                                T.HasException,
                                T.VTO_sign
                            FROM
                                Rates T
                            JOIN
                                GovermentResolutions gr ON gr.id = t.ppid
                            LEFT JOIN
                                RatesCountryOUT RCO ON RCO.RateID = T.ID AND RCO.CountryID = @CountryId
                            LEFT JOIN
                                RatesCountryIN RCI1 ON RCI1.RateID = T.ID AND RCI1.CountryID = @CountryId
                            WHERE
                                T.ignore_sign = 0
                                AND pref IS NULL
                                AND T.RateID = @RateType
                                AND (T.GroupeCode = @Tnved OR @Tnved LIKE T.GroupeCode || '%')
                                AND T.BeginDate IS NOT NULL
	                             AND ((T.BeginDate IS NULL OR T.BeginDate <= @Date)
                                 AND (T.EndDate IS NULL OR T.EndDate >= @Date))
                                AND RCO.RateID IS NULL
                                AND (RCI1.RateID IS NOT NULL
                                    OR NOT EXISTS(
                                        SELECT *
                                        FROM RatesCountryIN
                                        WHERE RatesCountryIN.RateID = T.ID))
                                AND (gr.CountryID IS NULL OR gr.CountryID = @CountryWorkId)";

                        var parameters = new DynamicParameters();
                        parameters.Add("RateType", rateType);
                        parameters.Add("Tnved", tnved);
                        parameters.Add("Date", date.ToString("yyyy-MM-dd"));
                        parameters.Add("CountryWorkId", Guid.Parse(CountryWorkId));
                        parameters.Add("CountryId", countryId);

                        if (ignoredResolutionIds.Count > 0)
                        {
                            var resolutionParameters = string.Join(",", ignoredResolutionIds.Select((_, index) => $"@ignoredResolutionId{index}"));
                            query += $" AND gr.ID NOT IN ({resolutionParameters})";
                            for (var index = 0; index < ignoredResolutionIds.Count; index++)
                            {
                                parameters.Add($"ignoredResolutionId{index}", ignoredResolutionIds[index]);
                            }
                        }

                        int counter = 0;
                        int modul = 0;
                        int exceptionMask = 0;

                        var ratesArray = new List<(string GroupeCode, short HasException)>();

                        var rates = connection.Query<(string GroupeCode, short HasException, bool VTO_sign)>(query, parameters, transaction);
                        foreach (var (GroupeCode, HasException, VTO_sign) in rates)
                        {
                            var grcode = GroupeCode.Trim();
                            if (grcode.Length == tnved.Length)
                            {
                                ++counter;
                            }
                            modul |= 1 << grcode.Length;
                            if (HasException != 0)
                            {
                                exceptionMask |= 1 << grcode.Length;
                            }

                            // Here the VTO check passes only for rows that have the flag, so the
                            // result says whether a VTO-flagged import-tax rate survives the same
                            // narrowing GetRates uses.
                            if ((rateType != RateType.ImpTax || VTO_sign))
                            {
                                ratesArray.Add((GroupeCode, HasException));
                            }
                        }

                        if (ratesArray.Count > 0)
                        {
                            // Same choice rules as GetRates. This method only reports whether any
                            // row is left and does not decrypt.
                            if ((counter == 1 && (exceptionMask & (1 << tnved.Length)) == 0)
                                || (ratesArray.Count == 1 && exceptionMask == 0))
                            {
                                return true;
                            }

                            for (var i = tnved.Length - 1; i >= 1; i--)
                            {
                                if ((modul & (1 << i)) != 0 && (exceptionMask & (1 << i)) == 0)
                                {
                                    for (var q = ratesArray.Count - 1; q >= 0; q--)
                                    {
                                        if (ratesArray[q].GroupeCode.Length < i
                                         || tnved.Substring(0, i) != ratesArray[q].GroupeCode.Substring(0, i))
                                        {
                                            ratesArray.RemoveAt(q);
                                        }
                                    }
                                    break;
                                }
                            }

                            hasvto = ratesArray.Count > 0;
                        }

                        transaction.Commit();

                        return hasvto;
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <inheritdoc/>
        public async Task<bool> HasRop(List<string> tnvedList)
        {
            // Null or empty input returns false without opening the database.
            if (tnvedList == null || tnvedList.Count == 0) return false;

            using (var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                await connection.OpenAsync();
                try
                {
                    // Dapper expands "IN @TnvedList" into one parameter per item. Codes match
                    // exactly here, with no prefix matching.
                    var result = await connection.QueryAsync<int>(@"
                        SELECT 1 FROM Rates r
                        WHERE r.VTO_sign = 1
                            AND r.ignore_sign = 0
                            AND r.PPID in ('0A22EF64-A36B-4C4E-8D0E-CC32F5FC5309','781C2CE1-F8CF-49E8-B4E7-229B15930514')
                            AND GroupeCode IN @TnvedList",
                        new { TnvedList = tnvedList });

                    return result.Any();
                }
                catch
                {
                }
            }

            return false;
        }

        /// <inheritdoc/>
        public void LoadRates(Dictionary<string, RateRequestResult> requests, bool vtoSign)
        {
            using (var database = new InMemoryDbWrapper(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                database.BeginTransaction();
                try
                {
                    // The request keys go into an in-memory table so one joined query can serve
                    // every request at once.
                    database.ExecuteInMemory(@"
                        CREATE TABLE IF NOT EXISTS RateRequestKeys (
                            Hash        TEXT NOT NULL,
                            RateId      INTEGER NOT NULL,
                            Tnved       TEXT NOT NULL,
                            Date        TEXT NOT NULL,
                            CountryId    TEXT NOT NULL COLLATE NOCASE);", null);

                    var keys = requests.Values.Select(x => x.Key);
                    database.ExecuteInMemory("INSERT INTO RateRequestKeys (Hash, RateId, Tnved, Date, CountryId) VALUES (@Hash, @RateId, @Tnved, @Date, @CountryId)", keys);

                    const string CountryWorkId = "CB260BDC-9CC0-46CC-87B6-756EC8FC43F9";
                    object IgnoredResolutionParameters = new { CountryWorkId = Guid.Parse(CountryWorkId) };
                    // This ignored-resolution list is pooled across all request keys. It only
                    // tells whether any key needs the per-key decree exclusion added below.
                    var ignoredResolutionIds = database.QueryMainDb<Guid>(@"
                        SELECT DISTINCT 
                            gr.InsteadOfID as ID 
                        FROM
                            RateRequestKeys AS it
                        JOIN
                            Rates T ON T.RateID = it.RateID AND (T.GroupeCode = it.Tnved OR it.Tnved LIKE T.GroupeCode || '%') 
                        JOIN
                            GovermentResolutions gr ON gr.id = T.ppid 
                        WHERE
                            T.ignore_sign = 0 
                            AND T.BeginDate IS NOT NULL 
	                        AND ((T.BeginDate IS NULL OR DATE(T.BeginDate) <= DATE(it.Date))
	                            AND (T.EndDate IS NULL OR DATE(T.EndDate) >= DATE(it.Date)))
                            AND (gr.CountryID IS NULL OR gr.CountryID = @CountryWorkId) 
                            AND gr.InsteadOfID IS NOT NULL", IgnoredResolutionParameters);

                    var query = @"
                        SELECT 
                            it.Hash,
                            T.ID AS Id, 
                            T.GroupeCode AS GroupeCode, 
                            T.Comment, 
                            T.TaxAdvalor, 
                            T.TaxSpecific, 
                            T.TaxBase, 
                            T.TaxUnitID AS TaxUnitId, 
                            T.TaxCurrencyID AS TaxCurrencyId, 
                            T.TaxSign, 
                            T.AddCode, 
                            T.TaxesCalc,
                            T.TaxAdvalor2, 
                            T.TaxSpecific2, 
                            T.TaxBase2, 
                            T.TaxEmpty, 
                            T.TaxUnitID2 AS TaxUnitId2, 
                            T.TaxCurrencyID2 AS TaxCurrencyId2,
                            T.HasException,
                            T.BeginDate,
                            T.EndDate,
                            T.pref AS Pref,
                            T.RateDetail,
                            T.RateID AS RateId,
                            T.PPID,
                            T.VTO_sign,
                            T.ett_sign AS Ett_sign,
                            T.Paymentcode AS PaymentCode,
                            T.description AS Description,
                            T.CData
                        FROM
                            RateRequestKeys AS it 
                        JOIN
                            {mainDbAlias}.Rates T ON T.RateID = it.RateId
                            AND (T.GroupeCode = it.Tnved OR it.Tnved LIKE T.GroupeCode || '%') 
                        JOIN
                            {mainDbAlias}.GovermentResolutions gr ON gr.id = t.ppid 
                        LEFT JOIN
                            {mainDbAlias}.RatesCountryOUT RCO ON RCO.RateID = T.ID AND RCO.CountryID = it.CountryId 
                        LEFT JOIN
                            {mainDbAlias}.RatesCountryIN RCI1 ON RCI1.RateID = T.ID AND RCI1.CountryID = it.CountryId 
                        WHERE
                            T.ignore_sign = 0 
                            AND T.BeginDate IS NOT NULL 
	                        AND ((DATE(T.BeginDate) <= DATE(it.Date))
	                            AND (T.EndDate IS NULL OR DATE(T.EndDate) >= DATE(it.Date)))
                            AND RCO.RateID IS NULL
                            AND (RCI1.RateID IS NOT NULL
                                OR NOT EXISTS(
                                    SELECT * 
                                    FROM {mainDbAlias}.RatesCountryIN 
                                    WHERE RatesCountryIN.RateID = T.ID
                                )) 
                            AND (gr.CountryID IS NULL OR gr.CountryID = @CountryWorkId)";

                    // A decree is left out for a request key only when a decree valid for that
                    // key's rate type, code and date replaces it.
                    if (ignoredResolutionIds.Any())
                    {
                        query += @" AND NOT EXISTS(
                            SELECT 1
                            FROM {mainDbAlias}.Rates T2
                            JOIN {mainDbAlias}.GovermentResolutions gr2 ON gr2.id = T2.ppid
                            WHERE gr2.InsteadOfID = gr.ID
                                AND T2.ignore_sign = 0
                                AND T2.RateID = it.RateId
                                AND (T2.GroupeCode = it.Tnved OR it.Tnved LIKE T2.GroupeCode || '%')
                                AND T2.BeginDate IS NOT NULL
                                AND DATE(T2.BeginDate) <= DATE(it.Date)
                                AND (T2.EndDate IS NULL OR DATE(T2.EndDate) >= DATE(it.Date))
                                AND (gr2.CountryID IS NULL OR gr2.CountryID = @CountryWorkId))";
                    }
                    query += " ORDER BY T.GroupeCode DESC";

                    // "Id" is the split column: columns before it map to the hash, and columns
                    // from it on map to Rate.
                    var ratesByHash = database.QueryMainDb<string, Rate, (string, Rate)>(query, (hash, rate) => (hash, СatalogDencryptionHelper.Decrypt(rate, _encryptionService)), IgnoredResolutionParameters, "Id")
                        .GroupBy(x => x.Item1);

                    foreach (var item in ratesByHash)
                    {
                        if (requests.TryGetValue(item.Key, out RateRequestResult requestResult))
                        {
                            // Rates are set only for fee requests (RateId 8) or codes of 9 or more
                            // characters. Other requests keep whatever Rates they had before.
                            if (requestResult.Key.RateId == 8
                                || requestResult.Key.Tnved.Length >= 9)
                            {
                                requestResult.Rates = item
                                    .Where(x => (requestResult.Key.RateId != 1 || x.Item2.VTO_sign == vtoSign)
                                        && string.IsNullOrEmpty(x.Item2.Pref))
                                    .Select(x => x.Item2)
                                    .ToList();
                            }
                        }
                        else
                        {
                            // Every hash returned has to come from the requests passed in. An
                            // unknown one aborts the whole load and rolls back.
                            throw new KeyNotFoundException($"{item.Key} not found");
                        }
                    }

                    database.CommitTransaction();
                }
                catch
                {
                    database.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <inheritdoc/>
        public Dictionary<string, List<Tuple<DateTime, DateTime>>> GetVtoRates()
        {
            using (var db = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                db.Open();

                const string Sql = @"
                SELECT GroupeCode, BeginDate, EndDate
                FROM Rates 
                WHERE VTO_sign = 1 
                ORDER BY GroupeCode";
                return db
                    .Query<(string GroupeCode, DateTime? BeginDate, DateTime? EndDate)>(Sql)
                    .GroupBy(r => r.GroupeCode)
                    .ToDictionary(
                        g => g.Key,
                        g => g
                            .Select(r => new
                                Tuple<DateTime, DateTime>(
                                    r.BeginDate ?? DateTime.MinValue,
                                    r.EndDate ?? DateTime.MaxValue))
                            .ToList());
            }
        }

        /// <inheritdoc/>
        public List<RateSborDto> GetSborRates(IRateSborDtoFactory factory)
        {
            using (var db = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                db.Open();

                const string Sql = @"
                SELECT Comment, TaxAdvalor, TaxSpecific, TaxCurrencyID, description, CData
                FROM Rates 
                WHERE RateID = 8
                ORDER BY BeginDate DESC";
                // Ordered newest begin date first, before decryption and currency enrichment.
                var rates = db
                    .Query<RateSborDto>(Sql)
                    .Select(x => СatalogDencryptionHelper.Decrypt(x, _encryptionService))
                    .ToList();

                return factory.EnrichWithCurrency(rates);
            }
        }

        /// <inheritdoc/>
        public List<RateByTnvedQueryResult> GetRatesProducts(RateByTnvedRequest request)
            => GetRatesByTnved(request)
            .SelectMany(kvp => kvp.Value
                .Select(rate => new RateByTnvedQueryResult
                {
                    CorrelationId = kvp.Key.correlationId,
                    TnvedCode = rate.GroupeCode,
                    Rate = rate,
                }))
            .ToList();

        /// <inheritdoc/>
        public Dictionary<(Guid correlationId, short? rateId), List<Rate>> GetRatesByTnved(RateByTnvedRequest request)
        {
            using (var database = new InMemoryDbWrapper(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                database.BeginTransaction();
                try
                {

                    database.ExecuteInMemory(@"
                        CREATE TABLE IF NOT EXISTS RateRequestKeys (
                            CorrelationId TEXT NOT NULL COLLATE NOCASE,
                            Tnved TEXT NOT NULL
                        );", null);
                    database.ExecuteInMemory("INSERT INTO RateRequestKeys (CorrelationId, Tnved) VALUES (@CorrelationId, @Tnved)",
                        request.Keys.Select(x => new { CorrelationId = x.correlationId, Tnved = x.tnvedCode }));

                    var whereClause = GetWhereClause(request.QueryType);

                    var parameters = GetParameters(request.QueryType, request.Date);

                    var query = $@"
                        SELECT 
                            it.CorrelationId,
                            T.ID,
                            it.Tnved AS GroupeCode,
                            T.Comment,
                            T.TaxAdvalor,
                            T.TaxSpecific,
                            T.TaxBase,
                            T.TaxUnitID,
                            T.TaxCurrencyID,
                            T.TaxSign,
                            T.HasException,
                            T.EndDate,
                            T.BeginDate,
                            T.TaxEmpty,
                            T.RateDetail,
                            T.RateID,
                            T.PPID,
                            T.IDPPBegins,
                            T.IDPPEnds,
                            T.arh_sign,
                            T.ignore_sign,
                            T.TaxAdvalor2,
                            T.TaxSpecific2,
                            T.TaxBase2,
                            T.TaxUnitID2,
                            T.TaxCurrencyID2,
                            T.TaxSign2,
                            T.TaxesCalc,
                            T.VTO_sign,
                            T.pref,
                            T.description,
                            T.ett_sign,
                            T.RTX_COD,
                            T.AddCode,
                            T.RateClass,
                            T.Paymentcode,
                            T.CData
                        FROM
                            RateRequestKeys AS it
                        JOIN
                            {{mainDbAlias}}.Rates T ON (
                                T.GroupeCode IS NOT NULL 
                                AND it.Tnved IS NOT NULL 
                                AND substr(it.Tnved, 1, length(trim(T.GroupeCode))) = trim(T.GroupeCode)) {whereClause}";

                    // Rows are grouped per request and rate type before decrees are filtered.
                    var rates = database.QueryMainDb<Guid, Rate, (Guid correlationId, Rate rate)>(query, (correlationId, rate) => (correlationId, rate), parameters, "ID")
                        .GroupBy(x => new { x.correlationId, x.rate.RateId })
                        .Select(g => new
                        {
                            g.Key.correlationId,
                            g.Key.RateId,
                            Rates = g.Select(x => СatalogDencryptionHelper.Decrypt(x.rate, _encryptionService)).ToList(),
                        })
                        .ToList();

                    // Only decrees with no country or with the requested country are loaded. A
                    // rate whose decree is not in this map is dropped below.
                    var correctiveDocuments = database.QueryMainDb<GovermentResolutions>("SELECT * FROM {mainDbAlias}.GovermentResolutions WHERE CountryID IS NULL OR CountryID = @CountryId", new { request.CountryId })
                        .ToDictionary(x => x.ID, x => x);

                    var filteredRates = new Dictionary<(Guid correlationId, short? rateId), List<Rate>>();
                    foreach (var block in rates)
                    {
                        var correctiveDocumentsToInsteadof = new List<GovermentResolutions>();
                        var addedInsteadOfs = new HashSet<Guid>();

                        // First pass: collect decrees in this block that replace another, at most
                        // once per decree id.
                        foreach (var rate in block.Rates)
                        {
                            if (correctiveDocuments.TryGetValue(rate.PPId, out var resolution) && resolution != null)
                            {
                                if (resolution.InsteadOfID.HasValue && addedInsteadOfs.Add(resolution.ID))
                                {
                                    correctiveDocumentsToInsteadof.Add(resolution);
                                }
                            }
                        }

                        foreach (var rate in block.Rates)
                        {
                            // Фильтруем то изменения что используются для корректировки
                            if (!correctiveDocumentsToInsteadof.Any(document => document.InsteadOfID == rate.PPId)
                                && correctiveDocuments.ContainsKey(rate.PPId))
                            {
                                if (!filteredRates.TryGetValue((block.correlationId, rate.RateId), out var list))
                                {
                                    list = new List<Rate>();
                                    filteredRates[(block.correlationId, rate.RateId)] = list;
                                }

                                list.Add(rate);
                            }
                        }
                    }

                    database.CommitTransaction();

                    return filteredRates;
                }
                catch
                {
                    database.RollbackTransaction();
                    throw;
                }
            }
        }

        private object GetParameters(RateByTnvedQueryType queryType, DateTime requestDate)
        {
            // The General case binds the raw DateTime. The other cases bind a "yyyy-MM-dd" string.
            // Both go into DATE(@RequestDate) in the SQL.
            var parameters = new { RequestDate = requestDate };
            switch (queryType)
            {
                case RateByTnvedQueryType.General:
                    return parameters;
                case RateByTnvedQueryType.EttOnly:
                case RateByTnvedQueryType.WithoutCountrySpecificRates:
                    const string VnCountryId = "0f545807-b605-41d3-b1ab-f0fd19ea16ca";
                    const string SrbCountryId = "34dc908a-27f7-4e0d-a310-6de3227a1d72";
                    const string IrnCountryId = "76f3e1b2-49cc-4a68-833C-bd311d6c623f";
                    return new
                    {
                        RequestDate = requestDate.ToString("yyyy-MM-dd"),
                        VnCountryId = Guid.Parse(VnCountryId),
                        SrbCountryId = Guid.Parse(SrbCountryId),
                        IrnCountryId = Guid.Parse(IrnCountryId)
                    };
                default:
                    // Any query type not listed throws, both here and in GetWhereClause. The two
                    // switches have to list the same cases.
                    throw new ArgumentException($"Unsupported RatesByTnvedQueryType: {queryType}");
            }
        }

        private string GetWhereClause(RateByTnvedQueryType queryType)
        {
            switch (queryType)
            {
                case RateByTnvedQueryType.General:
                    return @"
                        WHERE
                            (T.TaxEmpty IS NULL OR T.TaxEmpty = 0) 
                            AND T.ignore_sign = 0 
                            AND T.BeginDate IS NOT NULL 
                            AND ((DATE(T.BeginDate) <= DATE(@RequestDate))
                                AND (T.EndDate IS NULL OR DATE(T.EndDate) >= DATE(@RequestDate)))";

                case RateByTnvedQueryType.EttOnly:
                    // The LEFT JOIN can give one row per country-list entry, so a rate with
                    // several RatesCountryIN rows can come back more than once.
                    return @"
                        LEFT JOIN
                            {mainDbAlias}.RatesCountryIN rci ON T.ID = rci.RateID
                        WHERE
                            (T.TaxEmpty IS NULL OR T.TaxEmpty = 0) 
                            AND T.ignore_sign = 0 
                            AND T.VTO_sign = 0
                            AND (rci.CountryID IS NULL OR 
                                (rci.CountryID != @VnCountryId
                                AND rci.CountryID != @SrbCountryId
                                AND rci.CountryID != @IrnCountryId))
                            AND T.BeginDate IS NOT NULL 
                            AND ((DATE(T.BeginDate) <= DATE(@RequestDate))
                                AND (T.EndDate IS NULL OR DATE(T.EndDate) >= DATE(@RequestDate)))";

                case RateByTnvedQueryType.WithoutCountrySpecificRates:
                    return @"
                        LEFT JOIN
                            {mainDbAlias}.RatesCountryIN rci ON T.ID = rci.RateID
                        WHERE
                            (T.TaxEmpty IS NULL OR T.TaxEmpty = 0) 
                            AND (
                                (rci.CountryID IS NULL OR 
                                    (rci.CountryID != @VnCountryId 
                                    AND rci.CountryID != @SrbCountryId 
                                    AND rci.CountryID != @IrnCountryId)) 
                                OR T.VTO_sign = 1
                            )
                            AND T.BeginDate IS NOT NULL 
                            AND ((DATE(T.BeginDate) <= DATE(@RequestDate))
                                AND (T.EndDate IS NULL OR DATE(T.EndDate) >= DATE(@RequestDate)))";
                default:
                    throw new ArgumentException($"Unsupported RatesByTnvedQueryType: {queryType}");
            }
        }

        private List<Guid> GetIgnoredResolutions(
            SqliteConnection connection, 
            SqliteTransaction transaction, 
            RateType rateType, 
            string tnved, 
            DateTime date, 
            Guid countryWorkId)
        {
            #region Выбор постановлений с которыми следует заменять снятые

            var queryResolutionParams = new DynamicParameters();
            queryResolutionParams.Add("RateType", rateType);
            queryResolutionParams.Add("Tnved", tnved);
            queryResolutionParams.Add("Date", date.ToString("yyyy-MM-dd"));
            queryResolutionParams.Add("CountryWorkId", countryWorkId);

            // Gives the ids of decrees replaced by other decrees that are valid on the date for
            // this rate type and code. They are excluded before rates are chosen.
            return connection.Query<Guid>(@"
                SELECT DISTINCT 
                    gr.InsteadOfID AS ID 
                FROM 
                    Rates T 
                JOIN
                    GovermentResolutions gr ON gr.id = T.ppid 
                WHERE
                    T.ignore_sign = 0 
                    AND T.RateID = @RateType 
                    AND (T.GroupeCode = @Tnved OR @Tnved LIKE T.GroupeCode || '%') 
                    AND T.BeginDate IS NOT NULL 
                    AND ((T.BeginDate IS NULL OR DATE(T.BeginDate) <= DATE(@Date))
                        AND (T.EndDate IS NULL OR DATE(T.EndDate) >= DATE(@Date)))
                    AND (gr.CountryID IS NULL OR gr.CountryID = @CountryWorkId) 
                    AND gr.InsteadOfID IS NOT NULL", queryResolutionParams, transaction).ToList();
            #endregion
        }

        /// <inheritdoc/> 
        public List<IRate> GetNDSRates(DateTime date)
        {
            using (var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                var queryParams = new
                {
                    Date = date.ToString("yyyy-MM-dd"),
                };

                return connection.Query<Rate>(@"
         SELECT 
                T.ID AS Id,
                T.GroupeCode AS GroupeCode,
                T.Comment,
                T.TaxAdvalor,
                T.TaxSpecific,
                T.TaxBase,
                T.TaxUnitID AS TaxUnitId,
                T.TaxCurrencyID AS TaxCurrencyId,
                T.TaxSign,
                T.AddCode,
                T.TaxesCalc,
                T.TaxAdvalor2,
                T.TaxSpecific2,
                T.TaxBase2,
                T.TaxEmpty,
                T.TaxUnitID2 AS TaxUnitId2,
                T.TaxCurrencyID2 AS TaxCurrencyId2,
                T.HasException,
                T.BeginDate,
                T.EndDate,
                T.pref AS Pref,
                T.RateDetail,
                T.RateID AS RateId,
                T.PPID,
                T.VTO_sign,
                T.ett_sign AS Ett_sign,
                T.Paymentcode AS PaymentCode,
                T.description AS Description,
                T.CData,                  
                T.ReducedNDSDocCodes        
            FROM [Rates] T
            WHERE T.RateID = 9    
                AND T.ignore_sign = 0
                AND T.BeginDate IS NOT NULL 
                AND T.BeginDate <= @Date
                AND (T.EndDate IS NULL OR T.EndDate >= @Date)
            ORDER BY T.GroupeCode", queryParams)
                .Select(x => СatalogDencryptionHelper.Decrypt(x, _encryptionService))
                .Cast<IRate>()
                .ToList();
            }
        }

        /// <inheritdoc/> 
        public List<IRate> GetNDSRates()
        {
            // No date or ignore_sign filter here: every stored VAT row is returned.
            using (var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                return connection.Query<Rate>(@"
        SELECT 
            T.ID AS Id,
            T.GroupeCode AS GroupeCode,
            T.Comment,
            T.TaxAdvalor,
            T.TaxSpecific,
            T.TaxBase,
            T.TaxUnitID AS TaxUnitId,
            T.TaxCurrencyID AS TaxCurrencyId,
            T.TaxSign,
            T.AddCode,
            T.TaxesCalc,
            T.TaxAdvalor2,
            T.TaxSpecific2,
            T.TaxBase2,
            T.TaxEmpty,
            T.TaxUnitID2 AS TaxUnitId2,
            T.TaxCurrencyID2 AS TaxCurrencyId2,
            T.HasException,
            T.BeginDate,
            T.EndDate,
            T.pref AS Pref,
            T.RateDetail,
            T.RateID AS RateId,
            T.PPID,
            T.VTO_sign,
            T.ett_sign AS Ett_sign,
            T.Paymentcode AS PaymentCode,
            T.description AS Description,
            T.CData,                  
            T.ReducedNDSDocCodes        
        FROM [Rates] T
        WHERE T.RateID = 9    
        ORDER BY T.GroupeCode")
                    .Select(x => СatalogDencryptionHelper.Decrypt(x, _encryptionService))
                    .Cast<IRate>()
                    .ToList();
            }
        }

        /// <inheritdoc/> 
        public List<IRate> GetRatesByTnvedAndType(RateType rateType, string tnved, DateTime requestDate, Guid? countryId)
        {
            using (var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        var queryResolutionParams = new
                        {
                            RequestDate = requestDate,
                            RateType = rateType,
                            Tnved = tnved
                        };

                        // The requested code is returned as GroupeCode. There is no country,
                        // preference or replaced-decree filtering here, and countryId is not used.
                        var result = connection.Query<Rate>(@"
                            SELECT 
                                T.ID,
                                @Tnved AS GroupeCode,
                                T.Comment,
                                T.TaxAdvalor,
                                T.TaxSpecific,
                                T.TaxBase,
                                T.TaxUnitID,
                                T.TaxCurrencyID,
                                T.TaxSign,
                                T.HasException,
                                T.EndDate,
                                T.BeginDate,
                                T.TaxEmpty,
                                T.RateDetail,
                                T.RateID,
                                T.PPID,
                                T.IDPPBegins,
                                T.IDPPEnds,
                                T.arh_sign,
                                T.ignore_sign,
                                T.TaxAdvalor2,
                                T.TaxSpecific2,
                                T.TaxBase2,
                                T.TaxUnitID2,
                                T.TaxCurrencyID2,
                                T.TaxSign2,
                                T.TaxesCalc,
                                T.VTO_sign,
                                T.pref,
                                T.description,
                                T.ett_sign,
                                T.RTX_COD,
                                T.AddCode,
                                T.RateClass,
                                T.Paymentcode,
                                T.CData
                            FROM
                                Rates T
                            WHERE
                                (T.GroupeCode IS NOT NULL 
                                    AND @Tnved IS NOT NULL 
                                    AND substr(@Tnved, 1, length(trim(T.GroupeCode))) = trim(T.GroupeCode))
                                AND T.RateID = @RateType
                                AND T.ignore_sign = 0 
                                AND T.BeginDate IS NOT NULL 
                                AND ((DATE(T.BeginDate) <= DATE(@RequestDate))
                                    AND (T.EndDate IS NULL OR DATE(T.EndDate) >= DATE(@RequestDate)))", queryResolutionParams, transaction)
                            .Select(x => СatalogDencryptionHelper.Decrypt(x, _encryptionService))
                            .Cast<IRate>()
                            .ToList();

                        transaction.Commit();

                        return result;
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <inheritdoc/> 
        public List<IGovermentResolutions> GetGovernmentResolutions(Guid countryId)
        {
            using (var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                return connection.Query<GovermentResolutions>("SELECT * FROM GovermentResolutions WHERE CountryID IS NULL OR CountryID = @CountryId", new { CountryId = countryId })
                        .Cast<IGovermentResolutions>()
                        .ToList();
            }
        }

        /// <inheritdoc/> 
        public List<IRatesCountryIN> GetRatesCountryIn()
        {
            using (var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                return connection.Query<RatesCountryIN>("SELECT * FROM RatesCountryIN")
                        .Cast<IRatesCountryIN>()
                        .ToList();
            }
        }

        /// <inheritdoc/> 
        public decimal GetSborOnDate(DateTime date)
        {
            using (var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                // A missing bound is replaced by a date one day past @date, so open-ended rows
                // still match. With several matches, the row taken depends on row order, since
                // there is no ORDER BY. With no match the fee is 0.
                var rate = connection.QueryFirstOrDefault<Rate>(@"SELECT *
                                    FROM Rates
                                    WHERE RateID = 8
                                    AND @date BETWEEN IFNULL(BeginDate, DATE(@date, '-1 day')) 
                                                    AND IFNULL(EndDate, DATE(@date, '+1 day'))", new { date = date.ToString("yyyy-MM-dd") });

                return rate == null ? 0 : СatalogDencryptionHelper.Decrypt(
                    rate, 
                    _encryptionService)
                    .TaxAdvalor;
            }
        }

        /// <inheritdoc/> 
        public List<Rate> GetImpRates(DateTime date)
        {
            using (var connection = new SqliteConnection(GetConnectionString(_dataSource, SqliteOpenMode.ReadOnly)))
            {
                //фильтр по 54 или 80 постановлдению - ставки ЕТТ
                return connection.Query<Rate>(@"
                SELECT
                    R.*
                FROM
                    Rates R
                JOIN
                    GovermentResolutions gr ON gr.id = R.ppid
                WHERE
                    R.VTO_sign <> 1
                    AND ignore_sign = 0
                    AND R.RateID = 1
                    AND R.BeginDate IS NOT NULL
                    AND DATE(@date) BETWEEN IFNULL(DATE(R.BeginDate), DATE(@date, '-1 day'))
                                                 AND IFNULL(DATE(R.EndDate), DATE(@date, '+1 day'))
                    AND (gr.CountryID IS NULL OR gr.CountryID = 'CB260BDC-9CC0-46CC-87B6-756EC8FC43F9')
                    AND (gr.ID = 'c5414439-ecc3-4f24-a013-201ef44cdf96' OR gr.ID = '72DF1018-660E-4EC2-B5A9-AC09399A900E') --фильтр по 54 или 80 постановлдению - ставки ЕТТ
                ORDER BY R.GroupeCode", new { date = date.ToString("yyyy-MM-dd") })
                        .Select(x => СatalogDencryptionHelper.Decrypt(x, _encryptionService))
                        .ToList();
            }
        }
    }
}
