/*
 * Reads, imports and exports purchase invoice documents and prepares them for editing. Lists and
 * single documents come from the base repository with their header included. Each then gets its
 * free store and author resolved, and a single document also gets its product lines read and
 * resolved from catalogs, before every entity is marked unchanged. XML import builds a fresh
 * document and header, deserializes into them, resolves the same references and marks everything
 * added. Authors are looked up in a user list read once when the repository is built, and product
 * catalog lookups use the header's event date, so the header must be set on each product before it
 * is prepared.
 */
using DALRETRO.Core;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.Models.Documents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace DALRETRO.Domain.Repository.Internal
{
    public class PurchaseInvoicePTRepository : GenericRepository<PurchaseInvoicePT>, IPurchaseInvoicePTRepository
    {
        /// <summary>
        /// Snapshot of every user, read once in the constructor; users created after that are not
        /// found by author lookups.
        /// </summary>
        private readonly List<User> usersRepo;
        private readonly IGenericRepository<Product> productsRepo;
        private readonly IGenericRepository<DocHeader> docHeaderRepo;

        public PurchaseInvoicePTRepository(UnitOfWork unitOfWork) : base(unitOfWork)
        {
            usersRepo = new GenericRepository<User>(unitOfWork).GetAll().ToList();
            productsRepo = new GenericRepository<Product>(unitOfWork);
            docHeaderRepo = new GenericRepository<DocHeader>(unitOfWork);
        }

        public ICollection<PurchaseInvoicePT> GetDocuments()
        {
            // Sorted by event date and then header number, so documents on the same date stay in
            // number order.
            var query = GetAll()
                .Include("DocHeader")
                .OrderBy(d => d.DocHeader.EventDate)
                .ThenBy(d => d.DocHeader.Number);
            return PrepareDocuments(query);
        }

        /// <summary>
        /// The predicate is combined into the same query before the sort, so filtering and ordering
        /// are applied together when the query runs.
        /// </summary>
        public ICollection<PurchaseInvoicePT> GetDocuments(Expression<Func<PurchaseInvoicePT, bool>> predicate)
        {
            var query = GetAll()
                .Include("DocHeader")
                .Where(predicate)
                .OrderBy(d => d.DocHeader.EventDate)
                .ThenBy(d => d.DocHeader.Number);
            return PrepareDocuments(query);
        }

        /// <summary>
        /// The query runs once through ToList before any preparation, null entries are skipped, and
        /// the result is an ObservableCollection in query order.
        /// </summary>
        private ICollection<PurchaseInvoicePT> PrepareDocuments(IEnumerable<PurchaseInvoicePT> query)
        {
            var documents = new ObservableCollection<PurchaseInvoicePT>();
            foreach (var document in query.ToList())
            {
                if (document == null) continue;
                PrepareDocument(document);
                documents.Add(document);
            }
            return documents;
        }

        /// <summary>
        /// Fills the free store and author from their IDs and marks header and document unchanged,
        /// so freshly loaded data does not count as edited; a document without a header only has
        /// its own state reset.
        /// </summary>
        private void PrepareDocument(PurchaseInvoicePT document)
        {
            if (document.FreeStoreID.HasValue)
            {
                document.FreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID(document.FreeStoreID.Value);
            }
            if (document.DocHeader != null)
            {
                document.DocHeader.User = usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
                document.DocHeader.State = PersistentState.Unchanged;
            }
            document.State = PersistentState.Unchanged;
        }

        /// <summary>
        /// Returns null when no document has the ID; otherwise resolves the same references as
        /// PrepareDocument, reads the product lines, and only then sets header and document states
        /// to unchanged.
        /// </summary>
        public PurchaseInvoicePT GetDocumentById(Guid id)
        {
            var documents = GetAll(e => e.ID == id)
                .Include(e => e.DocHeader)
                .Select(e => e);

            var document = documents.FirstOrDefault();
            if (document == null) return null;

            if (document.FreeStoreID.HasValue)
            {
                document.FreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID(document.FreeStoreID.Value);
            }
            if (document.DocHeader != null)
            {
                // As in PrepareDocument, the user stays null when the header's author is not
                // among the users read at construction.
                document.DocHeader.User = usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
            }
            // With the default isNew of true, product lines are read, linked and prepared and the
            // next order number is set, but document.Items is neither cleared nor filled here.
            LoadProducts(document);
            if (document.DocHeader != null)
            {
                document.DocHeader.State = PersistentState.Unchanged;
            }
            document.State = PersistentState.Unchanged;
            return document;
        }

        /// <summary>
        /// Reloads the product lines of an already loaded document, replacing its Items with them;
        /// expects a non-null header, since the header state is set without a check.
        /// </summary>
        public PurchaseInvoicePT LoadDocument(PurchaseInvoicePT document)
        {
            if (document == null) return null;
            LoadProducts(document, false);
            document.DocHeader.State = PersistentState.Unchanged;
            document.State = PersistentState.Unchanged;
            return document;
        }

        /// <summary>
        /// Reads the products whose DocumentId equals the document's HeaderId in OrderView order,
        /// links each to the document header and prepares it. Because the list is ascending, order
        /// ends as the largest OrderView and Items receives one more: views 1, 2, 5 give 6, and no
        /// products give 1. With isNew false, Items is emptied first and refilled with these
        /// products.
        /// </summary>
        private void LoadProducts(PurchaseInvoicePT document, bool isNew = true)
        {
            var order = 0;
            var products = productsRepo.GetAll(p => p.DocumentId == document.HeaderId).OrderBy(p => p.OrderView);
            if (!isNew)
            {
                document.Items.Clear();
            }
            foreach (var p in products.ToList())
            {
                p.DocHeader = document.DocHeader;
                PrepareProduct(p);
                if (!isNew)
                {
                    document.Items.Add(p);
                }
                order = p.OrderView;
            }
            order++;
            document.Items.SetOrderView(order);
        }

        private void PrepareProduct(Product p)
        {
            if (p.SupplierId.HasValue)
            {
                p.Supplier = UnitOfWork.Catalogs.Supplier.GetById(p.SupplierId);
            }
            if (p.OriginCountryId.HasValue)
            {
                p.Country = UnitOfWork.Catalogs.Country.GetById(p.OriginCountryId);
            }
            if (p.CostCurrencyId.HasValue)
            {
                p.Currency = UnitOfWork.Catalogs.Currency.GetById(p.CostCurrencyId);
            }
            if (p.InvCostCurrencyId.HasValue)
            {
                p.InvCurrency = UnitOfWork.Catalogs.Currency.GetById(p.InvCostCurrencyId);
            }
            if (p.PrefSborId.HasValue)
            {
                p.PreferenceSbor = UnitOfWork.Catalogs.Preference.GetById(p.PrefSborId);
            }
            if (p.PrefDutyId.HasValue)
            {
                p.PreferenceDuty = UnitOfWork.Catalogs.Preference.GetById(p.PrefDutyId);
            }
            if (p.PrefExciseId.HasValue)
            {
                p.PreferenceExcice = UnitOfWork.Catalogs.Preference.GetById(p.PrefExciseId);
            }
            if (p.PrefNdsId.HasValue)
            {
                p.PreferenceNds = UnitOfWork.Catalogs.Preference.GetById(p.PrefNdsId);
            }
            if (p.GtdRegimeId.HasValue)
            {
                p.GtdRegime = UnitOfWork.Catalogs.GtdRegime.GetById(p.GtdRegimeId);
            }
            // The header's event date selects which TNVED entries apply, so the header must be
            // assigned before this method runs.
            var date = p.DocHeader.EventDate.Date;
            // The dop code is read before the TNVED lookup and written back after it, so
            // FindDopCode below uses the stored code whatever setting TnvedTree does to it.
            var dop = p.DopCode;
            // Null, empty or whitespace codes skip the lookup and leave TnvedTree as it was.
            if (p.TnvedCode != null && p.TnvedCode.Trim().Length > 0)
            {
                p.TnvedTree = UnitOfWork.Catalogs.TnvedTree.GetByCode(p.TnvedCode, date);
                p.DopCode = dop;
            }
            // Runs only when a tree is present and a non-blank dop code exists.
            if (p.TnvedTree != null && p.DopCode != null && p.DopCode.Trim().Length > 0)
            {
                p.TnvedDopCode = p.TnvedTree.FindDopCode(date, p.DopCode);
            }
            if (p.PackingViewId.HasValue)
            {
                p.PackingView = UnitOfWork.Catalogs.PackingView.GetById(p.PackingViewId);
            }
            if (p.CodePackID.HasValue)
            {
                p.CodePack = UnitOfWork.Catalogs.PackingView.GetById(p.CodePackID);
            }
            if (p.IndivPackId.HasValue)
            {
                p.IndivPack = UnitOfWork.Catalogs.PackingView.GetById(p.IndivPackId);
            }
            if (p.PalleteID.HasValue)
            {
                p.PalletePack = UnitOfWork.Catalogs.PackingView.GetById(p.PalleteID);
            }
            if (p.UnitId.HasValue)
            {
                p.TnvedUnit = UnitOfWork.Catalogs.Unit.GetById(p.UnitId);
            }
            if (p.QtyTranspUnitId.HasValue)
            {
                p.Unit = UnitOfWork.Catalogs.Unit.GetById(p.QtyTranspUnitId);
            }
            if (p.PhysicalQtyUnitID1.HasValue)
            {
                p.PhysicalQtyUnit1 = UnitOfWork.Catalogs.Unit.GetById(p.PhysicalQtyUnitID1);
            }
            if (p.PhysicalQtyUnitID2.HasValue)
            {
                p.PhysicalQtyUnit2 = UnitOfWork.Catalogs.Unit.GetById(p.PhysicalQtyUnitID2);
            }
            if (p.TransportMarkID.HasValue)
            {
                p.TransportMark = UnitOfWork.Catalogs.TransportMarks.GetById(p.TransportMarkID);
            }
            if (p.CarCostCurrencyID.HasValue)
            {
                p.CarCostCurrency = UnitOfWork.Catalogs.Currency.GetById(p.CarCostCurrencyID);
            }
            // Each quantity is normalized and assigned by way of null, so the final assignment is
            // always a change from null to the normalized value, even when that equals the old
            // value.
            if (p.Brutto != null)
            {
                var brutto = p.Brutto.Value.Normalize();
                p.Brutto = null;
                p.Brutto = brutto;
            }
            if (p.Netto != null)
            {
                var netto = p.Netto.Value.Normalize();
                p.Netto = null;
                p.Netto = netto;
            }
            if (p.NettoWp != null)
            {
                var nettoWp = p.NettoWp.Value.Normalize();
                p.NettoWp = null;
                p.NettoWp = nettoWp;
            }
            if (p.QtyTransp != null)
            {
                var qtyTransp = p.QtyTransp.Value.Normalize();
                p.QtyTransp = null;
                p.QtyTransp = qtyTransp;
            }
            if (p.PhysicalQty1 != null)
            {
                var physicalQty1 = p.PhysicalQty1.Value.Normalize();
                p.PhysicalQty1 = null;
                p.PhysicalQty1 = physicalQty1;
            }
            if (p.PhysicalQty2 != null)
            {
                var physicalQty2 = p.PhysicalQty2.Value.Normalize();
                p.PhysicalQty2 = null;
                p.PhysicalQty2 = physicalQty2;
            }
            if (p.EnergyValue != null)
            {
                var energyValue = p.EnergyValue.Value.Normalize();
                p.EnergyValue = null;
                p.EnergyValue = energyValue;
            }
            // Marked unchanged last, after every reference and quantity assignment above.
            p.State = PersistentState.Unchanged;
        }

        /// <summary>
        /// Writes the document's serialized XML to the given path.
        /// </summary>
        public void SaveFile(PurchaseInvoicePT document, string fileName)
        {
            Serializer.Serialize(document).Save(fileName);
        }

        public PurchaseInvoicePT LoadFile(string fileName)
        {
            var doc = XDocument.Load(fileName);
            return LoadXml(doc);
        }

        /// <summary>
        /// Builds a new document from XML as a fresh record rather than one matched to stored data.
        /// </summary>
        public PurchaseInvoicePT LoadXml(XDocument doc)
        {
            var document = new PurchaseInvoicePT
            {
                DocHeader = new DocHeader()
            };
            // The document is added to its header's invoice collection before deserializing, so
            // both are already linked when Serializer fills them.
            document.DocHeader.PurchaseInvoicesPT.Add(document);
            Serializer.Deserialize(document, doc);
            document.IsHeld = false;
            // PrepareDocument resolves the free store and author, but the author and the unchanged
            // states it sets are overwritten below.
            PrepareDocument(document);

            document.DocHeader.User = UnitOfWork.Session.UserManager.CurrentUser;
            // The event date is set to now before products are prepared, so their TNVED lookups
            // use today's date rather than any imported date.
            document.DocHeader.EventDate = DateTime.Now;
            // Products come from the header's collection as filled by deserialization; each is
            // linked to the header, prepared, and then marked added after PrepareProduct has set
            // it unchanged.
            foreach (var item in document.DocHeader.Products)
            {
                item.DocHeader = document.DocHeader;
                PrepareProduct(item);
                item.State = PersistentState.Added;
            }
            document.DocHeader.State = PersistentState.Added;
            document.State = PersistentState.Added;

            // Next order number is one past the largest imported OrderView, or 1 with no products:
            // views 1 and 3 give 4.
            var order = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
            document.Items.SetOrderView(order);

            return document;
        }
    }
}
