/*
 * Stores a session's set of dimension keys (store code, NumDT, GoodyNum, Identifier) in the
 * FSDimensions table, then uses that set as a filter on remains and part registry rows. A caller
 * first passes the keys to BulkInsertFSDimensions under one SessionID, then calls the Get methods
 * with the same session ID. Each reader opens its own context and inner-joins its source table to
 * FSDimensions on some or all of the key fields. It then filters by session and materializes the
 * result. The only state the methods share is the FSDimensions table, partitioned by SessionID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using EntityFramework.Utilities;
using System.Data.Entity;
using Sector.Registry.Data;

namespace Sector.Registry.Models
{
    public static class FSDimensionsLogic
    {
        /// <summary>
        /// Replaces the stored keys of one session with the given list, so calling it again for the
        /// same session does not pile up duplicates.
        /// </summary>
        public static void BulkInsertFSDimensions(List<FSDimension> list)
        {
            // An empty list returns before any database work, so rows already stored for the
            // session are kept.
            if (list.Count == 0) return;

            // Only the first element's SessionID chooses which rows are deleted; elements carrying
            // other session IDs are still inserted, but their old rows stay.
            var sessionID = list[0].SessionID;
            using (var context = Configuration.Context())
            {
                try
                {
                    // EF CommandTimeout is in seconds, so 1080 allows each command 18 minutes;
                    // every method here sets the same value.
                    context.Database.CommandTimeout = 1080;

                    // Удаляем данные, вос-но не пересоздавая таблицу
                    EFBatchOperation.For(context, context.Set<FSDimension>()).Where(b => b.SessionID == sessionID)
                        .Delete();

                    // Вот он - быстрый метод вставки!!!
                    EFBatchOperation.For(context, context.Set<FSDimension>()).InsertAll(list);
                } 
                catch (Exception)
                {
                    // A bare throw passes the original exception and stack trace to the caller
                    // after the using block disposes the context.
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the remains of the given period whose four-field dimension key matches a key
        /// stored for the session. Because it is an inner join, a key stored twice in the session
        /// yields each matching remain twice.
        /// </summary>
        public static List<FSPartRemain> GetRemainsFromDimensionsTable(Guid sessionID, DateTime period)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 1080;

                /// Получаем остатки
                var remains = context.FSPartRemains;
                /// Получаем размерности
                var dimensions = context.FSDimensions;

                // The anonymous key types must have the same member names and types on both sides
                // for the join to compile; EF translates the join and filter into one SQL query.
                var regis = remains.Join(dimensions,
                    r => new {
                        r.Dimensions.StoreCode, r.Dimensions.NumDT,
                        r.Dimensions.GoodyNum, r.Dimensions.Identifier},
                    d => new {
                        d.StoreCode, d.NumDT, d.GoodyNum, d.Identifier },
                    (r, d) => new { r, d }
                    ).Where(h => h.d.SessionID == sessionID && h.r.Period == period).Select(h => h.r);

                // ToList runs the query while the context is still open; returning the lazy query
                // would fail once the using block disposes the context.
                return regis.ToList();
            }
        }

        /// <summary>
        /// Same four-field match as the remains query, but over registry rows of one period whose
        /// CreateDate is at or before endDate, inclusive.
        /// </summary>
        public static List<FSPartRegistry> GetPartsFromDimensionsTable(Guid sessionID, DateTime period, DateTime endDate)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 1080;

                /// Получаем остатки
                var regs = context.FSPartRegistries;
                /// Получаем размерности
                var dimensions = context.FSDimensions;

                var parts = regs.Join(dimensions,
                    r => new
                    {
                        r.Dimensions.StoreCode,
                        r.Dimensions.NumDT,
                        r.Dimensions.GoodyNum,
                        r.Dimensions.Identifier
                    },
                    d => new { d.StoreCode, d.NumDT, d.GoodyNum, d.Identifier },
                    (r, d) => new { r, d }
                ).Where(h => h.d.SessionID == sessionID && h.r.Period == period && h.r.CreateDate <= endDate).Select(h => h.r);

                return parts.ToList();
            }
        }

        /// <summary>
        /// Takes every registry row matching the session's keys in any period, sorted by
        /// MovementKind so rows of the same kind come together.
        /// </summary>
        public static List<FSPartRegistry> GetPartsFromDimensionsTable(Guid sessionID)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 1080;

                /// Получаем остатки
                var regs = context.FSPartRegistries;
                /// Получаем размерности
                var dimensions = context.FSDimensions;

                var parts = regs.Join(dimensions,
                                r => new { r.Dimensions.StoreCode, r.Dimensions.NumDT,
                                    r.Dimensions.GoodyNum, r.Dimensions.Identifier },
                                d => new { d.StoreCode, d.NumDT, d.GoodyNum, d.Identifier },
                                (p, d) => new { p, d }
                            ).Where(h => h.d.SessionID == sessionID).OrderBy(h => h.p.MovementKind).Select(h => h.p);

                return parts.ToList();
            }
        }

        /// <summary>
        /// Returns only Receipt rows that match the session's keys on all four fields, with no date
        /// or period limit and no ordering.
        /// </summary>
        public static List<FSPartRegistry> GetReceiptsFromDimensionsTable(Guid sessionID)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 1080;

                /// Получаем остатки
                var regs = context.FSPartRegistries;
                /// Получаем размерности
                var dimensions = context.FSDimensions;

                var parts = regs.Join(dimensions,
                                r => new
                                {
                                    r.Dimensions.StoreCode,
                                    r.Dimensions.NumDT,
                                    r.Dimensions.GoodyNum,
                                    r.Dimensions.Identifier
                                },
                                d => new { d.StoreCode, d.NumDT, d.GoodyNum, d.Identifier },
                                (p, d) => new { p, d }
                            ).Where(h => h.d.SessionID == sessionID && h.p.MovementKind == MovementKind.Receipt).Select(h => h.p);

                return parts.ToList();
            }
        }
        /// <summary>
        /// Leaves Identifier out of the join key. A stored key with store code S, NumDT N and
        /// GoodyNum G therefore matches receipts with S, N and G whatever their Identifier. Several
        /// session rows that differ only by Identifier multiply each matching receipt.
        /// </summary>
        public static List<FSPartRegistry> GetReceiptsFromDimensionsTableIgnoreFSIdentifier(Guid sessionID)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 1080;

                /// Получаем остатки
                var regs = context.FSPartRegistries;
                /// Получаем размерности
                var dimensions = context.FSDimensions;

                var parts = regs.Join(dimensions,
                                r => new
                                {
                                    r.Dimensions.StoreCode,
                                    r.Dimensions.NumDT,
                                    r.Dimensions.GoodyNum
                                },
                                d => new { d.StoreCode, d.NumDT, d.GoodyNum },
                                (p, d) => new { p, d }
                            ).Where(h => h.d.SessionID == sessionID && h.p.MovementKind == MovementKind.Receipt).Select(h => h.p);

                return parts.ToList();
            }
        }

        /// <summary>
        /// Leaves GoodyNum out of the join key, so receipts match on store code, NumDT and
        /// Identifier alone.
        /// </summary>
        public static List<FSPartRegistry> GetReceiptsFromDimensionsTableWithoutGoodyNum(Guid sessionID)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 1080;

                /// Получаем остатки
                var regs = context.FSPartRegistries;
                /// Получаем размерности
                var dimensions = context.FSDimensions;

                var parts = regs.Join(dimensions,
                                r => new
                                {
                                    r.Dimensions.StoreCode,
                                    r.Dimensions.NumDT,
                                    r.Dimensions.Identifier
                                },
                                d => new { d.StoreCode, d.NumDT, d.Identifier },
                                (p, d) => new { p, d }
                            ).Where(h => h.d.SessionID == sessionID && h.p.MovementKind == MovementKind.Receipt).Select(h => h.p);

                return parts.ToList();
            }
        }

        /// <summary>
        /// Matches receipts on store code and Identifier only, keeping those created at or before
        /// date, inclusive. They are ordered by CreateDate, then NumDT, then GoodyNum. For example,
        /// two receipts with the same CreateDate and NumDT values 5 and 7 come out in that order.
        /// </summary>
        public static List<FSPartRegistry> GetReceiptsFromDimensionsTableByIdentifier(Guid sessionID, DateTime date)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 1080;
                // Assigning a no-op to Database.Log discards EF's SQL log output for this context.
                context.Database.Log = (s) => { };

                /// Получаем остатки
                var regs = context.FSPartRegistries;
                /// Получаем размерности
                var dimensions = context.FSDimensions;

                var parts = regs.Join(dimensions,
                                r => new { r.Dimensions.StoreCode, r.Dimensions.Identifier},
                                d => new { d.StoreCode, d.Identifier },
                                (p, d) => new { p, d }
                            )
                            .Where(h => h.d.SessionID == sessionID
                                && h.p.MovementKind == MovementKind.Receipt
                                && h.p.CreateDate <= date
                                )
                            .OrderBy(h => h.p.CreateDate)
                            .ThenBy(h => h.p.Dimensions.NumDT)
                            .ThenBy(h => h.p.Dimensions.GoodyNum)
                            .Select(h => h.p);

                return parts.ToList();
            }
        }

        /// <summary>
        /// Returns the latest Period found in FSPartRemains, or DateTime.MinValue when the table
        /// has no rows.
        /// </summary>
        public static DateTime GetMaxPeriodRemains()
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 1080;

                // The Any check runs first because Max over an empty set of non-nullable dates
                // throws in EF; this means two queries when the table has rows.
                if (context.FSPartRemains.Any())
                    return context.FSPartRemains.Max(a => a.Period);
            }

            return DateTime.MinValue;
        }
    }
}
