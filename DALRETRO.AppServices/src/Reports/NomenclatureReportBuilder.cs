using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Reports
{
    /// <summary>
    /// The report of products of the nomenclature catalog: each catalog product is listed as a
    /// product with its data.
    /// </summary>
    public class NomenclatureReportBuilder : ReportBuilder
    {
        private readonly List<ProductCatalog> productCatalogs;

        public NomenclatureReportBuilder(List<ProductCatalog> productCatalogs)
        {
            this.productCatalogs = productCatalogs;
        }

        protected override IEnumerable<Product> GetProducts()
        {
            return productCatalogs.Select(productCatalog =>
            {
                var product = new Product();
                product.Assign(productCatalog);
                return product;
            });
        }
    }
}
