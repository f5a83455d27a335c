/*
 * Writes and removes rows of a generic registry table in SQL Server through Entity Framework, and
 * rebuilds the derived remains and turnover totals month by month with a stored procedure whose
 * name comes from StoredprocCreator. Posting bulk-inserts registry rows and marks the source
 * document row held; unposting deletes rows by recorder and clears that mark. The "Scoped"
 * variants also recalculate totals inside the same transaction. Every caller-supplied document
 * table name passes a pattern check before being spliced into SQL, and IterateMonth supplies the
 * months each recalculation walks through. Read methods open a short-lived context per call and
 * materialize results before it is disposed.
 */
using EntityFramework.Metadata;
using EntityFramework.Metadata.Extensions;
using EntityFramework.Utilities;
using Sector.Registry.Data;
using Sector.Registry.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using System.Data.Entity;
using System.Data.Common;
using IsolationLevel = System.Transactions.IsolationLevel;

namespace Sector.Registry.Models
{
    /// <summary>
    /// The three type parameters bind one registry table to its remains and turnovers tables.
    /// TRegistry rows are inserted and deleted here, while TRemain and TTurnover are only read; the
    /// stored procedure named by StoredprocCreator for the same three types is what recalculates
    /// them.
    /// </summary>
    public class RegistryLogic<TRegistry, TRemain, TTurnover>
        where TRegistry : Registry
        where TRemain : RegistryTotal
        where TTurnover : RegistryTotal
    {
        /// <summary>
        /// Allows one or more letters, digits, underscores, dots and square brackets, so
        /// "[Docs].[Orders]" matches while a name containing a space, quote, dash or semicolon does
        /// not.
        /// </summary>
        private static readonly Regex TableNamePattern = new Regex(@"^[A-Za-z0-9_\.\[\]]+$");

        /// <summary>
        /// These four per-call values are stamped onto records. Each Post or Unpost overwrites
        /// them, so they hold whatever the most recent call on this instance set.
        /// </summary>
        private DateTime Period { get; set; }
        private DateTime CreateDate { get; set; }
        private Guid RecorderId { get; set; }
        private MovementKind MovementKind { get; set; }

        /// <summary>
        /// Guards every method that splices docTableName into SQL text, because a table name cannot
        /// be sent as a SqlParameter. A null or non-matching name throws ArgumentException before
        /// any connection or transaction is opened.
        /// </summary>
        private static void EnsureSafeTableName(string tableName)
        {
            if (tableName == null || !TableNamePattern.IsMatch(tableName))
                throw new ArgumentException("Invalid table name.", nameof(tableName));
        }

        /// <summary>
        /// Returns true when the given table has an IsPartReserve column. This lets the same post
        /// and unpost code serve document tables both with and without that column.
        /// </summary>
        private bool IsPartReserveExists(StockContext context, string tableName)
        {
            // OBJECT_ID yields NULL for an unknown table, and that NULL matches no sys.columns
            // row, so a missing table gives 0 instead of raising an error.
            const string sql = @"
                SELECT CASE 
                    WHEN EXISTS (
                        SELECT 1 
                        FROM sys.columns 
                        WHERE name = @columnName 
                          AND object_id = OBJECT_ID(@tableName)
                    ) 
                    THEN 1 
                    ELSE 0 
                END";

            // Both names travel as parameters, so this lookup needs no pattern check of its own.
            // The CASE always returns exactly one row, which First reads.
            return context.Database.SqlQuery<int>(sql,
                new SqlParameter("@columnName", "IsPartReserve"),
                new SqlParameter("@tableName", tableName)
            ).First() == 1;
        }
        /// <summary>
        /// Stamps each record with the creation date, its period, the recorder and the movement
        /// kind, then bulk-inserts them. It then marks the document row held and, when the table
        /// has the column, stores the part-reserve flag, committing everything together. Totals are
        /// not recalculated here.
        /// </summary>
        public void Post(DateTime createDate, Guid recorderId, MovementKind movementKind, ICollection<TRegistry> records,
            string docTableName, Guid docId, bool isPartReserv)
        {
            // Validation runs before the instance properties are overwritten, so a rejected name
            // leaves them as they were.
            EnsureSafeTableName(docTableName);

            // Every inserted record gets the same value from EndMonth, so all rows of one posting
            // share one period.
            this.Period = createDate.EndMonth();
            this.CreateDate = createDate;
            this.RecorderId = recorderId;
            this.MovementKind = movementKind;

            // The records are changed in place, so the caller's collection carries these stamped
            // values even if the insert later fails.
            foreach (var registry in records)
            {
                registry.CreateDate = this.CreateDate;
                registry.Period = this.Period;
                registry.RecorderId = this.RecorderId;
                registry.MovementKind = this.MovementKind;
            }

            var options = new TransactionOptions
            {
                IsolationLevel = IsolationLevel.ReadCommitted
            };

            // With Required, an enclosing ambient scope is joined instead of a new one being
            // created. That outer scope must also use ReadCommitted, and the commit becomes final
            // only when it completes.
            using (var scope = new TransactionScope(TransactionScopeOption.Required, options))
            {
                using (var context = Configuration.Context())
                {
                    using (var transaction = context.Database.BeginTransaction())
                    {
                        try
                        {
                            context.Database.CommandTimeout = 360 * 3; // 18 минут
                            // EFBatchOperation sends the rows in batches of 300 rather than
                            // through change tracking.
                            EFBatchOperation.For(context, context.Set<TRegistry>())
                                            .InsertAll(records, null, 300);
                            context.SaveChanges();

                            var id = new SqlParameter("@id", docId);
                            var isPartReservParam = new SqlParameter("@isPartReserv", isPartReserv);

                            // The held flag is set only after the insert has succeeded, and @id
                            // matches the document by its ID column.
                            context.Database.ExecuteSqlCommand($"UPDATE {docTableName} SET IsHeld = 1 WHERE ID = @id", id);

                            // The column check runs on every call inside the open transaction, so
                            // the part-reserve update is applied only to document tables that have
                            // the column.
                            if (IsPartReserveExists(context, docTableName))
                            {
                                context.Database.ExecuteSqlCommand(
                                    $"UPDATE {docTableName} SET IsPartReserve = @isPartReserv WHERE ID = @id",
                                    id, isPartReservParam);
                            }

                            // Both Commit and scope.Complete are needed. Any exception above goes
                            // to the catch, which rolls back and rethrows, so Complete is never
                            // reached and the scope rolls back as well.
                            transaction.Commit();
                        }
                        catch
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }

                // Complete only votes to commit; when this scope created the transaction, the
                // commit happens as the using block disposes it.
                scope.Complete();
            }
        }

        /// <summary>
        /// Follows the same flow as the overload above, but stamps only RecorderId and
        /// MovementKind. CreateDate and Period stay as the caller set them on each record, and the
        /// command timeout is 280 seconds, set before the transaction starts.
        /// </summary>
        public void Post(Guid recorderId, MovementKind movementKind, ICollection<TRegistry> records,
            string docTableName, Guid docId, bool isPartReserv)
        {
            EnsureSafeTableName(docTableName);

            this.RecorderId = recorderId;
            this.MovementKind = movementKind;

            foreach (var registry in records)
            {
                registry.RecorderId = this.RecorderId;
                registry.MovementKind = this.MovementKind;
            }

            var options = new TransactionOptions
            {
                IsolationLevel = IsolationLevel.ReadCommitted
            };

            using (var scope = new TransactionScope(TransactionScopeOption.Required, options))
            {
                using (var context = Configuration.Context())
                {
                    // These 280 seconds apply to the batch insert, the column check and both
                    // updates.
                    context.Database.CommandTimeout = 280;
                    using (var transaction = context.Database.BeginTransaction())
                    {
                        try
                        {
                            EFBatchOperation.For(context, context.Set<TRegistry>())
                                            .InsertAll(records, null, 300);
                            context.SaveChanges();

                            var id = new SqlParameter("@id", docId);
                            var isPartReservParam = new SqlParameter("@isPartReserv", isPartReserv);

                            context.Database.ExecuteSqlCommand($"UPDATE {docTableName} SET IsHeld = 1 WHERE ID = @id", id);

                            if (IsPartReserveExists(context, docTableName))
                            {
                                context.Database.ExecuteSqlCommand(
                                    $"UPDATE {docTableName} SET IsPartReserve = @isPartReserv WHERE ID = @id",
                                    id, isPartReservParam);
                            }

                            transaction.Commit();
                        }
                        catch
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }

                scope.Complete();
            }
        }

        // ускоренный вариант расчета регистров.
        public void PostAndRecalcScoped(ICollection<TRegistry> records, string docTableName, Guid docId,
            DateTime startPeriod, bool withoutRecalcRemains, bool isPartReserv)
        {
            // Unlike the Post overloads, this method stamps nothing on the records, so RecorderId,
            // dates, period and movement kind must already be set by the caller.
            EnsureSafeTableName(docTableName);

            var options = new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted };
            using (var scope = new TransactionScope(TransactionScopeOption.Required, options))
            {
                using (var context = Configuration.Context())
                { 
                    context.Database.CommandTimeout = 480; // 8 минут
                    using (var transaction = context.Database.BeginTransaction())
                    {
                        try
                        {
                            // Batches here are 380 rows per round trip instead of 300.
                            EFBatchOperation
                                .For(context, context.Set<TRegistry>())
                                .InsertAll(records, null, 380);
                            context.SaveChanges();

                            // When withoutRecalcRemains is true, the totals are left untouched and
                            // only the insert and the document flags run.
                            if (!withoutRecalcRemains)
                            {
                                var sp = StoredprocCreator<TRegistry, TRemain, TTurnover>.CalculateTotalName();                                
                                
                                // Calls the totals procedure once per month, from startPeriod
                                // through the current month, inside the same transaction as the
                                // insert. The procedure therefore sees the new rows, and a failure
                                // in any month rolls back the insert too.
                                foreach (var date in IterateMonth(startPeriod))
                                {
                                    var param = new SqlParameter("@Period", date);
                                    // The procedure name comes from StoredprocCreator rather than
                                    // from the caller and is placed after the Registries schema;
                                    // the period travels as a parameter.
                                    context.Database.ExecuteSqlCommand($"exec Registries.{sp} @Period", param);
                                }
                            }
                            var id = new SqlParameter("@id", docId);
                            var isPartReservParam = new SqlParameter("@isPartReserv", isPartReserv);
                            // The document flags are written only after every monthly
                            // recalculation has succeeded.
                            context.Database.ExecuteSqlCommand($"UPDATE {docTableName} SET IsHeld = 1 WHERE ID = @id", id);

                            if (IsPartReserveExists(context, docTableName))
                            {
                                context.Database.ExecuteSqlCommand($"UPDATE {docTableName} SET IsPartReserve = @isPartReserv WHERE ID = @id", id, isPartReservParam);
                            }

                            transaction.Commit();
                        }
                        catch
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
                scope.Complete();
            }
        }

        // Метод выполнения операции периода
        private static void ExecutePeriod(DateTime period, string storedProcedureName, int sqlTimeoutSeconds, TimeSpan transactionTimeout)
        {
            // Each month gets its own transaction with the caller's timeout, so a long run commits
            // month by month instead of holding one transaction open across all months.
            var transactionOptions = new TransactionOptions
            {
                IsolationLevel = IsolationLevel.ReadCommitted,
                Timeout = transactionTimeout
            };

            // The async flow option lets the ambient transaction follow async continuations; the
            // call below runs synchronously inside it.
            using (var scope = new TransactionScope(
                TransactionScopeOption.Required, 
                transactionOptions, 
                TransactionScopeAsyncFlowOption.Enabled))
            {
                using (var context = Configuration.Context())
                {
                    // The command timeout is set separately from the transaction timeout, and
                    // either limit can end the month's work.
                    context.Database.CommandTimeout = sqlTimeoutSeconds;
                    
                    try
                    {
                        // SqlDbType.Date sends only the date part, so any time of day on the
                        // period is dropped before the procedure receives it.
                        var parameter = new SqlParameter
                        {
                            ParameterName = "@Period",
                            SqlDbType = SqlDbType.Date,
                            Value = period
                        };

                        context.Database.ExecuteSqlCommand(
                            $"EXEC Registries.{storedProcedureName} @Period", 
                            parameter);

                        // Complete is reached only after the procedure returns. On an exception
                        // the scope is disposed without it, and that month's work rolls back.
                        scope.Complete();
                    }
                    catch (Exception ex)
                    {
                        // The SQL error number is used only when the inner exception is a
                        // SqlException; otherwise the outer message is used. The wrapper keeps the
                        // original exception as its InnerException and names the period, formatted
                        // yyyy-MM-dd.
                        var sqlException = ex.InnerException as SqlException;
                        var errorDetails = sqlException != null 
                            ? $"SQL Error Number: {sqlException.Number}, Message: {sqlException.Message}" 
                            : ex.Message;
                            
                        throw new InvalidOperationException(
                            $"Failed to process period {period:yyyy-MM-dd}: {errorDetails}", ex);
                    }
                }
            }
        }

        // Метод отправки прогресса
        private static void ReportProgress(IProgress<double> progress, int processedPeriods, int totalPeriods)
        {
            // A missing reporter or a zero total makes this a no-op, which also stops 0/0 from
            // being reported as NaN.
            if (progress == null || totalPeriods == 0)
                return;

            try
            {
                // For example, 3 of 12 periods gives 3.0 / 12 * 100 = 25.0. The cast to double
                // before dividing prevents integer division from truncating to 0.
                var progressPercentage = (double)processedPeriods / totalPeriods * 100;
                progress.Report(progressPercentage);
            }
            catch (Exception ex)
            {
                // An exception thrown by the reporter is wrapped and rethrown. This stops
                // RecalculateByMonth even though the month just reported has already committed.
                throw new InvalidOperationException(
                    $"Progress reporting failed for {processedPeriods}/{totalPeriods} periods: {ex.Message}", ex);
            }
        }
        /// <summary>
        /// Returns the earliest Period in the remains table, or DateTime.MinValue when the table is
        /// empty; IterateMonth treats MinValue as the current month only.
        /// </summary>
        public static DateTime GetMinPeriodRemains()
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 360 * 3; // 18 минут
                var set = context.Set<TRemain>();
                // Any and Min are two separate queries. The check prevents Min from running over
                // an empty set, which Entity Framework cannot materialize into a non-nullable
                // DateTime.
                return set.Any() ? set.Min(r => r.Period) : DateTime.MinValue;
            }
        }

        // Пересчет регистра по месяцам
        public void RecalculateByMonth(IProgress<double> progress = null)
        {
            // With an empty remains table, this recalculates only the current month.
            RecalculateByMonth(GetMinPeriodRemains(), progress);
        }

        public void RecalculateByMonth(DateTime startPeriod, IProgress<double> progress = null)
        {
            // Each month's transaction may run up to two hours, matching the 7200-second command
            // timeout passed below.
            var transactionTimeout = TimeSpan.FromHours(2);

            // Вычисляем список всех периодов и выполняем пересчет по очереди
            var periods = IterateMonth(startPeriod).ToList();
            // The procedure name is resolved once and reused for every month.
            var storedProcedureName = StoredprocCreator<TRegistry, TRemain, TTurnover>.CalculateTotalName();
            // Materializing the months first gives progress a fixed denominator.
            var totalPeriods = periods.Count;
            var processedPeriods = 0;

            // Months run in order, each committed on its own. If one throws, the loop stops:
            // earlier months stay recalculated, later ones are untouched, and the last progress
            // report is for the final month that succeeded.
            foreach (var period in periods)
            {
                ExecutePeriod(period, storedProcedureName, sqlTimeoutSeconds: 7200, transactionTimeout);
                processedPeriods++;
                // Progress is reported only after a month commits, so 100 appears only once the
                // last month is done.
                ReportProgress(progress, processedPeriods, totalPeriods);
            }
        }

        /// <summary>
        /// Deletes every registry row of the recorder but leaves the document row and the totals
        /// alone. A default TransactionScope uses Serializable isolation, not the ReadCommitted
        /// used by the other write methods.
        /// </summary>
        public void Unpost(DateTime documentDate, Guid recorderId)
        {
            this.Period = documentDate.EndMonth();
            this.CreateDate = documentDate;
            this.RecorderId = recorderId;

            using (var scope = new TransactionScope())
            {
                using (var context = Configuration.Context())
                {
                    context.Database.CommandTimeout = 280;
                    // EFBatchOperation turns the Where into one set-based DELETE, so no rows are
                    // loaded into the context first.
                    EFBatchOperation.For(context, context.Set<TRegistry>())
                                                .Where(b => b.RecorderId == recorderId)
                                                .Delete();
                    context.SaveChanges();
                }

                scope.Complete();
            }
        }

        #region unpost

        /// <summary>
        /// Reverses Post in one transaction: it deletes the recorder's registry rows, then clears
        /// IsHeld and, where the column exists, IsPartReserve on the document row. Totals are left
        /// as they are.
        /// </summary>
        public void Unpost(DateTime documentDate, Guid recorderId, string docTableName, Guid docId)
        {
            EnsureSafeTableName(docTableName);

            this.Period = documentDate.EndMonth();
            this.CreateDate = documentDate;
            this.RecorderId = recorderId;

            var options = new TransactionOptions
            {
                IsolationLevel = IsolationLevel.ReadCommitted
            };

            using (var scope = new TransactionScope(TransactionScopeOption.Required, options))
            {
                using (var context = Configuration.Context())
                {
                    context.Database.CommandTimeout = 280;
                    using (var transaction = context.Database.BeginTransaction())
                    {
                        try
                        {
                            EFBatchOperation.For(context, context.Set<TRegistry>())
                                          .Where(b => b.RecorderId == recorderId)
                                          .Delete();
                            context.SaveChanges();

                            var id = new SqlParameter("@id", docId);
                            // IsHeld is cleared only after the delete succeeds, so a failed delete
                            // leaves the document marked held.
                            context.Database.ExecuteSqlCommand(
                                $"UPDATE {docTableName} SET IsHeld = 0 WHERE ID = @id", id);

                            if (IsPartReserveExists(context, docTableName))
                            {
                                // IsPartReserve is reset to 0 here, whereas the post methods write
                                // the caller's flag.
                                context.Database.ExecuteSqlCommand(
                                    $"UPDATE {docTableName} SET IsPartReserve = 0 WHERE ID = @id", id);
                            }

                            transaction.Commit();
                        }
                        catch
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }

                scope.Complete();
            }
        }

        /// <summary>
        /// In one transaction, deletes the recorder's rows, recalculates totals from startPeriod
        /// through the current month unless withoutRecalcRemains is true, then clears the document
        /// flags. Other ReadCommitted readers see either the state before the unpost or the state
        /// after it.
        /// </summary>
        public void UnpostAndRecalcScoped(DateTime documentDate, Guid recorderId, string docTableName,
            Guid docId, DateTime startPeriod, bool withoutRecalcRemains = false)
        {
            EnsureSafeTableName(docTableName);

            this.Period = documentDate.EndMonth();
            this.CreateDate = documentDate;
            this.RecorderId = recorderId;

            var options = new TransactionOptions
            {
                IsolationLevel = IsolationLevel.ReadCommitted
            };

            using (var scope = new TransactionScope(TransactionScopeOption.Required, options))
            {
                using (var context = Configuration.Context())
                {
                    context.Database.CommandTimeout = 480; // 8 минут
                    using (var transaction = context.Database.BeginTransaction())
                    {
                        try
                        {
                            EFBatchOperation.For(context, context.Set<TRegistry>())
                                          .Where(b => b.RecorderId == recorderId)
                                          .Delete();                            
                            context.SaveChanges();
                            
                            if (!withoutRecalcRemains)
                            {
                                var sp = StoredprocCreator<TRegistry, TRemain, TTurnover>.CalculateTotalName();

                                // Months before startPeriod are not recalculated, so startPeriod
                                // must not be later than the period of the deleted rows for their
                                // totals to change.
                                foreach (var date in IterateMonth(startPeriod))
                                {
                                    var param = new SqlParameter("@Period", date);
                                    context.Database.ExecuteSqlCommand(
                                        $"exec Registries.{sp} @Period", param);
                                }                                
                            }
                            var id = new SqlParameter("@id", docId);
                            context.Database.ExecuteSqlCommand(
                                $"UPDATE {docTableName} SET IsHeld = 0 WHERE ID = @id", id);

                            if (IsPartReserveExists(context, docTableName))
                            {
                                context.Database.ExecuteSqlCommand(
                                    $"UPDATE {docTableName} SET IsPartReserve = 0 WHERE ID = @id", id);
                            }

                            transaction.Commit();
                        }
                        catch
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }

                scope.Complete();
            }
        }

        #endregion

        /// <summary>
        /// Yields dates one month apart, starting at startDate, while they are at or before the
        /// value EndMonth gives for today. A start after that end value yields nothing.
        /// </summary>
        private IEnumerable<DateTime> IterateMonth(DateTime startDate)
        {
            var endDate = DateTime.Today.EndMonth();
            // DateTime.MinValue means "no start" and yields the end value alone. Without this
            // substitution it would enumerate every month from year 1 onward.
            if (startDate == DateTime.MinValue)
                startDate = endDate;

            // The sequence is lazy: dates are produced only as the caller enumerates, so in the
            // scoped post and unpost methods each step runs while the transaction is still open.
            for (var dt = startDate; dt <= endDate; dt = dt.AddMonths(1))
            {
                yield return dt;
            }
        }

        /// <summary>
        /// Uses the caller's context, its connection and its command timeout; any transaction
        /// around these calls belongs to the caller.
        /// </summary>
        private void RecalcPeriodCurrent(DateTime startPeriod, StockContext context)
        {
            var sp = StoredprocCreator<TRegistry, TRemain, TTurnover>.CalculateTotalName();

            foreach (var date in IterateMonth(startPeriod))
            {
                var param = new SqlParameter("@Period", date);
                context.Database.ExecuteSqlCommand($"exec Registries.{sp} @Period", param);
            }
        }

        /// <summary>
        /// Opens its own context with a 280-second timeout and no explicit transaction. Unless an
        /// ambient TransactionScope is active, each monthly call commits separately, so a failure
        /// leaves earlier months recalculated.
        /// </summary>
        public void RecalcPeriodCurrent(DateTime startPeriod)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 280;
                var sp = StoredprocCreator<TRegistry, TRemain, TTurnover>.CalculateTotalName();

                foreach (var date in IterateMonth(startPeriod))
                {
                    var param = new SqlParameter("@Period", date);
                    context.Database.ExecuteSqlCommand($"exec Registries.{sp} @Period",  param);                   
                }
            }
        }

        /// <summary>
        /// Returns a cold task: new Task does not start it, and nothing runs until the caller calls
        /// Start. The body empties PartRemains and PartTurnovers, drops five indexes on
        /// PartRemains, reruns the totals procedure for every month from the earliest registry
        /// CreateDate, then recreates the indexes.
        /// </summary>
        public Task RecalcRegistry(CancellationToken cancellationToken, RegistryProgress progress)
        {
            return new Task(() =>
            {
                using (var context = Configuration.Context())
                {
                    context.Database.CommandTimeout = 280;

                    // These two table names are fixed in the SQL text, so the same tables are
                    // cleared whichever registry types this instance is bound to.
                    context.Database.ExecuteSqlCommand("truncate table [Registries].[PartRemains]");
                    context.Database.ExecuteSqlCommand("truncate table [Registries].[PartTurnovers]");

                    #region compile index

                    // Each drop is guarded by an existence check in sys.indexes, so this step can
                    // run again after an earlier partial run without raising an error.
                    var q = @"IF(EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Document' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
DROP INDEX Registries.PartRemains.IX_Dimensions_Document";
                    context.Database.ExecuteSqlCommand(q);

                    q = @"IF(EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Identifier' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
DROP INDEX Registries.PartRemains.IX_Dimensions_Identifier";
                    context.Database.ExecuteSqlCommand(q);

                    q = @"IF(EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Number' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
DROP INDEX Registries.PartRemains.IX_Dimensions_Number";
                    context.Database.ExecuteSqlCommand(q);

                    q = @"IF(EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Origin' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
DROP INDEX Registries.PartRemains.IX_Dimensions_Origin";
                    context.Database.ExecuteSqlCommand(q);

                    q = @"IF(EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Position' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
DROP INDEX Registries.PartRemains.IX_Dimensions_Position";
                    context.Database.ExecuteSqlCommand(q);

                    #endregion

                    // The schema and table name come from the Entity Framework mapping of
                    // TRegistry, not from caller input, and are spliced into the query text
                    // directly.
                    var entityMap = context.Db<TRegistry>();
                    var table = string.Join(".", entityMap.Schema, entityMap.TableName);
                    var q1 = "select min([CreateDate]) from $TableName$".Replace("$TableName$", table);
                    // The earliest CreateDate in the registry sets the month where the full
                    // rebuild starts.
                    var date = context.Database.SqlQuery<DateTime>(q1).FirstOrDefault();

                    if (date != null)
                    {
                        var startPeriod = date.EndMonth();
                        var sp = StoredprocCreator<TRegistry, TRemain, TTurnover>.CalculateTotalName();

                        // The months are materialized so the count used for the percentage is
                        // known before the first call.
                        var dates = IterateMonth(startPeriod).ToList();
                        var i = 0;

                        foreach (var period in dates)
                        {
                            // Cancellation is checked before each month only; the token is not
                            // passed to the SQL call, so a month already started runs to
                            // completion.
                            if (cancellationToken.IsCancellationRequested)
                            {
                                return;
                            }
                            var param = new SqlParameter("@Period", period);
                            context.Database.ExecuteSqlCommand($"exec Registries.{sp} @Period",
                                                    param);
                            i++;
                            // For example, 4 months give 25, 50, 75, 100. The 100d makes the
                            // division floating point and the int cast truncates, so 3 months give
                            // 33, 66, 100.
                            progress.Percent = (int)(100d / dates.Count * i);
                        }
                    }


                    #region create index

                    // The index creation mirrors the drops above and is guarded by NOT EXISTS, so
                    // an index that already exists is left as it is.
                    q = @"IF(NOT EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Document' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
BEGIN
	CREATE NONCLUSTERED INDEX [IX_Dimensions_Document] ON [Registries].[PartRemains]
	(
		[Dimensions_Document] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END";
                    context.Database.ExecuteSqlCommand(q);

                    q = @"IF(NOT EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Identifier' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
BEGIN
	CREATE NONCLUSTERED INDEX [IX_Dimensions_Identifier] ON [Registries].[PartRemains]
	(
		[Dimensions_Identifier] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END";
                    context.Database.ExecuteSqlCommand(q);

                    q = @"IF(NOT EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Number' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
BEGIN
	CREATE NONCLUSTERED INDEX [IX_Dimensions_Number] ON [Registries].[PartRemains]
	(
		[Dimensions_Number] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END";
                    context.Database.ExecuteSqlCommand(q);

                    q = @"IF(NOT EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Origin' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
BEGIN
	CREATE NONCLUSTERED INDEX [IX_Dimensions_Origin] ON [Registries].[PartRemains]
	(
		[Dimensions_Origin] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END";
                    context.Database.ExecuteSqlCommand(q);

                    q = @"IF(NOT EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Position' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
BEGIN
	CREATE NONCLUSTERED INDEX [IX_Dimensions_Position] ON [Registries].[PartRemains]
	(
		[Dimensions_Position] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END";
                    context.Database.ExecuteSqlCommand(q);

                    #endregion
                }
            });
        }

        /// <summary>
        /// Synchronous counterpart of the task version above, with the same steps but no
        /// cancellation check. It blocks the calling thread until every month and every index
        /// rebuild has finished.
        /// </summary>
        public void RecalcRegistry(RegistryProgress progress)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 280;

                context.Database.ExecuteSqlCommand("truncate table [Registries].[PartRemains]");
                context.Database.ExecuteSqlCommand("truncate table [Registries].[PartTurnovers]");
                
                #region compile index
                
                var q = @"IF(EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Document' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
DROP INDEX Registries.PartRemains.IX_Dimensions_Document";
                context.Database.ExecuteSqlCommand(q);

                q = @"IF(EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Identifier' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
DROP INDEX Registries.PartRemains.IX_Dimensions_Identifier";
                context.Database.ExecuteSqlCommand(q);

                q = @"IF(EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Number' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
DROP INDEX Registries.PartRemains.IX_Dimensions_Number";
                context.Database.ExecuteSqlCommand(q);
                
                q = @"IF(EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Origin' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
DROP INDEX Registries.PartRemains.IX_Dimensions_Origin";
                context.Database.ExecuteSqlCommand(q);

                q = @"IF(EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Position' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
DROP INDEX Registries.PartRemains.IX_Dimensions_Position";
                context.Database.ExecuteSqlCommand(q);
                
                #endregion

                var entityMap = context.Db<TRegistry>();
                var table = string.Join(".", entityMap.Schema, entityMap.TableName);
                var q1 = "select min([CreateDate]) from $TableName$".Replace("$TableName$", table);
                var date = context.Database.SqlQuery<DateTime>(q1).FirstOrDefault();

                if (date != null)
                {
                    var startPeriod = date.EndMonth();
                    var sp = StoredprocCreator<TRegistry, TRemain, TTurnover>.CalculateTotalName();

                    var dates = IterateMonth(startPeriod).ToList();
                    var i = 0;

                    foreach (var period in dates)
                    {
                        var param = new SqlParameter("@Period", period);
                        context.Database.ExecuteSqlCommand($"exec Registries.{sp} @Period",
                                                  param);

                        i++;
                        // Uses the same percentage formula as the task version: with 4 months,
                        // Percent reads 25, 50, 75, then 100.
                        progress.Percent = (int)(100d / dates.Count * i);
                    }
                }

                #region create index
                 
                q = @"IF(NOT EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Document' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
BEGIN
	CREATE NONCLUSTERED INDEX [IX_Dimensions_Document] ON [Registries].[PartRemains]
	(
		[Dimensions_Document] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END";
                context.Database.ExecuteSqlCommand(q);

                q = @"IF(NOT EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Identifier' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
BEGIN
	CREATE NONCLUSTERED INDEX [IX_Dimensions_Identifier] ON [Registries].[PartRemains]
	(
		[Dimensions_Identifier] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END";
                context.Database.ExecuteSqlCommand(q);

                q = @"IF(NOT EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Number' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
BEGIN
	CREATE NONCLUSTERED INDEX [IX_Dimensions_Number] ON [Registries].[PartRemains]
	(
		[Dimensions_Number] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END";
                context.Database.ExecuteSqlCommand(q);
                
                q = @"IF(NOT EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Origin' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
BEGIN
	CREATE NONCLUSTERED INDEX [IX_Dimensions_Origin] ON [Registries].[PartRemains]
	(
		[Dimensions_Origin] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END";
                context.Database.ExecuteSqlCommand(q);

                q = @"IF(NOT EXISTS(SELECT * FROM sys.indexes WHERE [name]='IX_Dimensions_Position' AND object_id = OBJECT_ID('[Registries].[PartRemains]')))
BEGIN
	CREATE NONCLUSTERED INDEX [IX_Dimensions_Position] ON [Registries].[PartRemains]
	(
		[Dimensions_Position] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END";
                context.Database.ExecuteSqlCommand(q);
                
                #endregion
            }
        }

        /// <summary>
        /// Recalculates totals from the Period the query below returns through the current month,
        /// reusing this context through the private RecalcPeriodCurrent.
        /// </summary>
        public void RecalcPeriod()
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 280;

                var entityMap = context.Db<TRegistry>();
                var table = string.Join(".", entityMap.Schema, entityMap.TableName);
                var q = "select max(Period) from $TableName$ group by Period order by Period".Replace("$TableName$", table);
                // With GROUP BY, an empty table returns no rows, so FirstOrDefault gives
                // DateTime.MinValue and IterateMonth turns that into the current month alone.
                var lastDate =
                    context.Database.SqlQuery<DateTime>(q).FirstOrDefault();

                RecalcPeriodCurrent(lastDate, context);
            }
        }

        /// <summary>
        /// Applies the caller's filter, orders by CreateDate, and ToList runs the query before the
        /// context is disposed.
        /// </summary>
        public List<TRegistry> SelectRegistry(Expression<Func<TRegistry, bool>> predicate)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 280;
                return context.Set<TRegistry>().Where(predicate).OrderBy(i => i.CreateDate).ToList();
            }
        }

        /// <summary>
        /// Translates to an existence check, so no rows are loaded.
        /// </summary>
        public bool AnyRegistry(Expression<Func<TRegistry, bool>> predicate)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 280;
                return context.Set<TRegistry>().Any(predicate);
            }
        }

        /// <summary>
        /// True as soon as the registry table holds any row, whatever its recorder or period.
        /// </summary>
        public bool AnyRegistry()
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 280;
                return context.Set<TRegistry>().Any();
            }
        }

        /// <summary>
        /// Returns null when nothing matches. With no ordering, which of several matching rows
        /// comes back is up to the database.
        /// </summary>
        public TRegistry SelectRegistryFirst(Expression<Func<TRegistry, bool>> predicate)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 280;
                return context.Set<TRegistry>().FirstOrDefault(predicate);
            }
        }

