/*
 * Builds one grid row for each non-virtual product of a document, in ascending Position order, for
 * checking the products against the nomenclature catalog. One call to the catalog context returns
 * the catalog entries keyed by product ID. The records dictionary collapses entries that share a
 * record ID into one instance. The manufacturer list is read once and passed to every
 * ManufacturerObject. The grid and owner are handed through unchanged to each
 * ProductCatalogAggregate.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.ProductCatalog
{
    using CatalogRecord = DALRETRO.Domain.Models.Catalogs.ProductCatalog;

    /// <summary>
    /// Строки сверки товаров документа (кроме виртуальных) с номенклатурным справочником. Товары с
    /// одной записью справочника получают один и тот же её экземпляр.
    /// </summary>
    public class ProductCatalogAggregateList : List<ProductCatalogAggregate>
    {
        public ProductCatalogAggregateList(GridControl grid, DocHeader document, VProductCatalog owner)
        {
            var catalogByProduct = Context.GetProductCatalogContext().GetProductCatalogsByDocument(document, false);
            var records = new Dictionary<System.Guid, CatalogRecord>();
            var manufacturers = Context.SessionManager.Catalogs.ManufacturerCatalog.GetManufacturers().ToList();

            foreach (var product in document.Products.Where(p => !p.IsVirtual).OrderBy(p => p.Position))
            {
                // Stays null when the product has no catalog entry, and the row is then built with
                // a null record.
                CatalogRecord record = null;
                if (catalogByProduct.TryGetValue(product.ID, out var found))
                {
                    // Entries are keyed by record ID, so the first object seen for an ID is kept
                    // and reused. Rows whose records share an ID then hold the same object, and a
                    // change made through one row shows in the others.
                    if (!records.TryGetValue(found.ID, out record))
                        records[found.ID] = record = found;
                }

                Add(new ProductCatalogAggregate(product, record, new ManufacturerObject(product.Manufacturer, manufacturers), grid, owner));
            }
        }
    }
}
