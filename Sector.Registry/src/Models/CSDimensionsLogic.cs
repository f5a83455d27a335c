/*
 * Stages one session's dimension keys in the FSDimensions table and then reads part registry and
 * remains rows whose dimension fields match those staged keys. BulkInsertFSDimensions has to run
 * first for a session, because most reads join on that table and filter by the session ID it
 * wrote. Every method opens and disposes its own context and gives it the same long command
 * timeout. Each method runs its query with ToList before the context is disposed. The join keys
 * differ by method: four fields, three without GoodyNum, StoreCode and NumDT, or StoreCode and
 * Identifier, and GetMovementDataByDtNumbers reads the registry alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sector.Registry.Data;
using System.Data.Entity;
using Sector.Registry.Models;

namespace Sector.Registry.Models
{
    public static class CSDimensionsLogic
    {
        /// <summary>
        /// 1080 seconds is 18 minutes, applied to every context opened in this class.
        /// </summary>
        private const int BulkCommandTimeoutSeconds = 1080;

        /// <summary>
        /// Replaces the staged rows of a session by deleting them and then inserting the list; the
        /// session is taken from the first item only, so rows are deleted just for
        /// list[0].SessionID while every item is inserted with its own value.
        /// </summary>
        public static void BulkInsertFSDimensions(List<FSDimension> list)
        {
            // An empty list returns before any context is opened, so rows already staged for any
            // session stay in place.
            if (list.Count == 0)
                return;

            var sessionID = list[0].SessionID;
            using (var context = Configuration.Context())
            {
                try
                {
                    // The timeout is set before the batch calls so both the delete and the insert
                    // run under it.
                    context.Database.CommandTimeout = BulkCommandTimeoutSeconds;

                    // Deleting the session's earlier rows first means a rerun with the same
                    // session replaces its keys rather than adding a second copy that would double
                    // the join results below.
                    EntityFramework.Utilities.EFBatchOperation.For(context, context.Set<FSDimension>())
                        .Where(b => b.SessionID == sessionID)
                        .Delete();

                    EntityFramework.Utilities.EFBatchOperation.For(context, context.Set<FSDimension>()).InsertAll(list);
                }
                catch (Exception)
                {
                    // A bare throw rethrows the original exception with its stack trace; the using
                    // block still disposes the context on the way out.
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns remains whose four-field dimension key matches a staged row of the session and
        /// whose Period equals the given value exactly; as an inner join, a remain that matches two
        /// staged rows comes back twice.
        /// </summary>
        public static List<CSPartRemain> GetRemainsFromDimensionsTable(Guid sessionID, DateTime period)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = BulkCommandTimeoutSeconds;

                var remains = context.CSPartRemains;
                var dims = context.FSDimensions;

                // The anonymous key types on both sides take their property names from the member
                // names, so they line up field for field; the whole expression becomes one SQL
                // query that runs at ToList.
                return remains
                    .Join(
                        dims,
                        r => new { r.Dimensions.StoreCode, r.Dimensions.NumDT, r.Dimensions.GoodyNum, r.Dimensions.Identifier },
                        d => new { d.StoreCode, d.NumDT, d.GoodyNum, d.Identifier },
                        (r, d) => new { r, d }
                    )
                    .Where(h => h.d.SessionID == sessionID && h.r.Period == period)
                    .Select(h => h.r)
                    .ToList();
            }
        }

        /// <summary>
        /// Same join as the remains query, with an added inclusive bound: a part with CreateDate
        /// equal to endDate is kept.
        /// </summary>
        public static List<CSPartRegistry> GetPartsFromDimensionsTable(Guid sessionID, DateTime period, DateTime endDate)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = BulkCommandTimeoutSeconds;

                var parts = context.CSPartRegistries;
                var dims = context.FSDimensions;

                return parts
                    .Join(
                        dims,
                        p => new { p.Dimensions.StoreCode, p.Dimensions.NumDT, p.Dimensions.GoodyNum, p.Dimensions.Identifier },
                        d => new { d.StoreCode, d.NumDT, d.GoodyNum, d.Identifier },
                        (p, d) => new { p, d }
                    )
                    .Where(h => h.d.SessionID == sessionID && h.p.Period == period && h.p.CreateDate <= endDate)
                    .Select(h => h.p)
                    .ToList();
            }
        }

        /// <summary>
        /// Returns every registry part matching the session's staged keys, with no period filter,
        /// sorted by MovementKind, which sorts on the enum's stored values.
        /// </summary>
        public static List<CSPartRegistry> GetPartsFromDimensionsTable(Guid sessionID)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = BulkCommandTimeoutSeconds;

                var parts = context.CSPartRegistries;
                var dims = context.FSDimensions;

                return parts
                    .Join(
                        dims,
                        p => new { p.Dimensions.StoreCode, p.Dimensions.NumDT, p.Dimensions.GoodyNum, p.Dimensions.Identifier },
                        d => new { d.StoreCode, d.NumDT, d.GoodyNum, d.Identifier },
                        (p, d) => new { p, d }
                    )
                    .Where(h => h.d.SessionID == sessionID)
                    .OrderBy(h => h.p.MovementKind)
                    .Select(h => h.p)
                    .ToList();
            }
        }

        /// <summary>
        /// Limits the four-field join to parts whose MovementKind is Receipt.
        /// </summary>
        public static List<CSPartRegistry> GetReceiptsFromDimensionsTable(Guid sessionID)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = BulkCommandTimeoutSeconds;

                var parts = context.CSPartRegistries;
                var dims = context.FSDimensions;

                return parts
                    .Join(
                        dims,
                        p => new { p.Dimensions.StoreCode, p.Dimensions.NumDT, p.Dimensions.GoodyNum, p.Dimensions.Identifier },
                        d => new { d.StoreCode, d.NumDT, d.GoodyNum, d.Identifier },
                        (p, d) => new { p, d }
                    )
                    .Where(h => h.d.SessionID == sessionID && h.p.MovementKind == MovementKind.Receipt)
                    .Select(h => h.p)
                    .ToList();
            }
        }

        /// <summary>
        /// The key leaves out GoodyNum, so a receipt matches any staged row with the same
        /// StoreCode, NumDT and Identifier; with staged GoodyNum values 1 and 2 for one such key,
        /// the receipt is returned twice.
        /// </summary>
        public static List<CSPartRegistry> GetReceiptsFromDimensionsTableWithoutGoodyNum(Guid sessionID)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = BulkCommandTimeoutSeconds;

                var parts = context.CSPartRegistries;
                var dims = context.FSDimensions;

                return parts
                    .Join(
                        dims,
                        p => new { p.Dimensions.StoreCode, p.Dimensions.NumDT, p.Dimensions.Identifier },
                        d => new { d.StoreCode, d.NumDT, d.Identifier },
                        (p, d) => new { p, d }
                    )
                    .Where(h => h.d.SessionID == sessionID && h.p.MovementKind == MovementKind.Receipt)
                    .Select(h => h.p)
                    .ToList();
            }
        }

        /// <summary>
        /// Joins on StoreCode and NumDT alone, so every receipt under a staged document number at
        /// that store matches, whatever its GoodyNum or Identifier.
        /// </summary>
        public static List<CSPartRegistry> GetReceiptsByNumDTFromDimensionsTable(Guid sessionID)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = BulkCommandTimeoutSeconds;

                var parts = context.CSPartRegistries;
                var dims = context.FSDimensions;

                return parts
                    .Join(
                        dims,
                        p => new { p.Dimensions.StoreCode, p.Dimensions.NumDT },
                        d => new { d.StoreCode, d.NumDT },
                        (p, d) => new { p, d }
                    )
                    .Where(h => h.d.SessionID == sessionID && h.p.MovementKind == MovementKind.Receipt)
                    .Select(h => h.p)
                    .ToList();
            }
        }

        /// <summary>
        /// Checks Any before Max because Max over an empty set cannot produce a non-nullable
        /// DateTime and throws; this makes two database round trips.
        /// </summary>
        public static DateTime GetMaxPeriodRemains()
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = BulkCommandTimeoutSeconds;

                if (context.CSPartRemains.Any())
                {
                    return context.CSPartRemains.Max(a => a.Period);
                }
            }
            // DateTime.MinValue signals that the remains table has no rows.
            return DateTime.MinValue;
        }

        /// <summary>
        /// Joins on StoreCode and Identifier only, then narrows the result to one store, a set of
        /// identifiers and parts created on or before date, projected into MovementData.
        /// </summary>
        public static List<MovementData> GetRelevantMovementData(Guid sessionID, string storeCode, List<string> identifiers, DateTime date)
        {
            // Null or empty identifiers return an empty list with no database call, and the
            // Contains filter below never receives an empty list.
            if (identifiers == null || !identifiers.Any())
            {
                return new List<MovementData>();
            }

            // Only the argument is upper-cased, so "abc" becomes "ABC"; the stored StoreCode is
            // compared as it is, and a null storeCode stays null.
            string upperStoreCode = storeCode?.ToUpper();

            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = BulkCommandTimeoutSeconds;

                // Both sources are read without change tracking, since rows are only projected and
                // returned.
                var partsQuery = context.CSPartRegistries.AsNoTracking();
                var dimsQuery = context.FSDimensions.AsNoTracking();

                // identifiers.Contains becomes an SQL IN list, so the query grows with the number
                // of identifiers; the inner join can repeat a part once for each staged row with
                // the same store and identifier.
                return partsQuery
                    .Join(
                        dimsQuery,
                        p => new { p.Dimensions.StoreCode, p.Dimensions.Identifier },
                        d => new { d.StoreCode, d.Identifier },
                        (p, d) => new { PartRegistry = p, DimensionInfo = d }
                    )
                    .Where(joined => joined.DimensionInfo.SessionID == sessionID)
                    .Select(joined => joined.PartRegistry)
                    .Where(p =>
                        p.Dimensions.StoreCode == upperStoreCode &&
                        identifiers.Contains(p.Dimensions.Identifier) &&
                        p.CreateDate <= date)
                    .Select(p => new MovementData
                    {
                        Id = p.Id,
                        Dimensions = p.Dimensions,
                        Quantity = p.Resources.Quantity,
                        MovementKind = p.MovementKind,
                        LimitDate = p.Attributes.LimitDate,
                        Name = p.Attributes.Name,
                        TnvedCode = p.Attributes.TnvedCode,
                        Consignor = p.Attributes.Consignor,
                        CurrencyId = p.Attributes.CurrencyId,
                        Brand = p.Attributes.Brand,
                        QtyUnitId = p.Attributes.QtyUnitId,
                        PackingViewId = p.Attributes.PackingViewId,
                        Manufacturer = p.Attributes.Manufacturer,
                        PreviousReceiptNumDt = p.Attributes.PreviousReceiptNumDt,
                        ReceiptProcedure = p.Attributes.ReceiptProcedure,
                        OriginCountryId = p.Attributes.OriginCountryId,
                        RegNoOis = p.Attributes.RegNoOis,
                        MnrAstana = p.Attributes.MnrAstana
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// Retrieves movement data for specific DT numbers.
        /// </summary>
        public static List<MovementData> GetMovementDataByDtNumbers(Guid sessionID, List<string> dtNumbers, DateTime date)
        {
            if (dtNumbers == null || !dtNumbers.Any())
            {
                return new List<MovementData>();
            }

            // Drops null, empty or whitespace entries and removes exact duplicates, so ["A", " ",
            // "A", "B"] becomes ["A", "B"].
            var validDtNumbers = dtNumbers
                .Where(dt => !string.IsNullOrWhiteSpace(dt))
                .Distinct()
                .ToList();

            // A list that held only blank entries ends here, before a context is opened.
            if (!validDtNumbers.Any())
            {
                return new List<MovementData>();
            }

            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = BulkCommandTimeoutSeconds;

                var partsQuery = context.CSPartRegistries.AsNoTracking();

                // Reads the registry directly, with no join on the staged dimension rows, keeping
                // receipts whose NumDT is in the list and whose CreateDate is on or before date.
                return partsQuery
                    .Where(p =>
                        validDtNumbers.Contains(p.Dimensions.NumDT) &&
                        p.MovementKind == MovementKind.Receipt &&
                        p.CreateDate <= date)
                    .Select(p => new MovementData
                    {
                        Id = p.Id,
                        Dimensions = p.Dimensions,
                        Quantity = p.Resources.Quantity,
                        MovementKind = p.MovementKind,
                        LimitDate = p.Attributes.LimitDate,
                        Name = p.Attributes.Name,
                        TnvedCode = p.Attributes.TnvedCode,
                        Consignor = p.Attributes.Consignor,
                        CurrencyId = p.Attributes.CurrencyId,
                        Brand = p.Attributes.Brand,
                        QtyUnitId = p.Attributes.QtyUnitId,
                        PackingViewId = p.Attributes.PackingViewId,
                        Manufacturer = p.Attributes.Manufacturer,
                        PreviousReceiptNumDt = p.Attributes.PreviousReceiptNumDt,
                        ReceiptProcedure = p.Attributes.ReceiptProcedure,
                        OriginCountryId = p.Attributes.OriginCountryId,
                        RegNoOis = p.Attributes.RegNoOis,
                        MnrAstana = p.Attributes.MnrAstana
                    })
                    .ToList();
            }
        }
    }
}
