/*
 * Reads and builds FSExpense documents. It works on the same unit of work as its helper
 * repositories for products, document headers and FormatDt. Documents read from the database come
 * with their header and linked FormatDt, get their author, free store and catalog references
 * filled in, and are marked Unchanged. New, unsaved documents can be built from three XML sources:
 * the class's own serialized form, a Keden-format declaration and an XD3 file. For these,
 * declaration goods become FormatDt items, previous-declaration entries become the document's own
 * Items, everything is marked Added and the next order-view number is set. The author lookup reads
 * a user list that is loaded once and cached for the repository's lifetime.
 */
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using DALRETRO.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.XD3;
using DALRETRO.Domain.XMLKeden;
using System.Xml.Linq;


namespace DALRETRO.Domain.Repository.Internal
{
    public class FSExpenseRepository : GenericRepository<FSExpense>, IFSExpenseRepository
    {
        /// <summary>
        /// Products are not reached through a navigation property; they are queried by DocumentId
        /// equal to the expense's HeaderId.
        /// </summary>
        private readonly IGenericRepository<Product> productsRepo;
        private readonly IGenericRepository<DocHeader> docHeaderRepo;
        /// <summary>
        /// FormatDt documents linked to an expense are prepared, loaded and finished through this
        /// repository, so their own loading rules apply to them.
        /// </summary>
        private readonly FormatDtRepository formatDtRepo;

        /// <summary>
        /// Every helper repository is built on the same unit of work, so the entities it loads
        /// share one context with the expenses.
        /// </summary>
        public FSExpenseRepository(UnitOfWork unitOfWork) : base(unitOfWork)
        {
            productsRepo = new GenericRepository<Product>(unitOfWork);
            docHeaderRepo = new GenericRepository<DocHeader>(unitOfWork);
            formatDtRepo = new FormatDtRepository(unitOfWork);
        }

        /// <summary>
        /// Filled on first access with every user and never refreshed, so users added later through
        /// another path are not found by PrepareDocument or GetDocumentById.
        /// </summary>
        private List<User> usersRepo;
        private List<User> UsersRepo
        {
            get
            {
                if (this.usersRepo == null)
                {
                    this.usersRepo = new GenericRepository<User>(this.UnitOfWork).GetAll().ToList();
                }
                return this.usersRepo;
            }
        }

        /// <summary>
        /// Matches on RegNum1, the header's EventDate, RegNum3 and a header that is not deleted.
        /// The date argument is cut to midnight first, so its time part is ignored, and only
        /// headers whose stored EventDate has no time part can match.
        /// </summary>
        public bool DocumentExists(string regNum1, DateTime regNum2, string regNum3, out bool isHeld)
        {
            isHeld = false;
            regNum2 = regNum2.Date;
            FSExpense document = this.GetDocuments(a => a.RegNum1 == regNum1 && a.DocHeader.EventDate == regNum2 && a.RegNum3 == regNum3 && !a.DocHeader.IsDeleted).FirstOrDefault();
            if (document == null)
            {
                // документ с таким номером и датой отсутствует
                return false;
            }
            else
            {
                // Only a stored value of true reports the document as held; false or an unset
                // value leaves isHeld false.
                isHeld = document.IsHeld == true; 
                return true; // документ с таким номером и датой существует, статус документа возвращаем через параметр isHeld
            }
        }

        /// <summary>
        /// Includes FormatDt.DocHeader as well as FormatDt, so the FormatDt repository can prepare
        /// the linked document without another query. Results are ordered by event date and then by
        /// header number.
        /// </summary>
        public ICollection<FSExpense> GetDocuments()
        {  
            var query = this.GetAll()
                .Include(e => e.DocHeader)
                .Include(e => e.FormatDt)
                .Include(e => e.FormatDt.DocHeader)
                .OrderBy(d => d.DocHeader.EventDate)
                .ThenBy(d => d.DocHeader.Number);
            return this.PrepareDocuments(query);
        }

        /// <summary>
        /// The predicate runs in the same query as the includes, so it may refer to DocHeader
        /// fields, as DocumentExists does. It is applied before the ordering.
        /// </summary>
        public ICollection<FSExpense> GetDocuments(System.Linq.Expressions.Expression<Func<FSExpense, bool>> predicate)
        {
            var query = this.GetAll()
                .Include(e => e.DocHeader)
                .Include(e => e.FormatDt)
                .Include(e => e.FormatDt.DocHeader)
                .Where(predicate)
                .OrderBy(d => d.DocHeader.EventDate)
                .ThenBy(d => d.DocHeader.Number);
            return this.PrepareDocuments(query);
        }

