using System;
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using UnitOfWork = DALRETRO.Domain.Internal.UnitOfWork;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// The nomenclature catalog window: the whole catalog as a query, products by ID, clearing.
    /// </summary>
    public partial class ProductCatalogContext
    {
        /// <summary>All products of the catalog, as a query over the context of this object.</summary>
        public IQueryable<ProductCatalog> GetAllProductCatalog()
        {
            return queryRepository.GetAll();
        }

        /// <summary>The catalog products with the IDs.</summary>
        public List<ProductCatalog> GetProductsFromCatalogByIds(List<Guid> ids)
        {
            var products = queryRepository.GetAll(p => ids.Contains(p.ID)).ToList();
            foreach (var product in products)
            {
                product.State = PersistentState.Unchanged;
            }
            return products;
        }

        /// <summary>Fills the catalog references of the product from its IDs.</summary>
        public void FillProductCatalog(ProductCatalog productCatalog)
        {
            queryRepository.AssignCatalogs(productCatalog);
            Prepare(productCatalog);
        }

        /// <summary>The catalog product with the manufacturer (by ID) and the article.</summary>
        public ProductCatalog GetProductCatalogByKey(Guid? manufacturerId, string article)
        {
            using (var repository = session.ProductCatalogRepository())
            {
                return Prepare(repository.GetAll(p => p.ManufacturerID == manufacturerId && p.Article == article).FirstOrDefault());
            }
        }

        /// <summary>Deletes every product of the catalog with its links to documents.</summary>
        public void ClearProductCatalogs()
        {
            List<Guid> ids;
            using (var unitOfWork = new UnitOfWork(session, true))
            {
                ids = new Domain.Repository.Internal.ProductCatalogRepository(unitOfWork).GetAll().Select(p => p.ID).ToList();
            }
            DeleteProductCatalogs(ids);
        }
    }
}
