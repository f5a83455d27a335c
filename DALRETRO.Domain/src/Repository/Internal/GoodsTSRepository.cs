/*
 * Loads goods documents (GoodsTS) with their header and products, and moves them to and from XML
 * files. Queries include DocHeader; PrepareDocument resolves the currency and the author, then
 * marks the entities Unchanged. LoadProducts fetches the header's products, fills their catalog
 * references through PrepareProduct and sets the items' next order view. LoadXml takes a different
 * path: the deserialized document gets the current user and time, and its entities are marked
 * Added, so it is treated as new.
 */
namespace DALRETRO.Domain.Repository.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Xml.Linq;
    using System.Data.Entity;
    using DALRETRO.Core;
    using DALRETRO.Domain.Internal;
    using DALRETRO.Domain.Models;
    using DALRETRO.Domain.Models.Authorize;
    using DALRETRO.Domain.Models.Catalogs;
    using DALRETRO.Domain.Models.Documents;

    public class GoodsTSRepository : GenericRepository<GoodsTS>, IGoodsTSRepository
    {
        /// <summary>
        /// Holds every user, read once in the constructor. Authors are matched against this list in
        /// memory, so a user added after construction is not found.
        /// </summary>
        private readonly List<User> usersRepo;
        private readonly IGenericRepository<Product> productsRepo;
        private readonly IGenericRepository<DocHeader> docHeaderRepo;
        public GoodsTSRepository(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
            usersRepo = new GenericRepository<User>(unitOfWork).GetAll().ToList();
            productsRepo = new GenericRepository<Product>(unitOfWork);
            docHeaderRepo = new GenericRepository<DocHeader>(unitOfWork);
        }

        /// <summary>
        /// Returns all documents ordered by event date and then by number, each one prepared. The
        /// query runs once, when PrepareDocuments builds the collection.
        /// </summary>
        public ICollection<GoodsTS> GetDocuments()
        {
            var query = GetAll()
                .Include(nameof(GoodsTS.DocHeader))
                .OrderBy(d => d.DocHeader.EventDate)
                .ThenBy(d => d.DocHeader.Number);
            return PrepareDocuments(query);
        }

        /// <summary>
        /// Works like the parameterless overload, but the predicate is applied in the query before
        /// ordering.
        /// </summary>
        public ICollection<GoodsTS> GetDocuments(Expression<Func<GoodsTS, bool>> predicate)
        {
            var query = GetAll()
                .Include(nameof(GoodsTS.DocHeader))
                .Where(predicate)
                .OrderBy(d => d.DocHeader.EventDate)
                .ThenBy(d => d.DocHeader.Number);
            return PrepareDocuments(query);
        }

        /// <summary>
        /// Runs the query with ToList, skips null entries, prepares each remaining document and
        /// keeps them in query order.
        /// </summary>
        private ICollection<GoodsTS> PrepareDocuments(IEnumerable<GoodsTS> query)
        {
            var collection = new ObservableCollection<GoodsTS>();
            foreach(var item in query.ToList()) {
                if (item == null) {
                    continue;
                }

                PrepareDocument(item);

                collection.Add(item);
            }
            return collection;
        }

        /// <summary>
        /// Resolves the invoice cost currency from the currency catalog and the author from the
        /// cached user list. An AuthorId with no matching user leaves User null.
        /// </summary>
        private void PrepareDocument(GoodsTS document)
        {
            if (document.InvCostCurrencyId != null) {
                document.InvCostCurrency = UnitOfWork.Catalogs.Currency.GetById(document.InvCostCurrencyId);
            }

            if (document.DocHeader != null) {
                document.DocHeader.User =
                    usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);

                document.DocHeader.State = PersistentState.Unchanged;
            }

            document.State = PersistentState.Unchanged;
        }

        public GoodsTS GetDocumentById(Guid id)
        {
            var entity = GetAll(e => e.ID == id)
                .Include(nameof(GoodsTS.DocHeader))
                .Select(e => e)
                .FirstOrDefault();
            if (entity == null) { return null; }

            PrepareDocument(entity);
            // With isNew true, LoadProducts prepares the header's products and sets the next order
            // view, but it neither clears nor adds to Items.
            LoadProducts(entity, true);

            // The states are set again after LoadProducts, so the document and its header end as
            // Unchanged whatever product loading did.
            if (entity.DocHeader != null) { entity.DocHeader.State = PersistentState.Unchanged; }
            entity.State = PersistentState.Unchanged;
            return entity;
        }

        /// <summary>
        /// Unlike GetDocumentById, this passes isNew false, so Items is cleared and refilled from
        /// storage.
        /// </summary>
        public GoodsTS LoadDocument(GoodsTS document)
        {
            if (document == null) { return null; }

            PrepareDocument(document);
            LoadProducts(document, false);

            document.DocHeader.State = PersistentState.Unchanged;
            document.State = PersistentState.Unchanged;
            return document;
        }


        /// <summary>
        /// Reads the products whose DocumentId equals the document's HeaderId, in ascending
        /// OrderView, and prepares each one. They are added to the cleared Items only when isNew is
        /// false.
        /// </summary>
        private void LoadProducts(GoodsTS document, bool isNew = true)
        {
            var nextOrderView = 0;
            var productQuery = productsRepo.GetAll(p => p.DocumentId == document.HeaderId).OrderBy(p => p.OrderView);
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

            // The products are read in ascending order, so the last OrderView read is the highest,
            // and the next order view is that value plus one. For example, OrderViews 1, 2 and 5
            // give 6; with no products the value stays 0 and becomes 1.
            nextOrderView++;
            document.Items.SetOrderView(nextOrderView);
        }

        /// <summary>
        /// Fills each reference whose nullable id has a value from the matching catalog; an id
        /// without a value leaves its property as it was. p.DocHeader must be assigned first,
        /// because its EventDate dates the Tnved lookups.
        /// </summary>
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

            if (p.InvCostCurrencyId.HasValue) {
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

            if (p.CarCostCurrencyID.HasValue)
            {
                p.CarCostCurrency = UnitOfWork.Catalogs.Currency.GetById(p.CarCostCurrencyID);
            }

            // DopCode is saved before TnvedTree is assigned and written back afterwards, so the
            // stored value survives that assignment.
            var date = p.DocHeader.EventDate.Date;
            var code = p.DopCode;

            if ((p.TnvedCode != null) && (p.TnvedCode.Trim().Length > 0))
            {
                p.TnvedTree = UnitOfWork.Catalogs.TnvedTree.GetByCode(p.TnvedCode, date);
                p.DopCode = code;
            }

            // The additional code is looked up only when a tree is present and DopCode is not
            // blank. A blank or missing TnvedCode leaves TnvedTree as it was.
            if ((p.TnvedTree != null) && (p.DopCode != null) && (p.DopCode.Trim().Length > 0))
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

            if (p.UnitId.HasValue)
            {
                p.TnvedUnit = UnitOfWork.Catalogs.Unit.GetById(p.UnitId);
            }

            if (p.QtyTranspUnitId.HasValue)
            {
                p.Unit = UnitOfWork.Catalogs.Unit1C.GetById(p.QtyTranspUnitId);
            }

            if (p.PhysicalQtyUnitID1.HasValue)
            {
                p.PhysicalQtyUnit1 = UnitOfWork.Catalogs.Unit.GetById(p.PhysicalQtyUnitID1);
            }

            if (p.PhysicalQtyUnitID2.HasValue)
            {
                p.PhysicalQtyUnit2 = UnitOfWork.Catalogs.Unit.GetById(p.PhysicalQtyUnitID2);
            }

            // Each quantity is normalized, cleared and set again, so the final assignment goes
            // from null to the value rather than to an equal value. Null quantities are skipped.
            if (p.Brutto != null) {
                var brutto = p.Brutto.Value.Normalize();
                p.Brutto = null;
                p.Brutto = brutto;
            }

            if (p.Netto != null) {
                var netto = p.Netto.Value.Normalize();
                p.Netto = null;
                p.Netto = netto;
            }

            if (p.NettoWp != null) {
                var nettoWp = p.NettoWp.Value.Normalize();
                p.NettoWp = null;
                p.NettoWp = nettoWp;
            }

            if (p.QtyTransp != null) {
                var qtyTransp = p.QtyTransp.Value.Normalize();
                p.QtyTransp = null;
                p.QtyTransp = qtyTransp;
            }

            if (p.PhysicalQty1 != null) {
                var physicalQty1 = p.PhysicalQty1.Value.Normalize();
                p.PhysicalQty1 = null;
                p.PhysicalQty1 = physicalQty1;
            }

            if (p.PhysicalQty2 != null) {
                var physicalQty2 = p.PhysicalQty2.Value.Normalize();
                p.PhysicalQty2 = null;
                p.PhysicalQty2 = physicalQty2;
            }

            if (p.EnergyValue != null) {
                var energyValue = p.EnergyValue.Value.Normalize();
                p.EnergyValue = null;
                p.EnergyValue = energyValue;
            }

            // State is set after all the assignments above, so the product ends as Unchanged.
            p.State = PersistentState.Unchanged;
        }

        public void SaveFile(GoodsTS document, string fileName)
        {
            var doc = DALRETRO.Core.Serializer.Serialize(document);
            doc.Save(fileName);
        }

        public GoodsTS LoadFile(string fileName)
        {
            var doc = XDocument.Load(fileName);

            return LoadXml(doc);
        }

        /// <summary>
        /// The header and document are marked Added at the end, replacing the Unchanged that
        /// PrepareDocument set.
        /// </summary>
        public GoodsTS LoadXml(XDocument doc)
        {
            var document = new GoodsTS { DocHeader = new DocHeader() };
            Serializer.Deserialize(document, doc);

            PrepareDocument(document);

            document.DocHeader.User = UnitOfWork.Session.UserManager.CurrentUser;
            // EventDate is set before the products are prepared, so their Tnved lookups use the
            // current date and not the date from the XML.
            document.DocHeader.EventDate = DateTime.Now;

            foreach (var p in document.DocHeader.Products)
            {
                p.DocHeader = document.DocHeader;
                PrepareProduct(p);
                p.State = PersistentState.Added;
            }

            document.DocHeader.State = PersistentState.Added;
            document.State = PersistentState.Added;

            // For example, OrderViews 3 and 7 give 8; a document without products starts at 1.
            var nextOrderView = document.DocHeader.Products.Count > 0 ?
                document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
            document.Items.SetOrderView(nextOrderView);

            return document;
        }
    }
}