        /// <summary>
        /// Runs the query once, skips null rows and returns an ObservableCollection, so callers get
        /// change notifications when they add or remove documents. Products are not loaded for list
        /// results; only GetDocumentById and LoadDocument load them.
        /// </summary>
        private ICollection<FSExpense> PrepareDocuments(IEnumerable<FSExpense> query)
        {
            List<FSExpense> docsList = query.ToList();
            ICollection<FSExpense> othDocs = new ObservableCollection<FSExpense>();
            foreach (FSExpense doc in docsList)
            {
                if (doc == null)
                {
                    continue;
                }
                this.PrepareDocument(doc);
                othDocs.Add(doc);
            }
            return othDocs;
        }

        /// <summary>
        /// Resolves the author from the cached user list by AuthorId and the free store by its ID.
        /// It then lets the FormatDt repository prepare the linked document. The expense's State is
        /// set to Unchanged last, after all of these assignments.
        /// </summary>
        private void PrepareDocument(FSExpense document)
        {
            if (document.DocHeader != null)
            {
                document.DocHeader.User = UsersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
                document.DocHeader.State = PersistentState.Unchanged;
            }
            if (document.FreeStoreID != null)
            {
                document.FreeStore = this.UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID(document.FreeStoreID.Value);
            }
            if (document.FormatDt != null)
            {
                this.formatDtRepo.PrepareDocument(document.FormatDt);
            }
            document.State = PersistentState.Unchanged;
        }
     
        /// <summary>
        /// Returns null when no row has this ID. Otherwise it fills the same references as
        /// PrepareDocument and loads the products. It then replaces the included FormatDt with a
        /// fully loaded one from the FormatDt repository and marks the header and the document
        /// Unchanged.
        /// </summary>
        public  FSExpense GetDocumentById(Guid id)
      	{
            FSExpense document = GetAll(e => e.ID == id)
                .Include(e => e.DocHeader)
                .Include(e => e.FormatDt)
                .Include(e => e.FormatDt.DocHeader)
                .Select(e => e).FirstOrDefault();
            if (document == null)
            {
                return null;
            }
            if (document.DocHeader != null)
            {
                document.DocHeader.User = UsersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
            }
            if (document.FreeStoreID != null)
            {
                document.FreeStore = this.UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID(document.FreeStoreID.Value);
            }
            // Called with the default isNew = true: the products are queried and prepared and the
            // next order view is set, but document.Items is neither cleared nor filled here.
            this.LoadProducts(document);
            if (document.FormatDt != null)
            {
                // The included FormatDt is used only for its ID; the reference is swapped for the
                // instance the FormatDt repository returns.
                document.FormatDt = this.formatDtRepo.GetDocumentById(document.FormatDt.ID);
            }
            if (document.DocHeader != null)
            {
                document.DocHeader.State = PersistentState.Unchanged;
            }
            document.State = PersistentState.Unchanged;

            return document;
        }
        
        /// <summary>
        /// Uses AsNoTracking, so the returned graph is not tracked by the context. Unlike
        /// GetDocumentById, it resolves no author or free store, and its products are not run
        /// through PrepareProduct.
        /// </summary>
        public  FSExpense GetDocumentByIdForXD3Merge(Guid id)
        {
            FSExpense document = GetAll(e => e.ID == id)
                .Include(e => e.DocHeader)
                .Include(e => e.FormatDt)
                .Include(e => e.FormatDt.DocHeader)
                .AsNoTracking()
                .Select(e => e).FirstOrDefault();
            if (document == null)
            {
                return null;
            }
            this.LoadProductsForXD3Merge(document);
            if (document.FormatDt != null)
            {
                document.FormatDt = this.formatDtRepo.GetDocumentByIdForXD3Merge(document.FormatDt.ID);
            }
            if (document.DocHeader != null)
            {
                document.DocHeader.State = PersistentState.Unchanged;
            }
            document.State = PersistentState.Unchanged;

            return document;
        }

        /// <summary>
        /// Reloads the products of a document the caller already holds; isNew = false makes
        /// LoadProducts clear Items and refill it. DocHeader must be set, because it is
        /// dereferenced below without a check.
        /// </summary>
        public FSExpense LoadDocument(FSExpense document)
        {
            if (document == null)
            {
                return null;
            }

            this.LoadProducts(document, false);
            if (document.FormatDt != null)
            {
                document.FormatDt = this.formatDtRepo.LoadDocument(document.FormatDt);
            }
            document.DocHeader.State = PersistentState.Unchanged;
            document.State = PersistentState.Unchanged;
            return document;
        }

