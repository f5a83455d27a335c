/*
 * Loads ExpressDT documents, each pairing two DocHeader records (Header1 and Header2) with their
 * own product lists, and prepares them for editing. Header authors are matched against a user list
 * read once in the constructor. Each product gets its catalog references filled and its quantities
 * normalized, and the entities are then given a persistent state. GetDocuments, GetDocumentById
 * and LoadDocument read stored data and mark it Unchanged, while LoadXml builds a new document
 * from XML and marks it Added. Every product path sets DocHeader before PrepareProduct, because
 * PrepareProduct reads the header's EventDate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using DALRETRO.Core;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Repository.Internal
{
    internal class ExpressDTRepository : GenericRepository<ExpressDT>, IExpressDTRepository
    {
        /// <summary>
        /// Snapshot of all users taken at construction; every author lookup scans this list, so
        /// users created after the repository was built are not found and leave User null.
        /// </summary>
        private readonly List<User> usersRepo;
        private readonly IGenericRepository<Product> productsRepo;
        private readonly IGenericRepository<DocHeader> docHeaderRepo1;
        private readonly IGenericRepository<DocHeader> docHeaderRepo2;

        public ExpressDTRepository(UnitOfWork unitOfWork) : base(unitOfWork)
        {
            var userRepo = new GenericRepository<User>(unitOfWork);
            usersRepo = userRepo.GetAll().ToList();

            productsRepo = new GenericRepository<Product>(unitOfWork);
            docHeaderRepo1 = new GenericRepository<DocHeader>(unitOfWork);
            docHeaderRepo2 = new GenericRepository<DocHeader>(unitOfWork);
        }

        public ICollection<ExpressDT> GetDocuments()
        {
            // Include loads both headers in the same query so the ordering by Header1.EventDate
            // and then Number, and the later user lookup, work on loaded headers; products are not
            // loaded on this path.
            var query = GetAll().Include("Header1").Include("Header2").OrderBy(d => d.Header1.EventDate).ThenBy(d => d.Header1.Number);

            return PrepareDocuments(query);
        }

        public ICollection<ExpressDT> GetDocuments(Expression<Func<ExpressDT, bool>> predicate)
        {
            // Unlike the parameterless overload, this one orders by EventDate only, so documents
            // sharing a date come back in no defined order.
            var query = GetAll().Include("Header1").Include("Header2").Where(predicate).OrderBy(d => d.Header1.EventDate);

            return PrepareDocuments(query);
        }

        /// <summary>
        /// ToList runs the query once before any entity is changed, null entries are skipped, and
        /// the result is a new ObservableCollection in query order.
        /// </summary>
        private ICollection<ExpressDT> PrepareDocuments(IEnumerable<ExpressDT> query)
        {
            var result = new ObservableCollection<ExpressDT>();
            var documents = query.ToList();
            foreach (var document in documents)
            {
                if (document == null)
                    continue;

                PrepareDocument(document);
                result.Add(document);
            }
            return result;
        }

        /// <summary>
        /// An AuthorId with no matching cached user sets User to null; a missing header is skipped,
        /// but the document itself is always marked Unchanged.
        /// </summary>
        private void PrepareDocument(ExpressDT document)
        {
            if (document.Header1 != null)
            {
                document.Header1.User = usersRepo.FirstOrDefault(c => c.ID == document.Header1.AuthorId);
                document.Header1.State = PersistentState.Unchanged;
            }
            if (document.Header2 != null)
            {
                document.Header2.User = usersRepo.FirstOrDefault(c => c.ID == document.Header2.AuthorId);
                document.Header2.State = PersistentState.Unchanged;
            }
            document.State = PersistentState.Unchanged;
        }

        public ExpressDT GetDocumentById(Guid id)
        {
            // Returns null when no document has this id; the filter is applied before Include,
            // which still loads both headers.
            var document = GetAll(e => e.ID == id).Include("Header1").Include("Header2")
                .Select(e => e).FirstOrDefault();
            if (document == null)
                return null;

            if (document.Header1 != null)
            {
                // An author missing from the cached users leaves User null, as in
                // PrepareDocument; PrepareDocument below then assigns User
                // again with the same result.
                document.Header1.User = usersRepo.FirstOrDefault(c => c.ID == document.Header1.AuthorId);
            }
            if (document.Header2 != null)
            {
                document.Header2.User = usersRepo.FirstOrDefault(c => c.ID == document.Header2.AuthorId);
            }

            // PrepareDocument repeats the user lookup above and also sets the states, so the
            // earlier assignments give the same User values.
            PrepareDocument(document);

            // With isNew true, products are prepared and linked to their header but not added to
            // Items1/Items2; only the next OrderView values are set.
            LoadProducts(document, true);

            // States are set to Unchanged again after LoadProducts so the returned document and
            // headers end Unchanged whatever happened during product loading.
            if (document.Header1 != null)
            {
                document.Header1.State = PersistentState.Unchanged;
            }

            if (document.Header2 != null)
            {
                document.Header2.State = PersistentState.Unchanged;

            }
            document.State = PersistentState.Unchanged;
            return document;
        }


        /// <summary>
        /// Reloads the products of a document already in memory into Items1 and Items2. Both
        /// headers must be non-null here: their State is set without a check, and the products are
        /// linked to them.
        /// </summary>
        public ExpressDT LoadDocument(ExpressDT document)
        {
            if (document == null)
                return null;

            PrepareDocument(document);

            LoadProducts(document, false);

            document.Header1.State = PersistentState.Unchanged;

            document.Header2.State = PersistentState.Unchanged;

            document.State = PersistentState.Unchanged;
            return document;
        }



        /// <summary>
        /// Fetches each header's products by DocumentId and walks them in ascending OrderView. With
        /// isNew false the Items collection is cleared and refilled; with isNew true it is left as
        /// is. The next OrderView is the last (largest) value plus one, e.g. 1, 2, 5 gives 6, and
        /// no products gives 1.
        /// </summary>
        private void LoadProducts(ExpressDT document, bool isNew = true)
        {
            var orderView = 0;
            var products = productsRepo.GetAll(p => p.DocumentId == document.Header1Id)
                .OrderBy(p => p.OrderView);

            if (!isNew)
            {
                document.Items1.Clear();
            }

            foreach (var p in products.ToList())
            {
                p.DocHeader = document.Header1;
                PrepareProduct(p);

                if (!isNew)
                {
                    document.Items1.Add(p);
                }

                orderView = p.OrderView;
            }

            // orderView still holds 0 when no product matched, so the increment yields 1.
            orderView++;
            document.Items1.SetOrderView(orderView);

            // Same steps for Header2, keyed by Header2Id and filling Items2.
            var orderView2 = 0;
            var products2 = productsRepo.GetAll(p => p.DocumentId == document.Header2Id)
                .OrderBy(p => p.OrderView);
            if (!isNew)
            {
                document.Items2.Clear();
            }

            foreach (var p in products2.ToList())
            {
                p.DocHeader = document.Header2;
                PrepareProduct(p);

                if (!isNew)
                {
                    document.Items2.Add(p);
                }

                orderView2 = p.OrderView;
            }

            orderView2++;
            document.Items2.SetOrderView(orderView2);
        }

        /// <summary>
        /// Each nullable id that has a value is resolved through the matching catalog on
        /// UnitOfWork.Catalogs; a null id leaves the existing reference on the product as it is.
        /// Requires p.DocHeader to be set, since the TNVED lookups use its EventDate.
        /// </summary>
        private void PrepareProduct(Product p)
        {
            if (p.SupplierId.HasValue)
            {
                p.Supplier = UnitOfWork.Catalogs.Supplier.GetById(p.SupplierId);
            }
            // Страна происхождения
            if (p.OriginCountryId.HasValue)
            {
                p.Country = UnitOfWork.Catalogs.Country.GetById(p.OriginCountryId);
            }
            // Страна назначения
            if (p.ConsigneeCountryId.HasValue)
            {
                p.ConsigneeCountry = UnitOfWork.Catalogs.Country.GetById(p.ConsigneeCountryId);
            }
            // Валюта стоимости
            if (p.CostCurrencyId.HasValue)
            {
                p.Currency = UnitOfWork.Catalogs.Currency.GetById(p.CostCurrencyId);
            }
            // Валюта стоимости счета
            if (p.InvCostCurrencyId.HasValue)
            {
                p.InvCurrency = UnitOfWork.Catalogs.Currency.GetById(p.InvCostCurrencyId);
            }
            // Преференции сбора
            if (p.PrefSborId.HasValue)
            {
                p.PreferenceSbor = UnitOfWork.Catalogs.Preference.GetById(p.PrefSborId);
            }
            // Преференции пошлины
            if (p.PrefDutyId.HasValue)
            {
                p.PreferenceDuty = UnitOfWork.Catalogs.Preference.GetById(p.PrefDutyId);
            }
            // Преференции акциза
            if (p.PrefExciseId.HasValue)
            {
                p.PreferenceExcice = UnitOfWork.Catalogs.Preference.GetById(p.PrefExciseId);
            }
            // Преференции НДС
            if (p.PrefNdsId.HasValue)
            {
                p.PreferenceNds = UnitOfWork.Catalogs.Preference.GetById(p.PrefNdsId);
            }
            // Графа 37 таможенная процедура
            if (p.GtdRegimeId.HasValue)
            {
                p.GtdRegime = UnitOfWork.Catalogs.GtdRegime.GetById(p.GtdRegimeId);
            }
            if (p.CarCostCurrencyID.HasValue)
            {
                p.CarCostCurrency = UnitOfWork.Catalogs.Currency.GetById(p.CarCostCurrencyID);
            }
            // The header's EventDate with the time dropped selects which TNVED entries apply.
            var eventDate = p.DocHeader.EventDate.Date;
            // DopCode is captured before TnvedTree is assigned and written back after it, so the
            // product keeps the DopCode it had before the lookup.
            var dopCode = p.DopCode;
            // A null, empty or whitespace-only code skips the lookup, and any TnvedTree already on
            // the product stays.
            if (p.TnvedCode != null && p.TnvedCode.Trim().Length > 0)
            {
                p.TnvedTree = UnitOfWork.Catalogs.TnvedTree.GetByCode(p.TnvedCode, eventDate);
                p.DopCode = dopCode;
            }
            // The additional code is resolved only when a tree is present and DopCode is not
            // blank; with a blank TnvedCode this can still use a TnvedTree set earlier.
            if (p.TnvedTree != null && p.DopCode != null && p.DopCode.Trim().Length > 0)
            {
                p.TnvedDopCode = p.TnvedTree.FindDopCode(eventDate, p.DopCode);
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
            #region
            if (p.DocID1.HasValue)
            {
                p.Doc1 = UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID1);
            }
            if (p.DocID2.HasValue)
            {
                p.Doc2 = UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID2);
            }
            if (p.DocID3.HasValue)
            {
                p.Doc3 = UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID3);
            }
            if (p.DocID4.HasValue)
            {
                p.Doc4 = UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID4);
            }
            if (p.DocID5.HasValue)
            {
                p.Doc5 = UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID5);
            }
            if (p.DocID6.HasValue)
            {
                p.Doc6 = UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID6);
            }
            if (p.DocID7.HasValue)
            {
                p.Doc7 = UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID7);
            }
            if (p.DocID8.HasValue)
            {
                p.Doc8 = UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID8);
            }
            if (p.DocID9.HasValue)
            {
                p.Doc9 = UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID9);
            }
            if (p.DocID10.HasValue)
            {
                p.Doc10 = UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID10);
            }
            #endregion
            // The transport quantity unit comes from the Unit1C catalog, while the physical
            // quantity units below use Unit.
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
            // Each nullable quantity is passed through Normalize only when present; null values
            // stay null.
            if (p.Brutto.HasValue)
            {
                p.Brutto = p.Brutto.Value.Normalize();
            }
            if (p.Netto.HasValue)
            {
                p.Netto = p.Netto.Value.Normalize();
            }
            if (p.NettoWp.HasValue)
            {
                p.NettoWp = p.NettoWp.Value.Normalize();
            }
            if (p.QtyTransp.HasValue)
            {
                p.QtyTransp = p.QtyTransp.Value.Normalize();
            }
            if (p.PhysicalQty1.HasValue)
            {
                p.PhysicalQty1 = p.PhysicalQty1.Value.Normalize();
            }
            if (p.PhysicalQty2.HasValue)
            {
                p.PhysicalQty2 = p.PhysicalQty2.Value.Normalize();
            }
            if (p.EnergyValue.HasValue)
            {
                p.EnergyValue = p.EnergyValue.Value.Normalize();
            }
            // Loaded products end Unchanged; LoadXml overrides this with Added after the call.
            p.State = PersistentState.Unchanged;
        }

        #region Import/export
        /// <summary>
        /// Serializer builds an XDocument from the whole document, which XDocument.Save writes to
        /// the path, replacing an existing file.
        /// </summary>
        public void SaveFile(ExpressDT document, string fileName)
        {
            var xml = Serializer.Serialize(document);
            xml.Save(fileName);
        }

        public ExpressDT LoadFile(string fileName)
        {
            // XDocument.Load throws if the file is missing or not well-formed XML, before LoadXml
            // runs.
            var doc = XDocument.Load(fileName);
            return LoadXml(doc);
        }

        /// <summary>
        /// Both headers are created first so Deserialize can fill them. PrepareDocument sets states
        /// that are replaced below: each header gets the session's current user and the current
        /// time, and all entities become Added. EventDate is set before the products are prepared,
        /// so TNVED lookups use today's date rather than the imported one.
        /// </summary>
        public ExpressDT LoadXml(XDocument doc)
        {
            var document = new ExpressDT { Header1 = new DocHeader(), Header2 = new DocHeader() };
            Serializer.Deserialize(document, doc);

            PrepareDocument(document);

            document.Header1.User = UnitOfWork.Session.UserManager.CurrentUser;
            document.Header1.EventDate = DateTime.Now;

            foreach (var p in document.Header1.Products)
            {
                p.DocHeader = document.Header1;
                PrepareProduct(p);
                p.State = PersistentState.Added;
            }

            document.Header1.State = PersistentState.Added;
            document.State = PersistentState.Added;

            // Next OrderView is the largest imported value plus one, e.g. 3 and 7 give 8; an empty
            // list gives 1.
            var orderView = document.Header1.Products.Count > 0
                                ? document.Header1.Products.Max(a => a.OrderView) + 1
                                : 1;
            
            document.Items1.SetOrderView(orderView);

            // Header2 goes through the same steps as Header1: current user, current time, products
            // linked and prepared, then marked Added.
            document.Header2.User = UnitOfWork.Session.UserManager.CurrentUser;
            document.Header2.EventDate = DateTime.Now;

            foreach (var p in document.Header2.Products)
            {
                p.DocHeader = document.Header2;
                PrepareProduct(p);
                p.State = PersistentState.Added;
            }

            document.Header2.State = PersistentState.Added;
            document.State = PersistentState.Added;

            // Same rule for Items2: highest OrderView among Header2's products plus one, or 1 when
            // there are none.
            var orderView2 = document.Header2.Products.Count > 0
                                ? document.Header2.Products.Max(a => a.OrderView) + 1
                                : 1;
            document.Items2.SetOrderView(orderView2);


            return document;
        }
        #endregion
    }
}
