/*
 * Declares access to ProductCatalog entries by Guid, predicate, or article and manufacturer; it is
 * IDisposable, so callers must dispose it.
 */
using DALRETRO.Domain.Models.Catalogs;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace DALRETRO.Domain.Repository
{
    public interface IProductCatalogRepository : IDisposable
    {
        ProductCatalog GetById(Guid id);
        ProductCatalog GetSingle(Expression<Func<ProductCatalog, bool>> predicate);
        ICollection<ProductCatalog> GetByKey(string article, string manufacturer);
		void AssignCatalogs(ProductCatalog product);
		IQueryable<ProductCatalog> GetAll();
        IQueryable<ProductCatalog> GetAll(Expression<Func<ProductCatalog, bool>> predicate);
        void SaveObject(ProductCatalog entity);
        /// <summary>
        /// Saving is split in two: SaveObject takes one entity, while SaveChanges takes none.
        /// </summary>
        void SaveChanges();
    }
}