        /// <summary>
        /// Products are read in ascending OrderView, so orderView ends at the highest value and the
        /// next free number is that plus one. For example, products with OrderView 1, 2 and 5 give
        /// SetOrderView(6), and no products give 1. Items is cleared and filled only when isNew is
        /// false.
        /// </summary>
        private void LoadProducts(FSExpense document, bool isNew = true)
        {
            int orderView = 0;
            IOrderedQueryable<Product> list = productsRepo.GetAll(p => p.DocumentId == document.HeaderId).OrderBy(p => p.OrderView);
            if (!isNew)
            {
                document.Items.Clear();
            }
            foreach (Product p in list.ToList())
            {
                // The header must be attached before PrepareProduct, which reads
                // p.DocHeader.EventDate to date its catalog lookups.
                p.DocHeader = document.DocHeader;
                this.PrepareProduct(p);
                if (!isNew)
                {
                    document.Items.Add(p);
                }
                orderView = p.OrderView;
            }
            orderView++;
            document.Items.SetOrderView(orderView);
        }

        /// <summary>
        /// Puts the untracked products into DocHeader.Products rather than into Items. They are
        /// only marked Unchanged, with no catalog lookups. Without a header nothing is loaded, and
        /// the order view is not set either.
        /// </summary>
        private void LoadProductsForXD3Merge(FSExpense document)
        {
            if (document.DocHeader == null)
            {
                return;
            }
            int orderView = 0;
            // Clearing first keeps a repeated call from adding the same products twice.
            document.DocHeader.Products.Clear();
            IOrderedQueryable<Product> list = productsRepo.GetAll(p => p.DocumentId == document.HeaderId).AsNoTracking().OrderBy(p => p.OrderView);
            foreach (Product p in list.ToList())
            {
                p.DocHeader = document.DocHeader;
                document.DocHeader.Products.Add(p);
                p.State = PersistentState.Unchanged;
                orderView = p.OrderView;
            }
            orderView++;
            document.Items.SetOrderView(orderView);
        }

        /// <summary>
        /// Resolves the catalog references stored as IDs or codes. TNVED lookups use the header's
        /// event date cut to midnight. Each lookup runs only when its key is present, so a product
        /// without a unit ID keeps whatever TnvedUnit it already had.
        /// </summary>
        private void PrepareProduct(Product p)
        {
            DateTime g33Date = p.DocHeader.EventDate.Date;
            if (p.TnvedCode != null && p.TnvedCode.Trim().Length > 0)
            {
                // DopCode is saved before TnvedTree is assigned and written back afterwards, so it
                // keeps its value whatever assigning the tree does to it.
                string temp = p.DopCode;
                p.TnvedTree = this.UnitOfWork.Catalogs.TnvedTree.GetByCode(p.TnvedCode, g33Date);
                p.DopCode = temp;
            }
            // The additional code is looked up only when a tree was found and DopCode is not
            // blank, and it uses the same date as the tree.
            if (p.TnvedTree != null && p.DopCode != null && p.DopCode.Trim().Length > 0)
            {
                p.TnvedDopCode = p.TnvedTree.FindDopCode(g33Date, p.DopCode);
            }
            if (p.UnitId != null)
            {
                p.TnvedUnit = this.UnitOfWork.Catalogs.Unit.GetById(p.UnitId);
            }
            if (p.QtyTranspUnitId != null)
            {
                p.Unit = this.UnitOfWork.Catalogs.Unit.GetById(p.QtyTranspUnitId);
            }
            if (p.OriginCountryId != null)
            {
                p.Country = this.UnitOfWork.Catalogs.Country.GetById(p.OriginCountryId);
            }
            if (p.CostCurrencyId != null)
            {
                p.Currency = this.UnitOfWork.Catalogs.Currency.GetById(p.CostCurrencyId);
            }
            // Each amount is first set to null and then to its Normalize result, so the final
            // assignment always differs from the value just before it, even when the normalized
            // number equals the stored one.
            if (p.Netto != null)
            {
                var nb = p.Netto.Value.Normalize();
                p.Netto = null;
                p.Netto = nb;
            }
            if (p.QtyTransp != null)
            {
                var nb = p.QtyTransp.Value.Normalize();
                p.QtyTransp = null;
                p.QtyTransp = nb;
            }
            if (p.CustomsCost != null)
            {
                decimal nb = p.CustomsCost.Value.Normalize();
                p.CustomsCost = null;
                p.CustomsCost= nb;
            }
            if (p.InvoiceCost != null)
            {
                decimal nb = p.InvoiceCost.Value.Normalize();
                p.InvoiceCost = null;
                p.InvoiceCost = nb;
            }
            // Products built from XML pass through here too; their callers set State to Added
            // afterwards, so this Unchanged only lasts for database loads.
            p.State = PersistentState.Unchanged;
        }

