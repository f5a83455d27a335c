/*
 * Reads, prepares and imports customs receipt documents (CSReceipt) on top of the generic
 * repository. Database reads go through GetDocuments, GetDocumentById or LoadDocument. These
 * attach the header author from a user list cached at construction, resolve catalog references
 * through UnitOfWork.Catalogs, load the header's products and finally mark the entities Unchanged.
 * Imports go through LoadXml, which reads the repository's own XML through Serializer, or
 * LoadXD3FileV2, which reads a declaration file through XD3Reader. Both imports build a fresh
 * document and header, run every product through PrepareProduct and mark everything Added.
 * SaveFile is the write side of the same Serializer format that LoadFile reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Xml.Linq;
using DALRETRO.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.XD3;
using Sector.Registry;
using ILogger = Sector.Registry.ILogger;

namespace DALRETRO.Domain.Repository.Internal
{
    public class CSReceiptRepository : GenericRepository<CSReceipt>, ICSReceiptRepository
    {
        /// <summary>
        /// Snapshot of all users, matched by ID against DocHeader.AuthorId when documents are
        /// prepared.
        /// </summary>
        private readonly List<User> usersRepo;
        private readonly IGenericRepository<Product> productsRepo;
        private readonly IGenericRepository<DocHeader> docHeaderRepo;

        public CSReceiptRepository(UnitOfWork unitOfWork) : base(unitOfWork)
        {
            // Loaded once with ToList, so a user added after this repository is built is not found
            // and the header's User stays null.
            usersRepo = new GenericRepository<User>(unitOfWork).GetAll().ToList();
            productsRepo = new GenericRepository<Product>(unitOfWork);
            docHeaderRepo = new GenericRepository<DocHeader>(unitOfWork);
        }

        /// <summary>
        /// Eager-loads each DocHeader so the ordering and PrepareDocument can use it; results are
        /// sorted by event date, then by header number.
        /// </summary>
        public ICollection<CSReceipt> GetDocuments()
        {
            var query = GetAll()
                    .Include(item => item.DocHeader)
                    .OrderBy(d => d.DocHeader.EventDate)
                    .ThenBy(d => d.DocHeader.Number);

            return PrepareDocuments(query);
        }

        /// <summary>
        /// The predicate filters before the same date-then-number ordering, and the results are
        /// prepared exactly like the unfiltered overload.
        /// </summary>
        public ICollection<CSReceipt> GetDocuments(System.Linq.Expressions.Expression<Func<CSReceipt, bool>> predicate)
        {
            var query = GetAll()
                    .Include(item => item.DocHeader)
                    .Where(predicate)
                    .OrderBy(d => d.DocHeader.EventDate)
                    .ThenBy(d => d.DocHeader.Number);

            return PrepareDocuments(query);
        }

        /// <summary>
        /// Runs the query once with ToList and skips null entries. Every returned document has its
        /// references resolved and is marked Unchanged, but Items are not loaded here.
        /// </summary>
        private ICollection<CSReceipt> PrepareDocuments(IEnumerable<CSReceipt> query)
        {
            ObservableCollection<CSReceipt> res = new ObservableCollection<CSReceipt>();
            foreach (var doc in query.ToList())
            {
                if (doc == null)
                    continue;
                this.PrepareDocument(doc);
                res.Add(doc);
            }

            return res;
        }


        /// <summary>
        /// Each optional reference is resolved only when its id is set, so a document with no
        /// FreeStoreID or CurrencyID keeps whatever FreeStore or Currency it already had. States
        /// are set after the assignments above.
        /// </summary>
        private void PrepareDocument(CSReceipt document)
        {
            if (document.DocHeader != null)
            {
                document.DocHeader.User = this.usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
                document.DocHeader.State = PersistentState.Unchanged;
            }

            if (document.FreeStoreID != null)
            {
                document.FreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID(document.FreeStoreID.Value);
            }

            if (document.CurrencyID != null)
            {
                document.Currency = UnitOfWork.Catalogs.Currency.GetById(document.CurrencyID);
            }

            document.State = PersistentState.Unchanged;
        }

        /// <summary>
        /// Returns null when no document has this id. Otherwise it resolves the author and free
        /// store, loads the products, and folds the document-level limit date into the items before
        /// marking the document Unchanged.
        /// </summary>
        public CSReceipt GetDocumentById(Guid id)
        {
            var document = GetAll(e => e.ID == id)
                .Include(item => item.DocHeader)
                .Select(e => e)
                .FirstOrDefault();

            if (document == null)
            {
                return null;
            }

            if (document.DocHeader != null)
            {
                // When the author id matches no loaded user, User is left null, as in the list path.
                document.DocHeader.User = this.usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
            }

            if (document.FreeStoreID != null)
            {
                document.FreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID(document.FreeStoreID.Value);
            }

            // Uses the default isNew = true, so products are fetched and prepared but Items is
            // neither cleared nor appended to.
            LoadProducts(document);

            this.ConvertLimitDate(document);

            if(document.DocHeader != null)
                document.DocHeader.State = PersistentState.Unchanged;
            document.State = PersistentState.Unchanged;

            return document;
        }

        /// <summary>
        /// Refreshes an already loaded document. It passes isNew = false, so Items is cleared and
        /// refilled from the database. DocHeader must be non-null, since its State is set without a
        /// check.
        /// </summary>
        public CSReceipt LoadDocument(CSReceipt document)
        {
            if (document == null)
            {
                return null;
            }

            this.LoadProducts(document, false);

            this.ConvertLimitDate(document);

            document.DocHeader.State = PersistentState.Unchanged;
            document.State = PersistentState.Unchanged;

            return document;
        }

        /// <summary>
        /// Moves a document-level LimitDate onto the items only when no item has its own
        /// CSLimitDate. All() is true for an empty Items, so LimitDate is cleared even when there
        /// are no items. If any item already has a date, nothing changes.
        /// </summary>
        private void ConvertLimitDate(CSReceipt document)
        {
            var group = document.LimitDate;
            if(group == null)
                return;

            if(document.Items.All(c => c.CSLimitDate == null))
            {
                foreach(var item in document.Items)
                {
                    item.CSLimitDate = document.LimitDate.Value;
                    item.State = PersistentState.Unchanged;
                }

                document.LimitDate = null;
            }
        }

        /// <summary>
        /// Products are matched by DocumentId against the document's HeaderId and walked in
        /// ascending OrderView. Each one gets the document's header and is prepared. When isNew is
        /// false they are also appended to the cleared Items.
        /// </summary>
        private void LoadProducts(CSReceipt document, bool isNew = true)
        {
            int orderView = 0;
            var queryProduct = productsRepo.GetAll(p => p.DocumentId == document.HeaderId).OrderBy(p => p.OrderView);

            if (!isNew)
                document.Items.Clear();
            foreach (var product in queryProduct.ToList())
            {
                product.DocHeader = document.DocHeader;
                PrepareProduct(product);
                if (!isNew)
                    document.Items.Add(product);
                orderView = product.OrderView;
            }

            // The loop leaves orderView at the last, and therefore largest, OrderView. For
            // products at 1, 2 and 5 this gives 6; with no products it gives 1.
            orderView++;
            document.Items.SetOrderView(orderView);
        }

        /// <summary>
        /// DocHeader must already be set, because its EventDate is the date used for the tariff and
        /// dop-code lookups.
        /// </summary>
        private void PrepareProduct(Product p)
        {
            var date = p.DocHeader.EventDate.Date;
            // DopCode is captured first and written back after TnvedTree is assigned, so after
            // this block it holds the value read on entry.
            var tworDopCode = p.DopCode;

            if (p.TnvedCode != null && p.TnvedCode.Trim().Length > 0)
            {
                p.TnvedTree = UnitOfWork.Catalogs.TnvedTree.GetByCode(p.TnvedCode, date);
                p.DopCode = tworDopCode;
            }

            // The dop code is looked up only when a tariff node was found and the code is
            // non-blank.
            if (p.TnvedTree != null && p.DopCode != null && p.DopCode.Trim().Length > 0)
            {
                p.TnvedDopCode = p.TnvedTree.FindDopCode(date, p.DopCode);
            }

            if (p.UnitId.HasValue)
                p.TnvedUnit = UnitOfWork.Catalogs.Unit.GetById(p.UnitId);
            if (p.QtyTranspUnitId.HasValue)
                p.Unit = UnitOfWork.Catalogs.Unit.GetById(p.QtyTranspUnitId);
            if (p.PackingViewId.HasValue)
                p.PackingView = UnitOfWork.Catalogs.PackingView.GetById(p.PackingViewId);
            if (p.OriginCountryId.HasValue)
                p.Country = UnitOfWork.Catalogs.Country.GetById(p.OriginCountryId);

            if (p.Netto != null)
            {
                var netto = p.Netto.Value.Normalize();
                p.Netto = null;
                p.Netto = netto;
            }
            if (p.QtyTransp != null)
            {
                var qty = p.QtyTransp.Value.Normalize();
                p.QtyTransp = null;
                p.QtyTransp = qty;
            }
            if (p.CustomsCost != null)
            {
                var cost = p.CustomsCost.Value.Normalize();
                p.CustomsCost = null;
                p.CustomsCost = cost;
            }
            // Prepared products are marked Unchanged here; the import paths set Added afterwards.
            p.State = PersistentState.Unchanged;
        }

        /// <summary>
        /// Writes the Serializer's XML form; XDocument.Save replaces an existing file of that name.
        /// </summary>
        public void SaveFile(CSReceipt document, string fileName)
        {
            var xml = Serializer.Serialize(document);

            xml.Save(fileName);
        }

        public CSReceipt LoadFile(string fileName)
        {
            var xmlDoc = XDocument.Load(fileName);
            return LoadXml(xmlDoc);
        }

        /// <summary>
        /// Builds a new, unsaved document from XML. Whatever author and event date the XML carries
        /// are replaced by the current user and the current time.
        /// </summary>
        public CSReceipt LoadXml(XDocument doc)
        {
            var res = new CSReceipt()
            {
                DocHeader = new DocHeader()
            };

            // The document is added to its header's CSReceipts before Deserialize runs, so the
            // serializer fills an already linked pair.
            res.DocHeader.CSReceipts.Add(res);

            Serializer.Deserialize(res, doc);

            res.IsHeld = false;

            // PrepareDocument marks the document and header Unchanged, but both are set to Added
            // further down.
            PrepareDocument(res);

            res.DocHeader.User = UnitOfWork.Session.UserManager.CurrentUser;
            res.DocHeader.EventDate = DateTime.Now;

            foreach (var p in res.DocHeader.Products)
            {
                p.DocHeader = res.DocHeader;
                PrepareProduct(p);

                p.State = PersistentState.Added;
            }

            res.DocHeader.State = PersistentState.Added;
            res.State = PersistentState.Added;

            // Next free position after the highest imported OrderView: products at 3 and 7 give 8,
            // and no products give 1.
            int orderView = res.DocHeader.Products.Count > 0 ? res.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
            res.Items.SetOrderView(orderView);

            return res;
        }

        /// <summary>
        /// Because the error flag is true, any call to this method fails to compile; at run time
        /// the body only throws NotSupportedException.
        /// </summary>
        [Obsolete("LoadXD3File не поддерживает структуру parent/child. Используйте LoadXD3FileV2.", true)]
        public CSReceipt LoadXD3File(string fileName)
        {
            throw new NotSupportedException("Старый загрузчик прихода ТС больше не поддерживается. Используйте LoadXD3FileV2.");
        }

        /// <summary>
        /// Accepts only a regime with direction ИМ and code 70 and no total (list) goods, throwing
        /// otherwise. Each good becomes a SimpleProduct parent with one InvoiceProduct child per
        /// graph 31.1 group entry, linked through ParentKeyId. isAllowAssignEngineIdToFSIdentifier
        /// controls whether engine ids fill FSIdentifier for vehicle goods.
        /// </summary>
        public CSReceipt LoadXD3FileV2(string fileName, bool isAllowAssignEngineIdToFSIdentifier)
        {
            XD3Reader reader = new XD3Reader();
            reader.Load(fileName);
            CSReceipt doc = new CSReceipt();
            doc.DocHeader = new DocHeader();

            XD3RegNum regnum = reader.GetRegNum();
            doc.RegNum1 = regnum.TO;
            // Only the date part of the registration date is kept; it is also the date for every
            // tariff and country lookup below.
            doc.DocHeader.EventDate = regnum.Date.Date;
            doc.RegNum3 = regnum.Num;
            XD3Regime regime = reader.GetRegime();
            if (regime.DirectionName == null || regime.RegimeCode == null)
            {
                throw new Exception("Процедура не заполнена.");
            }
            // The direction is trimmed and compared case-insensitively, while the regime code must
            // equal 70 exactly after trimming.
            if (String.Compare(regime.DirectionName.Trim(), "ИМ", true) != 0 || regime.RegimeCode.Trim() != "70")
            {
                throw new Exception("Процедура " + regime.DirectionName + "-" + regime.RegimeCode + " не поддерживается. Можно загружать только ИМ-70.");
            }
            List<XD3Goody> goodys = reader.GetGoodys();

            if (goodys.Any(a => a.IsTotalGoody))
            {
                throw new Exception("Декларации со списками не поддерживаются");
            }

            doc.Consignor = reader.GetG2Name();
            string CurrencyG22 = reader.GetCurrencyG22();
            if (!String.IsNullOrEmpty(CurrencyG22))
            {
                doc.Currency = UnitOfWork.Catalogs.Currency.GetByAlpha3Code(CurrencyG22);
            }

            // Container numbers are gathered across all goods and joined onto the document after
            // the loop.
            List<string> conteiners = new List<string>();
            bool first = true;
            foreach (XD3Goody goody in goodys)
            {
                XD3G31 doc31 = goody.GetG31();
                List<XD3G44Item> lstDocs = goody.GetG44();
                XD3G37 doc37 = goody.GetG37();

                string goodName = doc31.GetCommercialName();
                List<XD3GoodGroupInformation> inf31s = doc31.GetGoodsGroupInformation();
                XD3GoodsPacking packing31 = doc31.GetGoodsPacking();
                string regNoOIS = doc31.GetRegNoOIS();
                int? goodyNum = goody.GetGoodyNum();
                XD3G41 g41 = goody.GetG41();
                decimal? G41_count = g41.GetG41Count();
                String G41_unitCode = g41.GetUnitCode();


                string tnvedCode = goody.GetG33();
                TnvedTree tnved = UnitOfWork.Catalogs.TnvedTree.GetByCode(tnvedCode, regnum.Date.Date);

                // One good with no 31.1 entries aborts the whole import, so nothing is returned
                // for the file.
                if(inf31s.Count == 0)
                {
                    throw new Exception(string.Format("На товаре №{0} в графе 31.1 нет записей.", goodyNum));
                }

                Product p = doc.Items.Add();
                p.ProductType = ProductType.SimpleProduct;
                p.KeyId = Guid.NewGuid();
                p.FSGoodyNum = goodyNum;
                p.Brutto = goody.GetBrutto();
                p.Netto = goody.GetNetto();
                p.InvoiceCost = goody.GetInvoiceCost();
                p.Name = goodName;
                p.PackCount = packing31.GetPackageQuantity();
                p.TnvedTree = tnved;
                p.TnvedCode = tnvedCode;
                // A missing G41 count becomes zero here and is replaced below by the sum of the
                // child quantities.
                p.QtyTransp = G41_count.HasValue ? G41_count.Value : Decimal.Zero;
                if (!String.IsNullOrEmpty(G41_unitCode))
                {
                    p.Unit = UnitOfWork.Catalogs.Unit.GetByCode(G41_unitCode.Trim());
                }
                var packinfs = packing31.GetPackingInformationList();
                if (packinfs.Count > 0)
                {
                    // Only the first packing entry's code is used to look up the packing view.
                    string packingCode = packinfs[0].GetPackageCodeType();
                    if (!String.IsNullOrEmpty(packingCode))
                    {
                        p.PackingView = UnitOfWork.Catalogs.PackingView.GetByCode(packingCode);
                    }
                }
                var containers = doc31.GetContainers().GetContainerInfo();
                // Numbers are trimmed, blanks are skipped and duplicates are dropped, keeping
                // first-seen order across goods.
                foreach (XD3ContainerInfo cInfo in containers)
                {
                    string cNum = cInfo.ContainerNumber;
                    if (cNum != null)
                        cNum = cNum.Trim();
                    if (String.IsNullOrEmpty(cNum))
                        continue;
                    if (!conteiners.Contains(cNum))
                        conteiners.Add(cNum);
                }

                string mnrAstana = goody.GetRestrictionSign_astana1();
                // Semicolons become commas, so "a;b" is stored as "a,b".
                if (!String.IsNullOrEmpty(mnrAstana) && mnrAstana.Contains(';'))
                {
                    mnrAstana = mnrAstana.Replace(';', ',');
                }
                p.MnrAstana = mnrAstana;
                p.RegNoOIS = regNoOIS;
                string acode = goody.GetG34().GetCode();
                if (!String.IsNullOrEmpty(acode))
                {
                    p.Country = UnitOfWork.Catalogs.Country.GetByAlpha2Code(regnum.Date.Date, acode);
                }

                // PrevProcedureCode comes from the first good only and then decides the limit-date
                // rule for every good.
                if (first)
                {
                    doc.PrevProcedureCode = doc37.G37_2;
                    first = false;
                }

                if (doc.PrevProcedureCode == "70")
                {
                    // When the previous procedure is 70, the limit date comes from the G44
                    // document with code 10042, if one is present. Otherwise CSLimitDate is left
                    // unset.
                    var doc_ca = lstDocs.FirstOrDefault(x => x.DocumentCode == "10042");
                    if (doc_ca != null)
                    {
                        p.CSLimitDate = doc_ca.TemporaryImportDate;
                    }

                    List<XD3G40Item> g40 = goody.GetG40();
                    if (g40.Count > 0)
                    {
                        // Builds customs code, date as ddMMyy and number, upper-cased; code " 12 "
                        // and number "x9" give "12/<ddMMyy>/X9". Only the first G40 entry is used.
                        p.G40NumDT = String.Format("{0}/{1:ddMMyy}/{2}", g40[0].CodeCustom.Trim(), g40[0].DocDate, g40[0].DocNumber.Trim()).ToUpper();
                    }
                }
                else
                {
                    // The limit date is three years after the event date, minus one day, so an
                    // event on 15 March yields 14 March three years later.
                    p.CSLimitDate = doc.DocHeader.EventDate.Date.AddYears(3).AddDays(-1);
                }
                decimal g41Total = 0;
                Unit unit = null;
                XD3G44Item contrDoc = lstDocs.FirstOrDefault(x => x.DocumentCode == "03011");
                XD3G44Item invoiceDoc = lstDocs.FirstOrDefault(x => x.DocumentCode == "04021");
                // Each child copies the parent's tariff, goods number and, where the parent has
                // them, country, limit date, G40 number, restriction sign, packing view and OIS
                // number. The contract and invoice come from the G44 documents with codes 03011
                // and 04021.
                foreach (XD3GoodGroupInformation inf31 in inf31s)
                {
                    Product t = doc.Items.Add();
                    t.KeyId = Guid.NewGuid();
                    t.ParentKeyId = p.KeyId;
                    t.FSGoodyNum = goodyNum;
                    t.ProductType = ProductType.InvoiceProduct;
                    t.Name = inf31.GetName();
                    // A name of just ":" stands for the parent's commercial name and is replaced
                    // by it.
                    if (t.Name != null && t.Name.Trim() == ":")
                    {
                        t.Name = goodName;
                    }
                    t.ArticleDT = inf31.GetGoodsMarking();

                    t.QtyTransp = inf31.GetQuantity();
                    // Running total of child quantities, used when the G41 count is zero.
                    g41Total = g41Total + t.QtyTransp.Value;
                    t.TnvedTree = tnved;
                    t.TnvedCode = tnvedCode;
                    t.Brand = inf31.GetGoodsMark();
                    var origCost = inf31.GetOriginalInvoiceCost();
                    // A zero original cost leaves InvoiceCost unassigned.
                    if (origCost != Decimal.Zero)
                        t.InvoiceCost = origCost;
                    t.Manufacturer = inf31.GetManufacturer();
                    // The parent takes the manufacturer of the first child reached while its own
                    // is still empty.
                    if (String.IsNullOrEmpty(p.Manufacturer))
                        p.Manufacturer = t.Manufacturer;
                    string identifier = inf31.GetIdentifier(); //FSIdentifier

                    // FSIdentifier comes from the explicit identifier when it is non-blank. For
                    // vehicle goods it falls back to the engine id, only when that is allowed, and
                    // otherwise stays unset. For other goods it falls back to the goods marking.
                    if (identifier != null && identifier.Trim().Length > 0)
                        t.FSIdentifier = identifier;

                    else if (doc31.IsAuto())
                    {
                        if (isAllowAssignEngineIdToFSIdentifier)
                        {
                            t.FSIdentifier = inf31.GetEngineId();
                        }
                    }
                    else
                        t.FSIdentifier = inf31.GetGoodsMarking();

                    XD3Unit xUnit = inf31.GetUnit();
                    if (!String.IsNullOrEmpty(xUnit.Code))
                    {
                        t.Unit = UnitOfWork.Catalogs.Unit.GetByCode(xUnit.Code.Trim());
                    }

                    // Remembers the first resolved child unit as a fallback for the parent.
                    if (unit == null && t.Unit != null)
                        unit = t.Unit;

                    if (p.Country != null)
                        t.Country = p.Country;

                    // DateTime.MinValue is treated like no date and is not copied.
                    if (p.CSLimitDate != null && p.CSLimitDate != DateTime.MinValue)
                        t.CSLimitDate = p.CSLimitDate;

                    if (!String.IsNullOrEmpty(p.G40NumDT))
                        t.G40NumDT = p.G40NumDT;

                    if (!String.IsNullOrEmpty(p.MnrAstana))
                        t.MnrAstana = p.MnrAstana;

                    if (p.PackingView != null)
                        t.PackingView = p.PackingView;


                    if (!String.IsNullOrEmpty(p.RegNoOIS))
                        t.RegNoOIS = p.RegNoOIS;

                    t.PackCount = p.PackCount;

                    if (contrDoc != null)
                    {
                        t.G44ContractName = contrDoc.DocumentNum;
                        t.G44ContractDate = contrDoc.DocumentDate;
                    }
                    if (invoiceDoc != null)
                    {
                        t.G44InvoiceName = invoiceDoc.DocumentNum;
                        t.G44InvoiceDate = invoiceDoc.DocumentDate;
                    }
                }

                // Value is safe here because QtyTransp was set to a non-null value above.
                if (p.QtyTransp.Value == Decimal.Zero)
                    p.QtyTransp = g41Total;

                if (p.Unit == null && unit != null)
                    p.Unit = unit;

            }

            // Joined with ", " and cut to the first 500 characters.
            if (conteiners.Count > 0)
            {
                doc.ConteinerNumber = String.Join(", ", conteiners);
                if (doc.ConteinerNumber.Length > 500)
                {
                    doc.ConteinerNumber = doc.ConteinerNumber.Substring(0, 500);
                }
            }

            // Unlike LoadXml, the event date is kept from the registration number, and only the
            // author is set to the current user.
            doc.DocHeader.User = UnitOfWork.Session.UserManager.CurrentUser;

            // Every product reachable through the header is prepared again from its ids and marked
            // Added along with the header and document.
            foreach (var p in doc.DocHeader.Products)
            {
                p.DocHeader = doc.DocHeader;
                PrepareProduct(p);

                p.State = PersistentState.Added;
            }

            doc.DocHeader.State = PersistentState.Added;
            doc.State = PersistentState.Added;

            // Same next-position rule as in LoadXml: the highest OrderView plus one, or 1 when
            // there are no products.
            int orderView = doc.DocHeader.Products.Count > 0 ? doc.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
            doc.Items.SetOrderView(orderView);

            return doc;
        }

    }
}
