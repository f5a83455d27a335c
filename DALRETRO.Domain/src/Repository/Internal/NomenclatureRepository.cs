/*
 * Loads nomenclature documents with their headers, their products and the catalog entries those
 * products reference, and builds new documents from XML. The query methods run each result through
 * PrepareDocument, which attaches the author from a user list cached at construction and marks the
 * document Unchanged. GetDocumentById and LoadDocument also go through LoadProducts, which runs
 * each product through PrepareProduct and sets the next free OrderView on the item list. LoadXml
 * deserializes into a fresh document, uses the same preparation steps, then marks everything Added
 * so it is treated as new.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

using DALRETRO.Core;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Repository.Internal
{
    public class NomenclatureRepository : GenericRepository<Nomenclature>, INomenclatureRepository
    {
        /// <summary>
        /// Snapshot of every user, taken once by the constructor; users created after this
        /// repository is built are never matched as authors.
        /// </summary>
        readonly List<User> usersRepo;

        readonly IGenericRepository<Product> productsRepo;
        readonly IGenericRepository<DocHeader> docHeaderRepo;

        public NomenclatureRepository(UnitOfWork unitOfWork) : base(unitOfWork)
        {
            // ToList runs the user query immediately, so author lookups later search memory rather
            // than the database.
            this.usersRepo = new GenericRepository<User>(unitOfWork).GetAll().ToList();
            this.productsRepo = new GenericRepository<Product>(unitOfWork);
            this.docHeaderRepo = new GenericRepository<DocHeader>(unitOfWork);
        }
        
        #region Get Documents

        public ICollection<Nomenclature> GetDocuments()
        {
            // Include eager-loads DocHeader, which both the ordering and PrepareDocument read;
            // results are sorted by event date, then by number within a date.
            var query = GetAll()
                .Include("DocHeader")
                .OrderBy(d => d.DocHeader.EventDate)
                .ThenBy(d => d.DocHeader.Number);

            return this.PrepareDocuments(query);
        }

        public ICollection<Nomenclature> GetDocuments(System.Linq.Expressions.Expression<Func<Nomenclature, bool>> predicate)
        {
            // The caller's predicate is applied before sorting, so it may refer to DocHeader
            // fields as well.
            var query = GetAll()
                .Include("DocHeader")
                .Where(predicate)
                .OrderBy(d => d.DocHeader.EventDate)
                .ThenBy(d => d.DocHeader.Number);

            return this.PrepareDocuments(query);
        }        

        /// <summary>
        /// Materializes the query once and returns an ObservableCollection of the prepared
        /// documents.
        /// </summary>
        private ICollection<Nomenclature> PrepareDocuments(IEnumerable<Nomenclature> query)
        {
            var items = new ObservableCollection<Nomenclature>();
            foreach (var i in query.ToList())
            {
                // Null entries are skipped rather than added, so the result can be shorter than
                // the query.
                if (i == null) continue;

                this.PrepareDocument(i);
                items.Add(i);
            }
            return items;
        }

        #endregion

        /// <summary>
        /// A document without a header is still marked Unchanged; only the author lookup and the
        /// header state are skipped.
        /// </summary>
        private void PrepareDocument(Nomenclature document)
        {
            if (document.DocHeader != null)
            {
                document.DocHeader.User = this.usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
                document.DocHeader.State = PersistentState.Unchanged;
            }

            document.State = PersistentState.Unchanged;
        }

        #region Document Loading

        public Nomenclature GetDocumentById(Guid id)
        {
            // Loads by ID with the header included; a missing ID returns null before any products
            // are read.
            var query = GetAll(e => e.ID == id)
                .Include("DocHeader")
                .Select(e => e);

            var document = query.FirstOrDefault();
            if (document == null)
                return null;

            // Like PrepareDocument, this uses FirstOrDefault, which leaves User null when the author
            // ID matches no cached user.
            if (document.DocHeader != null)
                document.DocHeader.User = this.usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);

            // Called with the default isNew = true, so products are prepared but Items is neither
            // cleared nor filled here.
            this.LoadProducts(document);

            if (document.DocHeader != null)
            {
                document.DocHeader.State = PersistentState.Unchanged;
            }

            document.State = PersistentState.Unchanged;
            return document;
        }

        /// <summary>
        /// Refreshes an already loaded document by replacing its Items with the products read from
        /// the store.
        /// </summary>
        public Nomenclature LoadDocument(Nomenclature document)
        {
            if (document == null)
                return null;

            this.LoadProducts(document, false);

            document.DocHeader.State = PersistentState.Unchanged;
            document.State = PersistentState.Unchanged;
            return document;
        }

        /// <summary>
        /// Products are read by the header's ID, in ascending OrderView order. With isNew false,
        /// Items is cleared and rebuilt from that query.
        /// </summary>
        private void LoadProducts(Nomenclature document, bool isNew = true)
        {
            // Ends as the last product's OrderView; because of the ascending sort, that is the
            // largest. Example: values 1, 2, 5 give 5, then 6 after the increment; with no
            // products it stays 0 and becomes 1.
            var orderView = 0;
            var productsQuery = this.productsRepo
                .GetAll(p => p.DocumentId == document.HeaderId)
                .OrderBy(p => p.OrderView);

            if (!isNew)
                document.Items.Clear();

            foreach (var p in productsQuery.ToList())
            {
                p.DocHeader = document.DocHeader;
                this.PrepareProduct(p);
                if (!isNew)
                    document.Items.Add(p);

                orderView = p.OrderView;
            }
            orderView++;
            document.Items.SetOrderView(orderView);
        }

        /// <summary>
        /// Resolves each nullable foreign key to its catalog entry, leaving the navigation
        /// untouched when the key is null. It then looks up the TNVED code against the header's
        /// event date and passes the quantity fields through Normalize.
        /// </summary>
        private void PrepareProduct(Product p)
        {
            if (p.SupplierId.HasValue)
                p.Supplier = this.UnitOfWork.Catalogs.Supplier.GetById(p.SupplierId);

            if (p.OriginCountryId.HasValue)
                p.Country = this.UnitOfWork.Catalogs.Country.GetById(p.OriginCountryId);

            if (p.CostCurrencyId.HasValue)
                p.Currency = this.UnitOfWork.Catalogs.Currency.GetById(p.CostCurrencyId);

            if (p.InvCostCurrencyId.HasValue)
                p.InvCurrency = this.UnitOfWork.Catalogs.Currency.GetById(p.InvCostCurrencyId);

            if (p.PrefSborId.HasValue)
                p.PreferenceSbor = this.UnitOfWork.Catalogs.Preference.GetById(p.PrefSborId);

            if (p.PrefDutyId.HasValue)
                p.PreferenceDuty = this.UnitOfWork.Catalogs.Preference.GetById(p.PrefDutyId);

            if (p.PrefExciseId.HasValue)
                p.PreferenceExcice = this.UnitOfWork.Catalogs.Preference.GetById(p.PrefExciseId);

            if (p.PrefNdsId.HasValue)
                p.PreferenceNds = this.UnitOfWork.Catalogs.Preference.GetById(p.PrefNdsId);

            if (p.GtdRegimeId.HasValue)
                p.GtdRegime = this.UnitOfWork.Catalogs.GtdRegime.GetById(p.GtdRegimeId);

            // Only the date part of the event date is used for the TNVED and extra-code lookups.
            // p.DocHeader must already be set, as both callers do.
            var eventDate = p.DocHeader.EventDate.Date;
            var dopCode = p.DopCode;
            // Null, empty or whitespace-only codes skip the tree lookup, so TnvedTree keeps
            // whatever value it already had.
            if (p.TnvedCode != null && p.TnvedCode.Trim().Length > 0)
            {
                p.TnvedTree = this.UnitOfWork.Catalogs.TnvedTree.GetByCode(p.TnvedCode, eventDate);
                // DopCode was captured before TnvedTree was assigned; writing it back ensures the
                // assignment cannot leave a different extra code.
                p.DopCode = dopCode;    //сохраняем доп. код в свойстве
            }

            // The extra code is searched within the resolved tree as of the same event date;
            // without a tree or a non-blank code, TnvedDopCode is not set.
            if (p.TnvedTree != null && p.DopCode != null && p.DopCode.Trim().Length > 0)
            {
                p.TnvedDopCode = p.TnvedTree.FindDopCode(eventDate, p.DopCode);
            }

            if (p.PackingViewId.HasValue)
                p.PackingView = this.UnitOfWork.Catalogs.PackingView.GetById(p.PackingViewId);

            if (p.CodePackID.HasValue)
                p.CodePack = this.UnitOfWork.Catalogs.PackingView.GetById(p.CodePackID);

            if (p.IndivPackId.HasValue)
                p.IndivPack = this.UnitOfWork.Catalogs.PackingView.GetById(p.IndivPackId);

            if (p.UnitId.HasValue)
                p.TnvedUnit = this.UnitOfWork.Catalogs.Unit.GetById(p.UnitId);

            if (p.QtyTranspUnitId.HasValue)
                p.Unit = this.UnitOfWork.Catalogs.Unit1C.GetById(p.QtyTranspUnitId);

            if (p.CarCostCurrencyID.HasValue)
                p.CarCostCurrency = this.UnitOfWork.Catalogs.Currency.GetById(p.CarCostCurrencyID);

            if (p.PhysicalQtyUnitID1.HasValue)
                p.PhysicalQtyUnit1 = this.UnitOfWork.Catalogs.Unit.GetById(p.PhysicalQtyUnitID1);

            if (p.PhysicalQtyUnitID2.HasValue)
                p.PhysicalQtyUnit2 = this.UnitOfWork.Catalogs.Unit.GetById(p.PhysicalQtyUnitID2);

            //round value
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

            // A missing MadeInKaz flag becomes false, so later code sees only true or false.
            if (!p.MadeInKaz.HasValue)
            {
                p.MadeInKaz = false;
            }

            // Set last, after all the assignments above, so a freshly loaded product reports
            // Unchanged.
            p.State = PersistentState.Unchanged;
        }

        #endregion

        #region Load/Save File

        /// <summary>
        /// Whatever XML the Serializer builds is written to the given path.
        /// </summary>
        public void SaveFile(Nomenclature document, string fileName)
        {
            Serializer.Serialize(document).Save(fileName);
        }

        public Nomenclature LoadFile(string fileName)
        {
            var doc = XDocument.Load(fileName);
            return LoadXml(doc);
        }

        /// <summary>
        /// The header is created before deserializing so that the Serializer has a header to fill.
        /// </summary>
        public Nomenclature LoadXml(XDocument doc)
        {
            //create
            var document = new Nomenclature { DocHeader = new DocHeader() };

            //xml deserialize
            Serializer.Deserialize(document, doc);

            //prepare
            this.PrepareDocument(document);

            // These two assignments run after PrepareDocument and replace the cached author and
            // the file's date. The imported document therefore belongs to the current session user
            // and is dated now.
            document.DocHeader.User = UnitOfWork.Session.UserManager.CurrentUser;
            document.DocHeader.EventDate = DateTime.Now;

            // Each product is linked to the header before PrepareProduct, which reads the header's
            // EventDate, so catalog lookups use the current time.
            foreach (var product in document.DocHeader.Products)
            {
                product.DocHeader = document.DocHeader;
                this.PrepareProduct(product);
                // Added overwrites the Unchanged that PrepareProduct just set; the same order
                // applies to the header and the document below.
                product.State = PersistentState.Added;
            }

            document.DocHeader.State = PersistentState.Added;
            document.State = PersistentState.Added;

            // Next OrderView is the largest imported value plus one, or 1 when the file has no
            // products; for example, 3 and 7 give 8.
            var orderView = document.DocHeader.Products.Count > 0 ? (document.DocHeader.Products.Max(a => a.OrderView) + 1) : 1;
            document.Items.SetOrderView(orderView);

            return document;
        }

        #endregion
    }
}