        /// <summary>
        /// Adds up the amounts of G47 items with the given payment mode whose payment code is in
        /// the payable list. It returns null, not zero, when the list is null or nothing matches,
        /// so "no such payment" stays distinct from a zero total. For example, mode "2010" items
        /// with codes in the list and amounts 100 and 50 give 150, and items with codes outside the
        /// list are left out.
        /// </summary>
        private static decimal? SumPaymentAmount(IEnumerable<XD3G47Item> g47, string paymentModeCode, IEnumerable<string> payableSpecifics)
        {
            if (g47 == null)
            {
                return null;
            }
            List<XD3G47Item> selected = g47.Where(a => a.PaymentModeCode == paymentModeCode && payableSpecifics.Contains(a.PaymentCode)).ToList();
            if (selected.Count == 0)
            {
                return null;
            }
            return selected.Sum(a => a.PaymentAmount);
        }
        /// <summary>
        /// Same rule as the XD3 overload, applied to Keden G47 items.
        /// </summary>
        private static decimal? SumPaymentAmount(IEnumerable<XMLKedenG47Item> g47, string paymentModeCode, IEnumerable<string> payableSpecifics)
        {
            if (g47 == null)
            {
                return null;
            }
            List<XMLKedenG47Item> selected = g47.Where(a => a.PaymentModeCode == paymentModeCode && payableSpecifics.Contains(a.PaymentCode)).ToList();
            if (selected.Count == 0)
            {
                return null;
            }
            return selected.Sum(a => a.PaymentAmount);
        }
        public void SaveFile(FSExpense document, string fileName)
        {
            Serializer.Serialize(document).Save(fileName);
        }

        /// <summary>
        /// Loads the file fully into an XDocument and hands it to LoadXml; the result is a new,
        /// unsaved document.
        /// </summary>
        public FSExpense LoadFile(string fileName)
        {
            XDocument doc = XDocument.Load(fileName);
            return this.LoadXml(doc);
        }

        /// <summary>
        /// Builds an empty expense, header and FormatDt graph and registers the expense in its
        /// header's FSExpenses before deserializing, so the serializer fills an already linked
        /// graph. Afterwards the document is treated as new: not held, owned by the current user,
        /// dated now, and marked Added together with its header and products.
        /// </summary>
        public FSExpense LoadXml(XDocument doc)
        {
            FSExpense document = new FSExpense { DocHeader = new DocHeader(), FormatDt = new FormatDt { DocHeader = new DocHeader() } };
            document.DocHeader.FSExpenses.Add(document);

            Serializer.Deserialize(document, doc);

            document.IsHeld = false;
            this.PrepareDocument(document);
            // This overwrites the author that PrepareDocument just resolved from the serialized
            // AuthorId.
            document.DocHeader.User = this.UnitOfWork.Session.UserManager.CurrentUser;
            // Any event date read from the XML is replaced by the current time.
            document.DocHeader.EventDate = DateTime.Now;
            foreach (var p in document.DocHeader.Products)
            {
                p.DocHeader = document.DocHeader;
                this.PrepareProduct(p);
                p.State = PersistentState.Added;
            }
            this.formatDtRepo.AfterLoadXml(document.FormatDt);
            document.DocHeader.State = PersistentState.Added;
            document.State = PersistentState.Added;
            // The next order view follows the highest loaded value, or starts at 1. For example,
            // products with OrderView 3 and 7 give 8.
            var maxOrderView = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
            document.Items.SetOrderView(maxOrderView);
            return document;
        }

