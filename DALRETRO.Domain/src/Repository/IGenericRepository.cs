/*
 * Generic data access for any EntityBase type: lookups by Guid or predicate, IQueryable listing,
 * marking a collection unchanged, and saving one entity or a collection.
 */
using DALRETRO.Domain.Models;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace DALRETRO.Domain.Repository
{
    public interface IGenericRepository<T> where T : EntityBase
    {
        T GetById(Guid id);
        T GetSingle(Expression<Func<T, bool>> predicate);
        T SingleOrDefault(Expression<Func<T, bool>> predicate);
        IQueryable<T> GetAll();
        IQueryable<T> GetAll(Expression<Func<T, bool>> predicate);
        void UnchangedEntity(ICollection<T> list);
        void SaveObject(T entity);
        void SaveCollection(ICollection<T> list);

    }
}
