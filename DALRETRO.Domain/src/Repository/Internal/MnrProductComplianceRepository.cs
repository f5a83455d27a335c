/*
 * Loads the product compliance catalog, which is stored as a DocHeader whose type is
 * MnrProductComplianceCatalog. GetMnrProductComplianceCatalog finds that header and wraps it.
 * LoadDocument attaches the author from a user list cached at construction, then prepares the
 * header's products and sets the next order view.
 */
namespace DALRETRO.Domain.Repository.Internal
{
    using System.Collections.Generic;
    using System.Linq;
    using DALRETRO.Domain.Enum;
    using DALRETRO.Domain.Internal;
    using DALRETRO.Domain.Models;
    using DALRETRO.Domain.Models.Authorize;
    using DALRETRO.Domain.Models.Documents;

    public class MnrProductComplianceRepository : IMnrProductComplianceRepository
    {
        /// <summary>
        /// Read once in the constructor; authors are matched by AuthorId in memory.
        /// </summary>
        private readonly List<User> usersRepo;
        private readonly UnitOfWork unitOfWork;
        private readonly IGenericRepository<Product> productsRepo;
        private readonly IGenericRepository<DocHeader> docHeaderRepo;

        public MnrProductComplianceRepository(UnitOfWork unitOfWork)
        {
            usersRepo = new GenericRepository<User>(unitOfWork).GetAll().ToList();
            productsRepo = new GenericRepository<Product>(unitOfWork);
            docHeaderRepo = new GenericRepository<DocHeader>(unitOfWork);
            this.unitOfWork = unitOfWork;
        }

        private void PrepareDocument(MnrProductComplianceCatalog document)
        {
            if (document != null)
            {
                document.DocHeader.User =
                    usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);

                document.DocHeader.State = PersistentState.Unchanged;
            }

            document.DocHeader.State = PersistentState.Unchanged;
        }

        public MnrProductComplianceCatalog LoadDocument(MnrProductComplianceCatalog document)
        {
            if (document == null) { return null; }

            PrepareDocument(document);
            // Uses the default isNew true, so the products are prepared and the next order view is
            // set, but Items is neither cleared nor refilled.
            LoadProducts(document);

            document.DocHeader.State = PersistentState.Unchanged;
            return document;
        }

        /// <summary>
        /// Products are matched on the header's ID and read in ascending OrderView. The last one
        /// gives the highest value, and the next order view is that plus one, or 1 when there are
        /// no products.
        /// </summary>
        private void LoadProducts(MnrProductComplianceCatalog document, bool isNew = true)
        {
            var nextOrderView = 0;
            var docId = document.DocHeader.ID;
            var productQuery = productsRepo.GetAll(p => p.DocumentId == docId).OrderBy(p => p.OrderView);
            if (!isNew)
            {
                document.Items.Clear();
            }
            foreach (var product in productQuery.ToList())
            {
                product.DocHeader = document.DocHeader;
                PrepareProduct(product);
                if (!isNew)
                {
                    document.Items.Add(product);
                }
                nextOrderView = product.OrderView;
            }

            nextOrderView++;
            document.Items.SetOrderView(nextOrderView);
        }

        /// <summary>
        /// Resolves Doc1 and Doc2 from the document code catalog when their ids have values, then
        /// marks the product Unchanged.
        /// </summary>
        private void PrepareProduct(Product p)
        {
            if (p.DocID1.HasValue)
            {
                p.Doc1 = unitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID1);
            }

            if (p.DocID2.HasValue)
            {
                p.Doc2 = unitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID2);
            }

            p.State = PersistentState.Unchanged;
        }

        public MnrProductComplianceCatalog GetMnrProductComplianceCatalog()
        {
            // Takes the first header of this type; when there is none, the method returns null.
            var header = docHeaderRepo
                .GetAll(x => x.DocTypeInt == (int)DocType.MnrProductComplianceCatalog)
                .Select(e => e).FirstOrDefault();

            if (header == null) { return null; }

            // Items is built over the found header before LoadDocument runs, because LoadProducts
            // sets its next order view.
            var mnrProductComplianceCatalog = new MnrProductComplianceCatalog
            {
                DocHeader = header,
                Items = new ProductItems(header, true),
            };

            LoadDocument(mnrProductComplianceCatalog);

            return mnrProductComplianceCatalog;
        }

    }
}