        /// <summary>
        /// Builds a new document from a Keden-format declaration. The customs code becomes RegNum1
        /// and the declaration date becomes the event date. Goods become FormatDt items and their
        /// G40 entries become document Items. Unsupported declarations throw before any product is
        /// added.
        /// </summary>
        public FSExpense LoadKedenFormatXml(string fileName, bool isAllowAssignArticleToFSIdentifier)
        {
            XMLKedenReader reader = new XMLKedenReader();
            XMLKedenDT dt = reader.Load(fileName);
            // A file that yields no declaration and a declaration without a goods body both end in
            // the same exception.
            XMLKedenGoodsDeclaration goodDecl = dt?.GoodsDeclaration;
            if (goodDecl == null)
            {
                throw new InvalidOperationException("Тело декларации не обнаружено");
            }
            FSExpense document = new FSExpense { DocHeader = new DocHeader(), FormatDt = new FormatDt { DocHeader = new DocHeader() } };
            document.DocHeader.FSExpenses.Add(document);

            document.IsHeld = false;
            document.RegNum1 = dt.CustomsCode;
            DateTime date = goodDecl.DocDateTime;
            bool errDir = false;
            // A regime is looked up only when both direction and code are present, the direction
            // is one of the two known values and the code parses as an integer. In every other
            // case GtdRegime stays unset and no error is raised.
            if (!string.IsNullOrEmpty(goodDecl.DirectionName) && !string.IsNullOrEmpty(goodDecl.RegimeCode))
            {
                GtdDirectionEnum dir = GtdDirectionEnum.Import;
                switch (goodDecl.DirectionName)
                {
                    case "ИМ":
                        dir = GtdDirectionEnum.Import;
                        break;
                    case "ЭК":
                        dir = GtdDirectionEnum.Export;
                        break;
                    default:
                        errDir = true;
                        break;
                }
                if (!errDir && int.TryParse(goodDecl.RegimeCode, out int regime))
                {
                    document.FormatDt.GtdRegime = UnitOfWork.Catalogs.GtdRegime.FindRegime(dir, regime);
                }
            }
            // Only goods with a non-empty procedure code are checked. Such a good is accepted only
            // when its previous procedure code is "77" or "78"; goods with an empty procedure code
            // pass.
            if (goodDecl.Goodies.Any(a => !string.IsNullOrEmpty(a.ProcedureCode) && a.PreviousProcedureCode != "77" && a.PreviousProcedureCode != "78"))
            {
                throw new Exception("Декларации, которые содержат товары с предшествующей процедурой, отличной от 77/78 не поддерживаются");
            }
            // Only G47 entries whose payment code is in this list are counted, both for the
            // document's PaymentCode and for the per-good sums.
            string[] payableSpecifics = new[] { "ВУ", "ОЧ", "ПУ", "ВВ", "ИУ", "ОП", "ТР", "РП", "УМ" };
            if (goodDecl.Goodies.Count > 0)
            {
                // Takes the first listed payment code found while scanning every good's G47 items
                // in order. It is null when none is in the list.
                document.PaymentCode = goodDecl.Goodies.SelectMany(a => a.G47Items).FirstOrDefault(a => payableSpecifics.Contains(a.PaymentCode))?.PaymentCode;
            }
            foreach (var p in goodDecl.Goodies)
            {
                AddXmlKedenProductsToDocument(document, p, goodDecl.DocDateTime, payableSpecifics, isAllowAssignArticleToFSIdentifier);
            }

            this.PrepareDocument(document);            
            document.DocHeader.User = this.UnitOfWork.Session.UserManager.CurrentUser;
            // A declaration without a date (DateTime.MinValue) is dated with the current time
            // instead.
            document.DocHeader.EventDate = date == DateTime.MinValue ? DateTime.Now : date;
            // This covers the products as reached through the header, which run through
            // PrepareProduct and are marked Added.
            foreach (var p in document.DocHeader.Products)
            {
                p.DocHeader = document.DocHeader;
                this.PrepareProduct(p);
                p.State = PersistentState.Added;
            }
            this.formatDtRepo.AfterLoadXml(document.FormatDt);
            document.DocHeader.State = PersistentState.Added;
            document.State = PersistentState.Added;
            var maxOrderView = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
            document.Items.SetOrderView(maxOrderView);
            return document;
        }

