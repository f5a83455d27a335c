/*
 * Loads specification documents with their headers and fills their reference properties by looking
 * up each stored id in the unit of work's catalogs, so the loaded objects come back complete and
 * flagged Unchanged. Products are read by header id, prepared the same way, and given a next order
 * number through the document's Items. Users are read once, when the repository is built, and
 * matched to headers by author id. Documents can also be written to and read from XML files; a
 * document read from XML is flagged Added throughout, takes the current user as author and the
 * present time as its date.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using DALRETRO.Core;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Repository.Internal
{
    public class SpecificationRepository : GenericRepository<Specification>, ISpecificationRepository
    {
        private readonly List<User> usersRepo;
        private readonly IGenericRepository<Product> productsRepo;
        private readonly IGenericRepository<DocHeader> docHeaderRepo;

        public SpecificationRepository(DALRETRO.Domain.Internal.UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
            // A snapshot of all users taken once; users added after the repository is built are
            // not found by the author lookups.
            usersRepo = new GenericRepository<User>(unitOfWork).GetAll().ToList();
            productsRepo = new GenericRepository<Product>(unitOfWork);
            docHeaderRepo = new GenericRepository<DocHeader>(unitOfWork);
        }

        /// <summary>
        /// Sorted by header event date, then by header number; the header is loaded eagerly in the
        /// same query.
        /// </summary>
        public ICollection<Specification> GetDocuments()
        {
            var query =
                GetAll().Include("DocHeader").OrderBy(d => d.DocHeader.EventDate).
                         ThenBy(d => d.DocHeader.Number);

            return PrepareDocuments(query);
        }

        public ICollection<Specification> GetDocuments(Expression<Func<Specification, bool>> predicate)
        {
            var query = GetAll().Include("DocHeader").Where(predicate).OrderBy(d => d.DocHeader.EventDate).
                                              ThenBy(d => d.DocHeader.Number);

            return PrepareDocuments(query);
        }

        /// <summary>
        /// The query is fully materialized before any catalog lookup runs, and the documents come
        /// back in an observable collection in query order.
        /// </summary>
        private ICollection<Specification> PrepareDocuments(IEnumerable<Specification> query)
        {
            var completedList = new ObservableCollection<Specification>();

            foreach (Specification document in query.ToList())
            {
                PrepareDocument(document);
                completedList.Add(document);
            }

            return completedList;
        }

        /// <summary>
        /// Each reference is looked up only when its id is set; the header's user stays null when
        /// no cached user has its author id. Products are not loaded here.
        /// </summary>
        private void PrepareDocument(Specification document)
        {
            if (document.ContrCountryId != null)
                document.ContractCountry = UnitOfWork.Catalogs.Country.GetById(document.ContrCountryId);

            if (document.SrcCountryId != null)
                document.SourceCountry = UnitOfWork.Catalogs.Country.GetById(document.SrcCountryId);

            if (document.DstCountryId != null)
                document.DestCountry = UnitOfWork.Catalogs.Country.GetById(document.DstCountryId);

            if (document.GtdRegimeId != null)
                document.GtdRegime = UnitOfWork.Catalogs.GtdRegime.GetById(document.GtdRegimeId);

            if (document.DocHeader != null)
            {
                document.DocHeader.User = usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
                document.DocHeader.State = PersistentState.Unchanged;
            }
            
            document.State = PersistentState.Unchanged;
        }

        /// <summary>
        /// Returns null when no document has the id. Besides the lookups PrepareDocument makes,
        /// this also prepares the document's products.
        /// </summary>
        public Specification GetDocumentById(Guid id)
        {
            var document = GetAll(e => e.ID == id).Include("DocHeader").Select(e => e).FirstOrDefault();

            if (document == null)
                return null;

            if (document.ContrCountryId != null)
                document.ContractCountry = UnitOfWork.Catalogs.Country.GetById(document.ContrCountryId);

            if (document.SrcCountryId != null)
                document.SourceCountry = UnitOfWork.Catalogs.Country.GetById(document.SrcCountryId);

            if (document.DstCountryId != null)
                document.DestCountry = UnitOfWork.Catalogs.Country.GetById(document.DstCountryId);

            if (document.GtdRegimeId != null)
                document.GtdRegime = UnitOfWork.Catalogs.GtdRegime.GetById(document.GtdRegimeId);

            // User stays null when the author id matches no loaded user.
            if (document.DocHeader != null)
                document.DocHeader.User = usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);

            LoadProducts(document, true);

            if (document.DocHeader != null)
                document.DocHeader.State = PersistentState.Unchanged;
            
            document.State = PersistentState.Unchanged;

            return document;
        }

        /// <summary>
        /// The document must have a header, since its flag is set without a null check. Items are
        /// rebuilt from the database before the flags are reset.
        /// </summary>
        public Specification LoadDocument(Specification document)
        {
            if (document == null)
                return null;

            LoadProducts(document, false);

            document.DocHeader.State = PersistentState.Unchanged;
            document.State = PersistentState.Unchanged;
            
            return document;
        }

        /// <summary>
        /// With isNew true, Items is neither cleared nor filled and the products are only prepared;
        /// with false, Items is cleared and refilled in OrderView order.
        /// </summary>
        private void LoadProducts(Specification document, bool isNew = true)
        {
            var orderView = 0;
            var prods = productsRepo.GetAll(p => p.DocumentId == document.HeaderId).OrderBy(p => p.OrderView);
       
            if (!isNew)
                document.Items.Clear();

            foreach (Product product in prods.ToList())
            {
                product.DocHeader = document.DocHeader;
                PrepareProduct(product);

                if (!isNew)
                    document.Items.Add(product);

                orderView = product.OrderView;
            }

            // The products are sorted by OrderView, so the loop leaves the largest value: for
            // products ordered 1, 2 and 5 the next number is 6, and with no products it is 1.
            orderView++;
            document.Items.SetOrderView(orderView);
        }

        /// <summary>
        /// Needs p.DocHeader set, since its event date selects which tariff tree and extra code
        /// entries apply.
        /// </summary>
        private void PrepareProduct(Product p)
        {
            if (p.SupplierId != null)
                p.Supplier = UnitOfWork.Catalogs.Supplier.GetById(p.SupplierId);

            if (p.OriginCountryId != null)
                p.Country = UnitOfWork.Catalogs.Country.GetById(p.OriginCountryId);

            if (p.CostCurrencyId != null)
                p.Currency = UnitOfWork.Catalogs.Currency.GetById(p.CostCurrencyId);

            if (p.InvCostCurrencyId != null)
                p.InvCurrency = UnitOfWork.Catalogs.Currency.GetById(p.InvCostCurrencyId);

            if (p.PrefSborId != null)
                p.PreferenceSbor = UnitOfWork.Catalogs.Preference.GetById(p.PrefSborId);

            if (p.PrefDutyId != null)
                p.PreferenceDuty = UnitOfWork.Catalogs.Preference.GetById(p.PrefDutyId);

            if (p.PrefExciseId != null)
                p.PreferenceExcice = UnitOfWork.Catalogs.Preference.GetById(p.PrefExciseId);

            if (p.PrefNdsId != null)
                p.PreferenceNds = UnitOfWork.Catalogs.Preference.GetById(p.PrefNdsId);

            if (p.GtdRegimeId != null)
                p.GtdRegime = UnitOfWork.Catalogs.GtdRegime.GetById(p.GtdRegimeId);

            var date = p.DocHeader.EventDate.Date;
            // DopCode is captured before TnvedTree is assigned and written back afterwards, so the
            // stored value survives any change made while the tree or raw quantity is set.
            var dopCode = p.DopCode;

            // A blank or whitespace-only code skips the tree lookup, and the extra code lookup
            // below then runs only if a tree was already present.
            if (p.TnvedCode != null && p.TnvedCode.Trim().Length > 0)
            {
                p.TnvedUnityQtyRaw = p.TnvedUnitQty;
                p.TnvedTree = UnitOfWork.Catalogs.TnvedTree.GetByCode(p.TnvedCode, date);
                p.DopCode = dopCode;
            }

            if (p.TnvedTree != null && p.DopCode != null && p.DopCode.Trim().Length > 0)
                p.TnvedDopCode = p.TnvedTree.FindDopCode(date, p.DopCode);

            if (p.PackingViewId != null)
                p.PackingView = UnitOfWork.Catalogs.PackingView.GetById(p.PackingViewId);

            if (p.CodePackID != null)
            {
                p.CodePack = UnitOfWork.Catalogs.PackingView.GetById(p.CodePackID);
            }

            if (p.IndivPackId != null)
            {
                p.IndivPack = UnitOfWork.Catalogs.PackingView.GetById(p.IndivPackId);
            }

            if (p.UnitId != null)
                p.TnvedUnit = UnitOfWork.Catalogs.Unit.GetById(p.UnitId);

            if (p.QtyTranspUnitId != null)
                p.Unit = UnitOfWork.Catalogs.Unit.GetById(p.QtyTranspUnitId);

            if (p.PhysicalQtyUnitID1 != null)
                p.PhysicalQtyUnit1 = UnitOfWork.Catalogs.Unit.GetById(p.PhysicalQtyUnitID1);

            if (p.PhysicalQtyUnitID2 != null)
                p.PhysicalQtyUnit2 = UnitOfWork.Catalogs.Unit.GetById(p.PhysicalQtyUnitID2);

            if (p.CarCostCurrencyID != null)
                p.CarCostCurrency = UnitOfWork.Catalogs.Currency.GetById(p.CarCostCurrencyID);

            // Each quantity that has a value is replaced by the result of Normalize on it; the
            // property is set to null first, so its setter sees two assignments.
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
                var nettowp = p.NettoWp.Value.Normalize();
                p.NettoWp = null;
                p.NettoWp = nettowp;
            }

            if (p.QtyTransp != null)
            {
                var qtyTransp = p.QtyTransp.Value.Normalize();
                p.QtyTransp = null;
                p.QtyTransp = qtyTransp;
            }

            if (p.PhysicalQty1 != null)
            {
                var qty1 = p.PhysicalQty1.Value.Normalize();
                p.PhysicalQty1 = null;
                p.PhysicalQty1 = qty1;
            }

            if (p.PhysicalQty2 != null)
            {
                var qty2 = p.PhysicalQty2.Value.Normalize();
                p.PhysicalQty2 = null;
                p.PhysicalQty2 = qty2;
            }

            if (p.EnergyValue != null)
            {
                var value = p.EnergyValue.Value.Normalize();
                p.EnergyValue = null;
                p.EnergyValue = value;
            }

            p.State = PersistentState.Unchanged;
        }

        /// <summary>
        /// The file at that path is created or overwritten with the serialized document.
        /// </summary>
        public void SaveFile(Specification document, string fileName)
        {
            var doc = Serializer.Serialize(document);
            doc.Save(fileName);
        }

        /// <summary>
        /// XDocument.Load throws when the file is missing or does not hold well-formed XML.
        /// </summary>
        public Specification LoadFile(String fileName)
        {
            var doc = XDocument.Load(fileName);
            return LoadXml(doc);
        }

        public Specification LoadXml(XDocument doc)
        {
            // The header is created before deserializing, so the serializer has an object to fill.
            var document = new Specification { DocHeader = new DocHeader() };
            //и распаковываем данные
            Serializer.Deserialize(document, doc);
            // PrepareDocument fills references and sets Unchanged flags, which are overwritten
            // below with Added, and the header's user it sets is replaced by the current user.
            PrepareDocument(document);

            var currUserId = UnitOfWork.Session.UserManager.CurrentUser;
            document.DocHeader.User = currUserId;
            // The date is set before products are prepared, so their tariff lookups use the
            // current date instead of the imported one.
            document.DocHeader.EventDate = DateTime.Now;

            foreach (Product p in document.DocHeader.Products)
            {
                p.DocHeader = document.DocHeader;
                PrepareProduct(p);
                p.State = PersistentState.Added; 
            }
            document.DocHeader.State = PersistentState.Added; 
            document.State = PersistentState.Added;

            // The next order number follows the largest imported one: if the highest is 4 the next
            // is 5, and with no products it is 1.
            int orderView = document.DocHeader.Products.Count > 0
                                ? (int)(document.DocHeader.Products.Max(a => a.OrderView) + 1)
                                : 1;

            document.Items.SetOrderView(orderView);

            return document;
        }
    }
}
