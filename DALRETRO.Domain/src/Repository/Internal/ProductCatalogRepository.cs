/*
 * Reads and stages changes for product catalog rows through an Entity Framework set taken from the
 * unit of work's context, and every query it builds keeps only rows whose DocumentID is null. The
 * lookup methods load products, fill their related catalog objects through AssignCatalogs, and
 * mark them Unchanged. SaveObject turns the entity's own PersistentState into an Entity Framework
 * entry state, and nothing reaches the database until SaveChanges hands off to the unit of work.
 */
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace DALRETRO.Domain.Repository.Internal
{
    public class ProductCatalogRepository : IProductCatalogRepository
    {
        protected UnitOfWork UnitOfWork;
        protected CatalogContext Context;
        protected DbSet<ProductCatalog> DbSet;

        public ProductCatalogRepository(UnitOfWork unitOfWork)
        {
            this.UnitOfWork = unitOfWork;
            // The cast requires the unit of work's context to be a CatalogContext and throws
            // InvalidCastException otherwise.
            Context = (CatalogContext)this.UnitOfWork.Context;
            DbSet = Context.Set<ProductCatalog>();
        }

        /// <summary>
        /// Disposing this repository disposes the whole shared unit of work, so other repositories
        /// built on it can no longer be used afterwards.
        /// </summary>
        public void Dispose()
        {
            this.UnitOfWork.Dispose();
        }

        public ProductCatalog GetById(Guid id)
        {
            // GetAll already drops rows with a DocumentID, so an ID that belongs to a
            // document-bound row yields null here.
            var product = GetAll(t => t.ID == id).Select(t => t).FirstOrDefault();
            if (product == null) return null;
            AssignCatalogs(product);
            product.State = PersistentState.Unchanged;
            return product;
        }

        public ProductCatalog GetSingle(Expression<Func<ProductCatalog, bool>> predicate)
        {
            var data = GetAll(predicate);
            if (data == null || !data.Any()) return null;
            // The predicate query is built and run again, so Any and First each issue their own
            // database query.
            var product = GetAll(predicate).First();
            if (product == null) return null;
            AssignCatalogs(product);
            product.State = PersistentState.Unchanged;
            return product;
        }

        public ICollection<ProductCatalog> GetByKey(string article, string manufacturer)
        {
            var result = new ObservableCollection<ProductCatalog>();
            // ToList runs the query to completion before the loop, so the lookups in
            // AssignCatalogs start only after these rows have been read.
            var products = GetAll(p => p.Article == article && p.Manufacturer == manufacturer && p.DocumentID == null).ToList();
            foreach (var product in products)
            {
                AssignCatalogs(product);
                product.State = PersistentState.Unchanged;
                result.Add(product);
            }
            return result;
        }

        /// <summary>
        /// Only rows without a DocumentID count as catalog entries, and rows tied to a document
        /// never appear in any result from this class.
        /// </summary>
        public IQueryable<ProductCatalog> GetAll()
        {
            return DbSet.Where(p => p.DocumentID == null);
        }

        public IQueryable<ProductCatalog> GetAll(Expression<Func<ProductCatalog, bool>> predicate)
        {
            // The caller's predicate and the DocumentID filter are composed into a single query,
            // so a predicate cannot bring document-bound rows back.
            var query = DbSet.Where(predicate);
            return query.Where(p => p.DocumentID == null);
        }

        /// <summary>
        /// Each non-null foreign key is resolved by its own repository lookup, which is up to
        /// fourteen calls for one product. A null key leaves the matching property untouched, so
        /// any value already set on it stays.
        /// </summary>
        public void AssignCatalogs(ProductCatalog product)
        {
            if (product.SupplierID != null)
            {
                product.Supplier = UnitOfWork.Catalogs.Supplier.GetById(product.SupplierID);
            }

            if (product.OriginCountryID != null)
            {
                product.Country = UnitOfWork.Catalogs.Country.GetById(product.OriginCountryID);
            }

            if (product.CostCurrencyID != null)
            {
                product.Currency = UnitOfWork.Catalogs.Currency.GetById(product.CostCurrencyID);
            }

            if (product.InvCostCurrencyID != null)
            {
                product.InvCurrency = UnitOfWork.Catalogs.Currency.GetById(product.InvCostCurrencyID);
            }

            if (product.PrefSborID != null)
            {
                product.PreferenceSbor = UnitOfWork.Catalogs.Preference.GetById(product.PrefSborID);
            }

            if (product.PrefDutyID != null)
            {
                product.PreferenceDuty = UnitOfWork.Catalogs.Preference.GetById(product.PrefDutyID);
            }

            if (product.PrefExciseID != null)
            {
                product.PreferenceExcice = UnitOfWork.Catalogs.Preference.GetById(product.PrefExciseID);
            }

            if (product.PrefNdsID != null)
            {
                product.PreferenceNds = UnitOfWork.Catalogs.Preference.GetById(product.PrefNdsID);
            }

            if (product.GtdRegimeID != null)
            {
                product.GtdRegime = UnitOfWork.Catalogs.GtdRegime.GetById(product.GtdRegimeID);
            }

            // A code that is empty or only whitespace is skipped, leaving TnvedTree as it was.
            if (product.TnvedCode != null && product.TnvedCode.Trim().Length > 0)
            {
                product.TnvedTree = UnitOfWork.Catalogs.TnvedTree.GetByCode(product.TnvedCode);
            }

            // This step must follow the TnvedTree lookup because it reads that tree, and it
            // searches with today's date, so the same DopCode can resolve to different results on
            // different days.
            if (product.TnvedTree != null && product.DopCode != null && product.DopCode.Trim().Length > 0)
            {
                product.TnvedDopCode = product.TnvedTree.FindDopCode(DateTime.Today, product.DopCode);
            }

            if (product.PackingViewID != null)
            {
                product.PackType = UnitOfWork.Catalogs.PackingView.GetById(product.PackingViewID);
            }

            if (product.IndivPackID != null)
            {
                product.IndivPack = UnitOfWork.Catalogs.PackingView.GetById(product.IndivPackID);
            }

            if (product.UnitID != null)
            {
                product.TnvedUnit = UnitOfWork.Catalogs.Unit.GetById(product.UnitID);
            }
            // UnitID fills TnvedUnit, while QtyTranspUnitID fills Unit.
            if (product.QtyTranspUnitID != null)
            {
                product.Unit = UnitOfWork.Catalogs.Unit.GetById(product.QtyTranspUnitID);
            }
        }

        /// <summary>
        /// Changes are only staged in the context here, and a null entity is ignored without error.
        /// </summary>
        public void SaveObject(ProductCatalog entity)
        {
            if (entity == null) return;

            switch (entity.State)
            {
                case PersistentState.Added:
                    DbSet.Add(entity);
                    // Resetting the flag to Unchanged stops a second SaveObject call from adding
                    // the same entity again.
                    entity.State = PersistentState.Unchanged;
                    break;
                case PersistentState.Modified:
                    DbSet.Attach(entity);
                    Context.Entry(entity).State = EntityState.Modified;
                    entity.State = PersistentState.Unchanged;
                    break;
                // The entity keeps its Deleted flag after this, unlike the other cases, which
                // reset it to Unchanged.
                case PersistentState.Deleted:
                    DbSet.Attach(entity);
                    Context.Entry(entity).State = EntityState.Deleted;
                    break;
                case PersistentState.Unchanged:
                    // Only a detached entity is attached, so an entity the context already tracks
                    // keeps its current entry state, including any pending changes.
                    if (Context.Entry(entity).State == EntityState.Detached)
                    {
                        DbSet.Attach(entity);
                        Context.Entry(entity).State = EntityState.Unchanged;
                    }
                    entity.State = PersistentState.Unchanged;
                    break;
            }
        }

        public void SaveChanges()
        {
            // Commits everything staged through SaveObject, along with any other pending work in
            // the shared unit of work.
            UnitOfWork.SaveChanges();
        }
    }
}