        /// <summary>
        /// A good with both car and goods parts throws. Otherwise every G31 entry of the good
        /// becomes one FormatDt item carrying the good's TNVED tree, procedure string and the four
        /// payment sums, and every G40 entry becomes one document item.
        /// </summary>
        private void AddXmlKedenProductsToDocument(FSExpense document, XMLKedenGoody goody,  DateTime docDateTime, string[] payableSpecifics, bool isAllowAssignArticleToFSIdentifier)
        {
            if (goody.G31Type == XMLKedenG31Type.Both)
            {
                throw new InvalidOperationException("Авто + товарная часть не поддерживается");
            }
            string tnvedCode = goody.TnvedCodeG33;
            TnvedTree tn = this.UnitOfWork.Catalogs.TnvedTree.GetByCode(tnvedCode, docDateTime);
            // The procedure string is the plain concatenation of the current, previous and
            // movement-feature codes, with no separator.
            string tp = goody.ProcedureCode + goody.PreviousProcedureCode + goody.GoodsMoveFeatureCode;
            var g47 = goody.G47Items;
            decimal? sbor = SumPaymentAmount(g47, "1010", payableSpecifics);
            decimal? amountDuty = SumPaymentAmount(g47, "2010", payableSpecifics);
            decimal? amountAnt = SumPaymentAmount(g47, "2050", payableSpecifics);
            decimal? amountNds = SumPaymentAmount(g47, "5060", payableSpecifics);
            // The identifier starts empty and, when allowed, takes the first non-blank goods
            // marking among the G31 entries; later markings do not replace it. Car goods never set
            // it, so their G40 items get an empty identifier.
            string identifier = "";
            if (goody.G31Type == XMLKedenG31Type.Goody)
            {
                foreach (var g31 in goody.G31GoodsGroupInformation)
                {
                    Product p = document.FormatDt.Items.Add();
                    p.KeyId = Guid.NewGuid();
                    p.ParentKeyId = null;
                    p.OrderNum = goody.GoodyNum;
                    p.TnvedTree = tn;
                    p.TnvedCode = tnvedCode;
                    p.Name = g31.GoodsName;
                    p.Procedure = tp;
                    p.ProductType = ProductType.InvoiceProduct;
                    p.Sbor = sbor;
                    p.DutySum = amountDuty;
                    p.AntidempingSum = amountAnt;
                    p.NDSSum = amountNds;
                    if (isAllowAssignArticleToFSIdentifier)
                    {
                        if (identifier == null || identifier.Trim().Length == 0)
                        {
                            identifier = g31.GoodsMarking;
                        }
                    }
                }
                foreach (var g40 in goody.G40Items)
                {
                    // The number of G31 entries of this good is passed on, so the G40 step can
                    // tell whether the good had exactly one entry.
                    AddXmlKedenProductsFromG40(document, g40, identifier, goody.G31GoodsGroupInformation.Count);
                }
            }
            else if (goody.G31Type == XMLKedenG31Type.Auto)
            {
                foreach (var g31 in goody.G31Auto)
                {
                    Product p = document.FormatDt.Items.Add();
                    p.KeyId = Guid.NewGuid();
                    p.ParentKeyId = null;
                    p.OrderNum = goody.GoodyNum;
                    p.TnvedTree = tn;
                    p.TnvedCode = tnvedCode;
                    p.Procedure = tp;
                    p.ProductType = ProductType.InvoiceProduct;
                    p.VinCode = g31.VIN;
                    p.Sbor = sbor;
                    p.DutySum = amountDuty;
                    p.AntidempingSum = amountAnt;
                    p.NDSSum = amountNds;
                }
                foreach (var g40 in goody.G40Items)
                {
                    AddXmlKedenProductsFromG40(document, g40, identifier, goody.G31Auto.Count);
                }
            }
        }

        /// <summary>
        /// Adds one write-off item for a G40 entry. FSNumDT is "customs code/date as
        /// ddMMyy/document number", and a missing or minimum date leaves the middle part empty,
        /// giving two adjacent slashes. A good number that is not an integer leaves FSGoodyNum
        /// unset.
        /// </summary>
        private void AddXmlKedenProductsFromG40(FSExpense document, XMLKedenG40Item item, string identifier, int itemsCount)
        {
            Product p = document.Items.Add();
            var dat = item.DocDate == null || item.DocDate == DateTime.MinValue ? "" : item.DocDate.Value.ToString("ddMMyy");
            p.FSNumDT = string.Format("{0}/{1}/{2}", item.CodeCustom, dat, item.DocNumber);
            if (!string.IsNullOrEmpty(item.GoodNumber) &&
                int.TryParse(item.GoodNumber, out int gn))
            {
                p.FSGoodyNum = gn;
            }
            p.TnvedCode = item.TnvedCode;
            // The same quantity is stored as both the write-off quantity and the write-off rate.
            p.QtyWriteOff = item.QuantityGoods;
            p.RateWriteOff = item.QuantityGoods;
            p.WeightWriteOff = item.NettoWeightQuantity;
            p.NettoPrevDT = item.NettoPrevDTWeightQuantity;
            p.CustomsCostPrevDT = item.CustomsCostPrevDT;
            if (!string.IsNullOrEmpty(item.QuantityGoodsUnitCode))
            {
                p.Unit = UnitOfWork.Catalogs.Unit.GetByCode(item.QuantityGoodsUnitCode);
            }
            // The FormatDt item count covers every good added so far, not just the current one.
            // With exactly one item in the document, its VIN and the identifier are copied. With
            // more items, they are copied from the last added item only when the current good had
            // a single G31 entry; otherwise both stay unset.
            if (document.FormatDt.Items.Count == 1)
            {
                p.VinCode = document.FormatDt.Items[0].VinCode;
                p.FSIdentifier = identifier;
            }
            else if (document.FormatDt.Items.Count > 1 && itemsCount == 1)
            {
                var last = document.FormatDt.Items.Last();
                p.VinCode = last.VinCode;
                p.FSIdentifier = identifier;
            }
        }

