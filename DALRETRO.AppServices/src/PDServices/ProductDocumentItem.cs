using DALRETRO.Domain.Models.Document;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.PDServices
{
    /// <summary>
    /// A row of the product documents report: a product of the document and one document linked
    /// to it (none in the list of products without documents).
    /// </summary>
    public class ProductDocumentItem
    {
        public ProductDocumentItem(Product product, Document document)
        {
            Product = product;
            Document = document;
        }

        public Product Product { get; private set; }

        public Document Document { get; private set; }
    }
}
