// Stand-in for EntityFramework.Utilities (library not served by NuGet): batch insert and delete,
// handed on to EF6 itself (DbSet.AddRange/RemoveRange and SaveChanges on the caller's context, so
// they run in the context's current transaction).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace EntityFramework.Utilities
{
    /// <summary>
    /// Entry point: EFBatchOperation.For(context, context.Set&lt;T&gt;()).
    /// </summary>
    public static class EFBatchOperation
    {
        public static IEFBatchOperationBase<T> For<TContext, T>(TContext context, IDbSet<T> set)
            where TContext : DbContext
            where T : class
        {
            return new EFBatchOperation<TContext, T>(context, set);
        }
    }

    public interface IEFBatchOperationBase<T> where T : class
    {
        /// <summary>
        /// Inserts the items in batches of batchSize (all at once when null) and saves each batch.
        /// The connection argument is not used: the context's own connection and transaction are.
        /// </summary>
        void InsertAll<TEntity>(IEnumerable<TEntity> items, DbConnection connection = null, int? batchSize = null)
            where TEntity : class, T;

        IEFBatchOperationFiltered<T> Where(Expression<Func<T, bool>> predicate);
    }

    public interface IEFBatchOperationFiltered<T>
    {
        /// <summary>
        /// Deletes the rows matching the filter and returns their number.
        /// </summary>
        int Delete();
    }

    public class EFBatchOperation<TContext, T> : IEFBatchOperationBase<T>, IEFBatchOperationFiltered<T>
        where TContext : DbContext
        where T : class
    {
        private readonly TContext context;
        private readonly IDbSet<T> set;
        private Expression<Func<T, bool>> predicate;

        public EFBatchOperation(TContext context, IDbSet<T> set)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));
            this.set = set ?? throw new ArgumentNullException(nameof(set));
        }

        public void InsertAll<TEntity>(IEnumerable<TEntity> items, DbConnection connection = null, int? batchSize = null)
            where TEntity : class, T
        {
            var list = items.ToList();
            var size = batchSize.HasValue && batchSize.Value > 0 ? batchSize.Value : Math.Max(list.Count, 1);
            var dbSet = context.Set<T>();

            for (var start = 0; start < list.Count; start += size)
            {
                var batch = list.Skip(start).Take(size).Cast<T>().ToList();
                dbSet.AddRange(batch);
                context.SaveChanges();
                // The saved rows are let go so that the tracker does not grow with every batch.
                foreach (var item in batch)
                    context.Entry(item).State = EntityState.Detached;
                Configuration.Log?.Invoke($"Inserted {batch.Count} rows of {typeof(T).Name}");
            }
        }

        public IEFBatchOperationFiltered<T> Where(Expression<Func<T, bool>> predicate)
        {
            this.predicate = predicate ?? throw new ArgumentNullException(nameof(predicate));
            return this;
        }

        public int Delete()
        {
            var dbSet = context.Set<T>();
            var rows = dbSet.Where(predicate).ToList();
            if (rows.Count == 0)
                return 0;

            dbSet.RemoveRange(rows);
            context.SaveChanges();
            Configuration.Log?.Invoke($"Deleted {rows.Count} rows of {typeof(T).Name}");
            return rows.Count;
        }
    }
}