        /// <summary>
        /// Builds a new document from an XD3 file by the same steps as the Keden import. It also
        /// takes RegNum3 from the registration number, rejects declarations with total goods, and
        /// for each G40 entry also sets CalcInG47 and the written-off customs cost.
        /// </summary>
        public FSExpense LoadXD3File(string fileName, bool isAllowAssignArticleToFSIdentifier)
        {
            XD3Reader reader = new XD3Reader();
            reader.Load(fileName);
            FSExpense document = new FSExpense { DocHeader = new DocHeader(), FormatDt = new FormatDt{DocHeader = new DocHeader() }, 
            };
            document.DocHeader.FSExpenses.Add(document);

            document.IsHeld = false;
            XD3RegNum regNum = reader.GetRegNum();
            document.RegNum1 = regNum.TO;
            // The registration date, cut to midnight, becomes the event date unless it is
            // DateTime.MinValue.
            DateTime date = regNum.Date.Date;
            document.RegNum3 = regNum.Num;
            XD3Regime regime = reader.GetRegime();
            bool errDir = false;
            if (!string.IsNullOrEmpty(regime.DirectionName) && !string.IsNullOrEmpty(regime.RegimeCode))
            {
                GtdDirectionEnum dir = GtdDirectionEnum.Import;
                switch (regime.DirectionName)
                {
                    case "ИМ":
                        dir = GtdDirectionEnum.Import;
                        break;
                    case "ЭК":
                        dir = GtdDirectionEnum.Export;
                        break;
                    default:
                        errDir = true;
                        break;
                }
                if (!errDir && int.TryParse(regime.RegimeCode, out int regimeCode))
                {
                    document.FormatDt.GtdRegime = UnitOfWork.Catalogs.GtdRegime.FindRegime(dir, regimeCode);
                }
            }
            var goodys = reader.GetGoodys();
            if (goodys.Any(a => a.IsTotalGoody))
            {
                throw new Exception("Декларации со списками не поддерживаются");
            }
            // The check uses the previous procedure code G37_2. A good with an empty previous code
            // passes; any other value besides "77" or "78" rejects the whole file.
            if (goodys.Any(a => !string.IsNullOrEmpty(a.GetG37().G37_2) && a.GetG37().G37_2 != "77" && a.GetG37().G37_2 != "78"))
            {
                throw new Exception("Декларации, которые содержат товары с предшествующей процедурой, отличной от 77/78 не поддерживаются");
            }
            string[] payableSpecifics = new[] { "ВУ", "ОЧ", "ПУ", "ВВ", "ИУ", "ОП", "ТР", "РП", "УМ" };
            if (goodys.Count > 0)
            {
                document.PaymentCode = goodys.SelectMany(a => a.GetG47()).FirstOrDefault(a => payableSpecifics.Contains(a.PaymentCode))?.PaymentCode;
            }
            foreach (var goody in goodys)
            {
                var g33 = goody.GetG33();
                TnvedTree tn = this.UnitOfWork.Catalogs.TnvedTree.GetByCode(g33, regNum.Date.Date); 
                var g31 = goody.GetG31();
                var g37 = goody.GetG37();
                string tp = g37.G37_1 + g37.G37_2 + g37.G37_3;
                var g47 = goody.GetG47();
                decimal? sbor = SumPaymentAmount(g47, "1010", payableSpecifics);
                decimal? amountDuty = SumPaymentAmount(g47, "2010", payableSpecifics);
                decimal? amountAnt = SumPaymentAmount(g47, "2050", payableSpecifics);
                decimal? amountNds = SumPaymentAmount(g47, "5060", payableSpecifics);
                // The identifier is reset for each good and then overwritten by every group, so
                // the G40 items get the last group's identifier, or its goods marking when that is
                // blank and falling back is allowed.
                string identifier = "";
                var ggi = g31.GetGoodsGroupInformation();
                foreach (var grp in ggi)
                {
                    Product p = document.FormatDt.Items.Add();
                    p.KeyId = Guid.NewGuid();
                    p.ParentKeyId = null;
                    p.OrderNum = goody.GetGoodyNum();
                    p.TnvedTree = tn;
                    p.TnvedCode = g33;
                    p.Name = g31.GetCommercialName();
                    p.Procedure = tp;
                    p.ProductType = ProductType.InvoiceProduct;
                    p.VinCode = grp.GetVIN();
                    p.Sbor = sbor;
                    p.DutySum = amountDuty;
                    p.AntidempingSum = amountAnt;
                    p.NDSSum = amountNds;
                    identifier = grp.GetIdentifier();
                    if (isAllowAssignArticleToFSIdentifier)
                    {
                        if (identifier == null || identifier.Trim().Length == 0)
                        {
                            identifier = grp.GetGoodsMarking();
                        }
                    }
                }
                var g40 = goody.GetG40();
                foreach (var grp in g40)
                {
                    // Null G40 entries are skipped and add no item.
                    if (grp == null) continue;
                    Product p = document.Items.Add();
                    // Here DocDate is not nullable, so only DateTime.MinValue leaves the date part
                    // of FSNumDT empty.
                    var dat = grp.DocDate == DateTime.MinValue ? "" : grp.DocDate.ToString("ddMMyy");
                    p.FSNumDT = string.Format("{0}/{1}/{2}", grp.CodeCustom, dat, grp.DocNumber);
                    if (!string.IsNullOrEmpty(grp.GoodNumber) &&
                        int.TryParse(grp.GoodNumber, out int gn))
                    {
                        p.FSGoodyNum = gn;
                    }
                    p.TnvedCode = grp.TnvedCode;
                    p.QtyWriteOff = grp.QtyWriteOff;
                    p.RateWriteOff = grp.QtyWriteOff;
                    p.WeightWriteOff = grp.NetWeightQuantity;
                    p.NettoPrevDT = grp.NettoPrevDT;
                    // The calculable flag is stored as 1 or 0.
                    p.CalcInG47 = grp.IsCalculatable ? 1 : 0;
                    p.CustomsCostPrevDT = grp.CustomsCostPrevDT;
                    p.CustomsCostWriteOff = grp.CustomsCostWriteOff;
                    if (!string.IsNullOrEmpty(grp.Unit))
                    {
                        p.Unit = UnitOfWork.Catalogs.Unit.GetByCode(grp.Unit);
                    }
                    // Same VIN and identifier rule as the Keden import, with the good's group
                    // count as the single-entry test.
                    if (document.FormatDt.Items.Count == 1)
                    {
                        p.VinCode = document.FormatDt.Items[0].VinCode;
                        p.FSIdentifier = identifier;
                    }
                    else if (document.FormatDt.Items.Count > 1 && ggi.Count == 1)
                    {
                        var last = document.FormatDt.Items.Last();
                        p.VinCode = last.VinCode;
                        p.FSIdentifier = identifier;
                    }
                }
            }

            this.PrepareDocument(document);
            document.DocHeader.User = this.UnitOfWork.Session.UserManager.CurrentUser;
            document.DocHeader.EventDate = date == DateTime.MinValue ? DateTime.Now : date;
            foreach (var p in document.DocHeader.Products)
            {
                p.DocHeader = document.DocHeader;
                this.PrepareProduct(p);
                p.State = PersistentState.Added;
            }
            this.formatDtRepo.AfterLoadXml(document.FormatDt);
            document.DocHeader.State = PersistentState.Added;
            document.State = PersistentState.Added;
            var maxOrderView = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1: 1;
            document.Items.SetOrderView(maxOrderView);
            return document;
        }

        /// <summary>
        /// Counts held documents whose RegNum3 contains "резерв" and whose header falls on the
        /// given day. The held and RegNum3 filters run in the database; the day filter runs in
        /// memory over every matching document of all dates. Both sides are cut to midnight, so the
        /// time of day does not matter here, unlike in DocumentExists.
        /// </summary>
        public int CountReservedDocuments(DateTime date)
        {
            date = date.Date;
            IEnumerable<FSExpense> reservedDocuments = this.GetAll().Include(x => x.DocHeader).Where(x => x.IsHeld == true && x.RegNum3 != null && x.RegNum3.Contains("резерв")).ToList().Where(x => x.DocHeader != null && x.DocHeader.EventDate.Date == date);
            return reservedDocuments.Count();
        }
    }
}
