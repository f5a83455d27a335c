/*
 * Provides generic data access over an Entity Framework context taken from a unit of work, and
 * links each entity's own PersistentState flag to the context's change tracking. Queries are built
 * from the context's set for T. Single-entity reads mark the result Unchanged. SaveObject and
 * SaveCollection turn the flag into an EF entry state, so entities are only marked in the context
 * here.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using DALRETRO.Core;
using DALRETRO.Domain.Models;

namespace DALRETRO.Domain.Repository.Internal
{
    public class GenericRepository<T> : IGenericRepository<T>
        where T : EntityBase
    {
        #region Fields

        /// <summary>
        /// The unit of work that supplied Context; derived repositories use it to reach its other
        /// members.
        /// </summary>
        protected DALRETRO.Domain.Internal.UnitOfWork UnitOfWork;
        protected DbContext Context;
        protected DbSet<T> DbSet;

        #endregion

        #region Constructor

        public GenericRepository(DALRETRO.Domain.Internal.UnitOfWork unitOfWork)
        {
            UnitOfWork = unitOfWork;
            Context = unitOfWork.Context;
            DbSet = Context.Set<T>();
        }

        #endregion

        #region Methods

        #region Абстрактный репозиторий

        /// <summary>
        /// Returns null when no row has the id; a found entity is flagged Unchanged, so a later
        /// SaveObject attaches it instead of adding it again.
        /// </summary>
        public virtual T GetById(Guid id)
        {
            T entity = GetAll(t => t.ID == id).Select(t => t).FirstOrDefault();
            
            if (entity == null)
                return null;

            entity.State = PersistentState.Unchanged; 
            return entity;
        }

        /// <summary>
        /// Runs the filter once for Any and then again for First, so two queries reach the
        /// database; with several matches the first one is returned, with none the result is null.
        /// </summary>
        public virtual T GetSingle(Expression<Func<T, bool>> predicate)
        {
            var entities = GetAll(predicate);

            if (entities == null || !entities.Any())
                return null;

            var entity = GetAll(predicate).First();

            if (entity == null)
                return null;

            entity.State = PersistentState.Unchanged; 
            return entity;
        }

        /// <summary>
        /// Unlike the LINQ operator of the same name, this does not throw on several matches, since
        /// GetSingle takes the first.
        /// </summary>
        public T SingleOrDefault(Expression<Func<T, bool>> predicate)
        {
            return GetSingle(predicate);
        }

        /// <summary>
        /// The set is returned as a deferred query: nothing runs until it is enumerated, and each
        /// enumeration queries again.
        /// </summary>
        public virtual IQueryable<T> GetAll()
        {
            return DbSet;
        }

        public virtual IQueryable<T> GetAll(Expression<Func<T, bool>> predicate)
        {
            return DbSet.Where(predicate);
        }

        /// <summary>
        /// Only the flags change; the context's entry states are left as they are.
        /// </summary>
        public virtual void UnchangedEntity(ICollection<T> list)
        {
            foreach (T t in list)
                t.State = PersistentState.Unchanged;
        }

        #endregion

        #region Сохранение

        /// <summary>
        /// Maps the flag to an EF entry state: None is ignored, Added and Modified reset the flag
        /// to Unchanged once marked, Deleted keeps its flag, and Unchanged attaches without marking
        /// any change.
        /// </summary>
        public virtual void SaveObject(T entity)
        {
            if (entity == null)
                return;

            switch (entity.State)
            {
                case PersistentState.None:
                    return;

                case PersistentState.Added:
                    DbSet.Add(entity);
                    entity.State = PersistentState.Unchanged;
                    break;

                case PersistentState.Modified:
                    DbSet.Attach(entity);
                    Context.Entry(entity).State = EntityState.Modified;
                    entity.State = PersistentState.Unchanged;
                    break;

                case PersistentState.Deleted:
                    DbSet.Attach(entity);
                    Context.Entry(entity).State = EntityState.Deleted;
                    break;

                case PersistentState.Unchanged:
                    // An entry already pending insert or update in the context keeps its pending state.
                    var entryState = Context.Entry(entity).State;
                    if (entryState == EntityState.Added || entryState == EntityState.Modified)
                        break;
                    DbSet.Attach(entity);
                    Context.Entry(entity).State = EntityState.Unchanged;
                    entity.State = PersistentState.Unchanged;
                    break;
            }
        }

        public virtual void SaveCollection(ICollection<T> list)
        {
            if (list == null || list.Count == 0)
                return;

            // Entities flagged Unchanged are skipped, and those flagged None pass the filter but
            // SaveObject ignores them.
            foreach (T entity in list.ToList().Where(entity => entity.State != PersistentState.Unchanged))
                SaveObject(entity);
        }

        #endregion

        #endregion
    }
}