        /// <summary>
        /// The value is first passed through FullTextSearchInterceptor.Search, and that result is
        /// matched with Contains against TextSearch, which Entity Framework translates to a LIKE
        /// pattern; the list has no ordering.
        /// </summary>
        public List<TRegistry> FullTextRegistry(string value)
        {
            var query = FullTextSearchInterceptor.Search(value);

            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 280;
                return context.Set<TRegistry>().Where(i => i.TextSearch.Contains(query)).ToList();
            }
        }

        /// <summary>
        /// Остатки.
        /// </summary>
        public List<TRemain> SelectRemain(Expression<Func<TRemain, bool>> predicate)
        {
            // Applies the caller's filter to the remains and returns them ordered by Period, fully
            // loaded before the context closes.
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 280;
                return context.Set<TRemain>().Where(predicate).OrderBy(i => i.Period).ToList();
            }
        }

        /// <summary>
        /// Обороты.
        /// </summary>
        public List<TTurnover> SelectTurnover(Expression<Func<TTurnover, bool>> predicate)
        {
            // Turnovers are filtered and ordered by Period the same way as the remains above.
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 280;
                return context.Set<TTurnover>().Where(predicate).OrderBy(i => i.Period).ToList();
            }
        }

        /// <summary>
        /// Returns the distinct RecordId values among the given recorder's rows; an unknown
        /// recorder gives an empty set.
        /// </summary>
        public HashSet<Guid> GetProductIdsByRecorder(Guid recorederId)
        {
            using (var context = Configuration.Context())
            {
                context.Database.CommandTimeout = 280;
                return context.Set<TRegistry>().Where(x => x.RecorderId == recorederId).Select(x=>x.RecordId).ToHashSet();
            }
        }
    }
}
