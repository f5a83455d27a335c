/*
 * Loads, builds and checks FSReceipt documents with their header and product rows, all through one
 * shared UnitOfWork whose catalogs resolve users, free stores, currencies, TnvedTree nodes, units
 * and countries. GetDocuments and GetDocumentById eager-load DocHeader, attach these catalog
 * objects and then mark the receipt Unchanged, while GetDocumentByIdForXD3Merge loads untracked
 * rows without catalog lookups. LoadXml, LoadKedenFormatXml and LoadXD3File each build a fresh
 * receipt, run PrepareProduct on every product and mark the graph Added; the last two create a
 * parent SimpleProduct per declared goody with InvoiceProduct children linked by ParentKeyId.
 * Product loading and every import end by passing one past the highest OrderView to
 * Items.SetOrderView. DocumentExists looks for a non-deleted receipt by the same registration
 * number parts that LoadXD3File fills.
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
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.XD3;
using DALRETRO.Domain.XMLKeden;

namespace DALRETRO.Domain.Repository.Internal
{
    public class FSReceiptRepository : GenericRepository<FSReceipt>, IFSReceiptRepository
    {

        /// <summary>
        /// Cache of every user, filled on first use of UsersRepo and kept for the life of this
        /// repository; users added after that are not in it.
        /// </summary>
        private List<DALRETRO.Domain.Models.Authorize.User> usersRepo;
        private List<DALRETRO.Domain.Models.Authorize.User> UsersRepo
        {
            get
            {
                // Loads all users in one query the first time and reuses the list for every later
                // document, so author lookups run no further queries.
                if (this.usersRepo == null)
                {
                    usersRepo = new GenericRepository<DALRETRO.Domain.Models.Authorize.User>(UnitOfWork)
                        .GetAll()
                        .ToList();
                }
                return usersRepo;
            }
        }

        #region ctor
        /// <summary>
        /// Both helper repositories share the caller's UnitOfWork, so the products and headers they
        /// load come from the same unit of work as the receipts.
        /// </summary>
        public FSReceiptRepository(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
            this.productsRepo = new GenericRepository<Product>(unitOfWork);
            this.docHeaderRepo = new GenericRepository<DocHeader>(unitOfWork);
        }

        private readonly IGenericRepository<Product> productsRepo;
        private readonly IGenericRepository<DocHeader> docHeaderRepo;
        #endregion

        #region IFSReceiptRepository Members

        #region GetDocuments
        /// <summary>
        /// Returns every receipt with its DocHeader eager-loaded, sorted by header EventDate and
        /// then by header Number, each prepared by PrepareDocuments; products are not loaded.
        /// </summary>
        public ICollection<FSReceipt> GetDocuments()
        {
            var query = GetAll()
                .Include(d => d.DocHeader)
                .OrderBy(d => d.DocHeader.EventDate)
                .ThenBy(d => d.DocHeader.Number);

            return PrepareDocuments(query);
        }

        /// <summary>
        /// Same as the parameterless overload, but the predicate is an expression tree applied in
        /// the query before sorting rather than in memory; DocumentExists relies on this overload.
        /// </summary>
        public ICollection<FSReceipt> GetDocuments(System.Linq.Expressions.Expression<Func<FSReceipt, bool>> predicate)
        {
            var query = GetAll()
                .Include(d => d.DocHeader)
                .Where(predicate)
                .OrderBy(d => d.DocHeader.EventDate)
                .ThenBy(d => d.DocHeader.Number);

            return PrepareDocuments(query);
        }

        /// <summary>
        /// Runs the query once via ToList, skips null rows, prepares each receipt and returns them
        /// in query order in an ObservableCollection; an empty result gives an empty collection,
        /// never null.
        /// </summary>
        private ICollection<FSReceipt> PrepareDocuments(IEnumerable<FSReceipt> query)
        {
            var collection = new ObservableCollection<FSReceipt>();

            foreach (var item in query.ToList())
            {
                if (item != null)
                {
                    PrepareDocument(item);
                    collection.Add(item);
                }
            }

            return collection;
        }

        /// <summary>
        /// Attaches the author from the cached users by AuthorId (null when no user matches), and
        /// the FreeStore and Currency from the catalogs when their IDs are set, then marks header
        /// and receipt Unchanged after these assignments.
        /// </summary>
        private void PrepareDocument(FSReceipt document)
        {
            if (document.DocHeader != null)
            {
                document.DocHeader.User = this.UsersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
                document.DocHeader.State = PersistentState.Unchanged;
            }

            if (document.FreeStoreID != null)
                document.FreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID((Guid)document.FreeStoreID);

            if (document.CurrencyID != null)
                document.Currency = UnitOfWork.Catalogs.Currency.GetById(document.CurrencyID);

            document.State = PersistentState.Unchanged;
        }
        #endregion

        #region GetDocumentById
        /// <summary>
        /// Loads one receipt by ID with its header, the same catalog objects as PrepareDocument,
        /// and its products; returns null when no receipt has that ID.
        /// </summary>
        public FSReceipt GetDocumentById(Guid id)
        {
            var query = this.GetAll(e => e.ID == id)
                .Include(e => e.DocHeader)
                .Select(e => e);


            var document = query.FirstOrDefault();

            if (document == null)
                return null;

            if (document.DocHeader != null)
            {
                // As in PrepareDocument, User stays null if the author is not among the cached
                // users.
                document.DocHeader.User = this.UsersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
            }

            if (document.FreeStoreID != null)
                document.FreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID((Guid)document.FreeStoreID);

            if (document.CurrencyID != null)
                document.Currency = UnitOfWork.Catalogs.Currency.GetById(document.CurrencyID);

            // Called with isNew left true, so products are prepared but Items is not cleared or
            // refilled here; Items still gets its next OrderView.
            LoadProducts(document);

            if (document.DocHeader != null)
                document.DocHeader.State = PersistentState.Unchanged;

            document.State = PersistentState.Unchanged;

            return document;
        }

        /// <summary>
        /// Loads a receipt and its products with AsNoTracking, so the context does not track them.
        /// Unlike GetDocumentById it attaches no user, free store or currency, and puts the
        /// products into DocHeader.Products without preparing them.
        /// </summary>
        public FSReceipt GetDocumentByIdForXD3Merge(Guid id)
        {
            var query = this.GetAll(e => e.ID == id)
                .AsNoTracking()
                .Include(e => e.DocHeader)
                .Select(e => e);


            var document = query.FirstOrDefault();

            if (document == null)
                return null;

            LoadProductsForXD3Merge(document);

            if (document.DocHeader != null)
                document.DocHeader.State = PersistentState.Unchanged;

            document.State = PersistentState.Unchanged;

            return document;
        }

        /// <summary>
        /// Reloads the products of a receipt the caller already holds: Items is cleared and
        /// refilled in OrderView order. A null document returns null; otherwise DocHeader must be
        /// set, as it is dereferenced below.
        /// </summary>
        public FSReceipt LoadDocument(FSReceipt document)
        {
            if (document == null)
                return null;

            LoadProducts(document, false);

            document.DocHeader.State = PersistentState.Unchanged;
            document.State = PersistentState.Unchanged;

            return document;
        }

        /// <summary>
        /// Queries the products whose DocumentId equals the receipt's HeaderId, ascending by
        /// OrderView, links each to the receipt's header and prepares it. With isNew false, Items
        /// is cleared first and filled with the loaded products; with isNew true, Items keeps its
        /// contents. DocHeader must be non-null whenever a product exists, since PrepareProduct
        /// reads its EventDate.
        /// </summary>
        private void LoadProducts(FSReceipt document, bool isNew = true)
        {
            int maxOrder = 0;

            var productsQuery = productsRepo
                .GetAll(p => p.DocumentId == document.HeaderId)
                .OrderBy(p => p.OrderView);

            if (!isNew)
                document.Items.Clear();

            foreach (var doc in productsQuery.ToList())
            {
                doc.DocHeader = document.DocHeader;
                this.PrepareProduct(doc);

                if (!isNew)
                    document.Items.Add(doc);

                // Rows come sorted ascending, so the last OrderView seen is the largest; e.g. 1,
                // 2, 5 leaves 5 and SetOrderView gets 6, and no products give 1.
                maxOrder = doc.OrderView;
            }

            maxOrder++;
            document.Items.SetOrderView(maxOrder);
        }

        /// <summary>
        /// Merge variant of LoadProducts: returns at once without a header, otherwise clears
        /// DocHeader.Products and refills it with untracked rows marked Unchanged, skipping
        /// PrepareProduct so no catalog objects are attached.
        /// </summary>
        private void LoadProductsForXD3Merge(FSReceipt document)
        {
            if (document.DocHeader == null)
                return;

            int maxOrder = 0;
            document.DocHeader.Products.Clear();

            var productsQuery = productsRepo
                .GetAll(p => p.DocumentId == document.HeaderId)
                .AsNoTracking()
                .OrderBy(p => p.OrderView);
                                   

            foreach (var doc in productsQuery.ToList())
            {
                doc.DocHeader = document.DocHeader;
                document.DocHeader.Products.Add(doc);
                doc.State = PersistentState.Unchanged;
                maxOrder = doc.OrderView;
            }

            maxOrder++;
            document.Items.SetOrderView(maxOrder);
        }

        /// <summary>
        /// Resolves catalog objects for one product as of the date part of its header's EventDate:
        /// the TnvedTree node from TnvedCode, the TnvedDopCode within that node, TnvedUnit from
        /// UnitId, Unit from QtyTranspUnitId and Country from OriginCountryId. It then normalizes
        /// the three decimal amounts and marks the product Unchanged. DocHeader must be set first;
        /// blank TnvedCode or DopCode are skipped.
        /// </summary>
        private void PrepareProduct(Product p)
        {
            var date = p.DocHeader.EventDate.Date;
            // DopCode is captured before TnvedTree is assigned and written back right after, so
            // whatever that assignment does to DopCode is undone before FindDopCode reads it.
            var oldDopCode = p.DopCode;

            if (p.TnvedCode != null && p.TnvedCode.Trim().Length > 0)
            {
                p.TnvedTree = UnitOfWork.Catalogs.TnvedTree.GetByCode(p.TnvedCode, date);
                p.DopCode = oldDopCode; //нельзя убирать!
            }

            // TnvedTree may come from the lookup above or already be on the product when TnvedCode
            // is blank, so the extra code is looked up in either case.
            if (p.TnvedTree != null && p.DopCode != null && p.DopCode.Trim().Length > 0)
            {
                p.TnvedDopCode = p.TnvedTree.FindDopCode(date, p.DopCode);
            }

            if (p.UnitId != null)
                p.TnvedUnit = UnitOfWork.Catalogs.Unit.GetById(p.UnitId);

            if (p.QtyTranspUnitId != null)
                p.Unit = UnitOfWork.Catalogs.Unit.GetById(p.QtyTranspUnitId);

            if (p.OriginCountryId != null)
                p.Country = UnitOfWork.Catalogs.Country.GetById(p.OriginCountryId);

            if (p.Netto != null)
                p.Netto = p.Netto.Value.Normalize();

            if (p.QtyTransp != null)
                p.QtyTransp = p.QtyTransp.Value.Normalize();

            if (p.CustomsCost != null)
                p.CustomsCost = p.CustomsCost.Value.Normalize();

            // The import paths overwrite this with Added after the call.
            p.State = PersistentState.Unchanged;
        }

        #endregion

        #region SaveFile, LoadFile, LoadXml
        /// <summary>
        /// Writes the receipt's own XML serialization to fileName; LoadFile and LoadXml read that
        /// form back.
        /// </summary>
        public void SaveFile(FSReceipt document, string fileName)
        {
            var doc = document.Serialize();
            doc.Save(fileName);
        }

        public FSReceipt LoadFile(string fileName)
        {
            var doc = XDocument.Load(fileName);
            return this.LoadXml(doc);
        }

        /// <summary>
        /// Builds a new receipt from XML: it is linked into a fresh header's FSReceipts before
        /// Deserialize fills it, IsHeld is cleared, and PrepareDocument attaches catalog objects.
        /// The author is then replaced with the current session user and EventDate with the current
        /// time. Every product is prepared and marked Added, and header and receipt are marked
        /// Added last, after PrepareDocument's Unchanged marks.
        /// </summary>
        public FSReceipt LoadXml(XDocument doc)
        {
            var document = new FSReceipt { DocHeader = new DocHeader() };
            document.DocHeader.FSReceipts.Add(document);
            document.Deserialize(doc);
            document.IsHeld = false;

            // PrepareDocument also looks up the author by AuthorId; the line after it overrides
            // that author.
            this.PrepareDocument(document);
            document.DocHeader.User = this.UnitOfWork.Session.UserManager.CurrentUser;

            document.DocHeader.EventDate = DateTime.Now;

            foreach (var p in document.DocHeader.Products)
            {
                p.DocHeader = document.DocHeader;
                this.PrepareProduct(p);

                p.State = PersistentState.Added;
            }

            document.DocHeader.State = PersistentState.Added;

            document.State = PersistentState.Added;

            // Next OrderView is one past the highest: products with OrderView 3 and 7 give 8, and
            // no products give 1. Max is taken instead of the last element because nothing here
            // sorts Products.
            int maxOrder = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
            document.Items.SetOrderView(maxOrder);

            return document;
        }
        #endregion

        #region LoadKedenFormatXml

        /// <summary>
        /// Imports a Keden XML declaration as a new receipt of ReceiptType 1. It reads the customs
        /// code and declaration date, maps the procedure to FSProcedure, and for each goody adds a
        /// parent product and its children through GetXmlKedenDTProduct. Then it sets the currency
        /// and current user, prepares every product and marks the graph Added. qtyFromG31 and
        /// isAllowAssignEngineIdToFSIdentifier are passed on to the goody builder.
        /// </summary>
        public FSReceipt LoadKedenFormatXml(string fileName, bool qtyFromG31, bool isAllowAssignEngineIdToFSIdentifier)
        {
            var reader = new XMLKedenReader();
            XMLKedenDT doc = reader.Load(fileName);
            XMLKedenGoodsDeclaration xmldoc = doc?.GoodsDeclaration;

            // A missing declaration body throws InvalidOperationException before anything is
            // built; doc?. turns a null reader result into this case instead of a
            // NullReferenceException.
            if (xmldoc == null)
            {
                throw new InvalidOperationException("Тело декларации не обнаружено");
            }

            var document = new FSReceipt { DocHeader = new DocHeader(), ReceiptType = 1 };

            document.RegNum1 = doc.CustomsCode;
            // Keeps the full DocDateTime, time part included, whereas LoadXD3File stores only the
            // date, which is the form DocumentExists compares against.
            document.DocHeader.EventDate = xmldoc.DocDateTime;


            // Both fields are checked for null first because every branch below calls Trim on
            // them.
            if (xmldoc.DirectionName == null || xmldoc.RegimeCode == null)
            {
                throw new Exception("Процедура не заполнена.");
            }

            // Direction is trimmed and compared ignoring case, while the regime code is trimmed
            // and compared exactly. ИМ with 77 gives 1, ЭК with 77 gives 2, ИМ with 78 gives 3 and
            // ЭК with 78 gives 4; e.g. " эк " with "78 " gives 4, and any other pair throws.
            if (string.Compare(xmldoc.DirectionName.Trim(), "ИМ", true) == 0 && xmldoc.RegimeCode.Trim() == "77")
            {
                document.FSProcedure = 1;
            }
            else if (string.Compare(xmldoc.DirectionName.Trim(), "ЭК", true) == 0 && xmldoc.RegimeCode.Trim() == "77")
            {
                document.FSProcedure = 2;
            }
            else if (string.Compare(xmldoc.DirectionName.Trim(), "ИМ", true) == 0 && xmldoc.RegimeCode.Trim() == "78")
            {
                document.FSProcedure = 3;
            }
            else if (string.Compare(xmldoc.DirectionName.Trim(), "ЭК", true) == 0 && xmldoc.RegimeCode.Trim() == "78")
            {
                document.FSProcedure = 4;
            }
            else
            {
                throw new Exception("Процедура " + xmldoc.DirectionName + "-" + xmldoc.RegimeCode + " не поддерживается. Можно загружать только ИМ-77, ЭК-77 и ИМ-78, ЭК-78.");
            }

            // Contractor takes the consignor's full organization name, falling back to the short
            // name, and is null when there is no consignor.
            document.Contractor = xmldoc.Consignor?.OrganizationName ?? xmldoc.Consignor?.OrganizationShortName;

            // Only G47 payments whose PaymentCode equals one of these strings exactly are summed
            // into the tax fields.
            var payableSpecifics = new[] { "ВУ", "ОЧ", "ПУ", "ВВ", "ИУ", "ОП", "ТР", "РП", "УМ" }; // спецуказания (формат: 2ВВ)

            foreach (var xmlgoody in xmldoc.Goodies)
            {
                // The helper adds the goody's InvoiceProduct children to Items itself and the
                // parent returned here is added after them, so in Items each parent follows its
                // children, unlike LoadXD3File where the parent comes first.
                var productDT = GetXmlKedenDTProduct(document, xmlgoody, xmldoc.DocDateTime, payableSpecifics, qtyFromG31, isAllowAssignEngineIdToFSIdentifier);
                document.Items.Add(productDT);
            }

            // Currency stays unset when the G22 currency code is empty.
            if (!string.IsNullOrEmpty(xmldoc.AmountG22CurrencyCode))
            {
                document.Currency = UnitOfWork.Catalogs.Currency.GetByAlpha3Code(xmldoc.AmountG22CurrencyCode);
            }

            document.DocHeader.User = this.UnitOfWork.Session.UserManager.CurrentUser;

            // Links every product in the header to it and runs PrepareProduct, whose Unchanged
            // mark is then replaced with Added.
            foreach (var p in document.DocHeader.Products)
            {
                p.DocHeader = document.DocHeader;
                this.PrepareProduct(p);

                p.State = PersistentState.Added;
            }

            document.DocHeader.State = PersistentState.Added;

            document.State = PersistentState.Added;

            // Same next-OrderView rule as LoadXml: one past the highest, or 1 with no products.
            int maxOrder = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
            document.Items.SetOrderView(maxOrder);

            return document;
        }


        /// <summary>
        /// Builds the parent SimpleProduct for one goody and its InvoiceProduct children, adding
        /// only the children to document.Items. The parent gets the G33 code and its TnvedTree as
        /// of the declaration date, name, weights, country, costs, summed G47 payments, G41
        /// quantity and unit, and package count. Children are built per G31 type, and their total
        /// quantity and first unit may then replace or fill the parent's. A goody with both G31
        /// types throws.
        /// </summary>
        private Product GetXmlKedenDTProduct(FSReceipt document, XMLKedenGoody goody, DateTime docDateTime, string[] payableSpecifics, bool qtyFromG31, bool isAllowAssignEngineIdToFSIdentifier)
        {
            if (goody.G31Type == XMLKedenG31Type.Both)
            {
                throw new InvalidOperationException("Авто + товарная часть не поддерживается");
            }

            var tnvedCode = goody.TnvedCodeG33;
            var tnved = UnitOfWork.Catalogs.TnvedTree.GetByCode(tnvedCode, docDateTime);
            var cname = goody.G31GoodsGroupInformation;

            //Graph 5 Номер декларируемого товара ЧЧ
            var goodyNum = goody.GoodyNum;
            decimal? qcount = goody.G41Count;

            var unit = goody.G41UnitCode;



            var productDT = new Product();
            productDT.ProductType = DALRETRO.Domain.Enum.ProductType.SimpleProduct;
            // Fresh KeyId that each child copies into ParentKeyId to point back at this parent.
            productDT.KeyId = Guid.NewGuid();


            productDT.FSGoodyNum = goodyNum;
            productDT.TnvedTree = tnved;
            productDT.TnvedCode = tnvedCode;
            productDT.Name = goody.G31GoodsGroupDescription;
            productDT.Netto = goody.Netto;
            productDT.Brutto = goody.Brutto;

            if (!string.IsNullOrEmpty(goody.OriginCountryCodeG34))
            {
                productDT.Country = UnitOfWork.Catalogs.Country.GetByAlpha2Code(docDateTime, goody.OriginCountryCodeG34.Trim());
            }

            productDT.CustomsCost = goody.CustomsCost;
            productDT.InvoiceCost = goody.InvoiceCost;



            var g47items = goody.G47Items;
            // Each tax field sums PaymentAmount over the G47 entries with its mode code and a
            // payable PaymentCode. The decimal? cast makes a sum with no matches 0, so with any
            // G47 entry every field becomes a number (two matching 1010 entries of 5 and 7 give
            // Sbor 12); with no entries the fields keep their defaults.
            if (g47items.Count > 0)
            {

                productDT.Sbor = g47items.Where(a => a.PaymentModeCode == "1010" && payableSpecifics.Contains(a.PaymentCode)).Sum(a => (decimal?)a.PaymentAmount);
                productDT.DutySum = g47items.Where(a => a.PaymentModeCode == "2010" && payableSpecifics.Contains(a.PaymentCode)).Sum(a => (decimal?)a.PaymentAmount);
                productDT.AntidempingSum = g47items.Where(a => a.PaymentModeCode == "2050" && payableSpecifics.Contains(a.PaymentCode)).Sum(a => (decimal?)a.PaymentAmount);
                productDT.NDSSum = g47items.Where(a => a.PaymentModeCode == "5060" && payableSpecifics.Contains(a.PaymentCode)).Sum(a => (decimal?)a.PaymentAmount);
            }

            // A missing G41 count becomes zero, which the code below replaces with the children's
            // total when qtyFromG31 is false.
            productDT.QtyTransp = qcount.HasValue ? qcount.Value : decimal.Zero;

            if (!string.IsNullOrEmpty(unit))
            {
                productDT.Unit = UnitOfWork.Catalogs.Unit.GetByCode(unit.Trim());
            }

            //спецприметы
            var g44items = goody.G44Items;

            //метка упаковки
            var packing = goody.Packing;
            // Children copy PackCount from the parent, so it is set before they are built.
            productDT.PackCount = packing.PackageQuantity;

            decimal sumCount = decimal.Zero;
            var first = true;
            Unit mainUnit = null;

            var items = new List<Product>();
            // The unit found by code 166 is given to children whose quantity unit code is 168,
            // with their quantity multiplied by 1000.
            var unitKg = UnitOfWork.Catalogs.Unit.GetByCode("166");

            // Goody type builds children from the G31 goods-group entries and Auto type from the
            // G31 Auto entries; any other type adds no children, leaving sumCount 0 and mainUnit
            // null.
            if (goody.G31Type == XMLKedenG31Type.Goody)
            {

                foreach (var good in goody.G31GoodsGroupInformation)
                {
                    var invoiceProduct = GetInvoiceProductGoodyType(productDT, good, goodyNum, tnved, tnvedCode, first, unitKg, g44items);
                    document.Items.Add(invoiceProduct.Item1);

                    items.Add(invoiceProduct.Item1);

                    // Item2 is the child's quantity or 0, so Value never throws here; e.g.
                    // children with 4 and 6 give sumCount 10.
                    sumCount = sumCount + invoiceProduct.Item2.Value;
                }
            }
            else if (goody.G31Type == XMLKedenG31Type.Auto)
            {

                foreach (var goodyAuto in goody.G31Auto)
                {
                    var invoiceProduct = GetInvoiceProductAutoType(productDT, goodyAuto, goodyNum, tnved, tnvedCode, first, unitKg, g44items, isAllowAssignEngineIdToFSIdentifier);
                    document.Items.Add(invoiceProduct.Item1);

                    items.Add(invoiceProduct.Item1);

                    sumCount = sumCount + invoiceProduct.Item2.Value;

                }
            }

            // A sole child lacking InvoiceCost takes the parent's; with two or more children none
            // inherit it.
            if (items.Count == 1)
            {
                if (!items[0].InvoiceCost.HasValue)
                {
                    items[0].InvoiceCost = productDT.InvoiceCost;
                }
            }

            // The first child that has a Unit supplies mainUnit; it is null when none has one.
            var mainUnitProduct = items.Where(p => p.Unit != null).FirstOrDefault();

            if (mainUnitProduct != null)
                mainUnit = mainUnitProduct.Unit;

            // With qtyFromG31 the children's total and unit replace the G41 values, even when
            // mainUnit is null. Otherwise G41 wins: a zero quantity is replaced by the total (G41
            // 0 with children 4 and 6 gives 10) and a missing unit by mainUnit.
            if (qtyFromG31)
            {
                productDT.QtyTransp = sumCount;
                productDT.Unit = mainUnit;
            }
            else
            {
                if (productDT.QtyTransp.Value == decimal.Zero)
                {
                    productDT.QtyTransp = sumCount;
                }

                if (productDT.Unit == null && mainUnit != null)
                {
                    productDT.Unit = mainUnit;
                }
            }

            first = false;

            return productDT;
        }

        /// <summary>
        /// Builds one InvoiceProduct child from a G31 goods-group entry: new KeyId, ParentKeyId to
        /// the parent, the parent's goody number, TnvedTree and code, name, manufacturer, marking
        /// as FSIdentifier, quantity and unit, G44 contract and invoice data and the parent's
        /// PackCount. The parent's Manufacturer comes from the first child with a non-empty one.
        /// Returns the child and its quantity, 0 when it has none.
        /// </summary>
        private (Product, decimal?) GetInvoiceProductGoodyType(Product productDT, XMLKedenG31GoodsGroupInformation item, int? goodyNum, TnvedTree tnved, string tnvedCode, bool first, Unit unitKg, List<XMLKedenG44Item> g44)
        {
            //ГТД.33 – используется основной код ТНВЭД, объявленный в ГТД
            //ГТД.31 – спец.именования для товаров эл-ва
            //ГТД.41 – если кол-во в ГТД, то может использоваться в накладной-«product->QtyTransp»

            //для автомобилей брать данные с ГТД.31 (ИНФОРМАЦИИ О ГРУППЕ ТОВАРОВ) – но учесть, что когда несколько товаров, то кол-во не неть. В этом случае брать общее кол-во с ГТД.41

            int multiplyKG = 1000;

            var invoiceProduct = new Product();

            invoiceProduct.KeyId = Guid.NewGuid();
            invoiceProduct.ParentKeyId = productDT.KeyId;

            invoiceProduct.ProductType = DALRETRO.Domain.Enum.ProductType.InvoiceProduct;
            invoiceProduct.FSGoodyNum = goodyNum;
            invoiceProduct.TnvedTree = tnved;
            invoiceProduct.TnvedCode = tnvedCode;
            invoiceProduct.Name = item.GoodsName; //ГТД.31
            invoiceProduct.Manufacturer = item.Manufacturer;

            if (string.IsNullOrEmpty(productDT.Manufacturer))
            {
                productDT.Manufacturer = invoiceProduct.Manufacturer;
            }

            invoiceProduct.FSIdentifier = item.GoodsMarking;

            invoiceProduct.QtyTransp = item.Quantity;

            if (!string.IsNullOrEmpty(item.QuantityUnitCode))
            {
                // Unit code 168 is stored with the unit found by code 166 and the quantity times
                // 1000, e.g. 0.5 becomes 500; any other non-empty code is looked up trimmed, and
                // an empty code leaves Unit unset.
                if (item.QuantityUnitCode == "168")
                {
                    invoiceProduct.Unit = unitKg;
                    invoiceProduct.QtyTransp = invoiceProduct.QtyTransp * multiplyKG;
                }
                else
                {
                    invoiceProduct.Unit = UnitOfWork.Catalogs.Unit.GetByCode(item.QuantityUnitCode.Trim());
                }
            }


            //спецприметы
            //request
            var t1 = g44.FirstOrDefault(x => x.DocumentCode == "03011"); //раздел110 титл «37»(кодовые обозначения 03011 или 03012)
            // Only the first G44 entry with DocumentCode 03011 fills the contract name and date,
            // and only the first with 04021 fills the invoice pair; without such an entry those
            // fields stay unset.
            if (t1 != null)
            {
                invoiceProduct.G44ContractName = t1.DocumentNum;
                invoiceProduct.G44ContractDate = t1.DocumentDate;
            }

            var t2 = g44.FirstOrDefault(x => x.DocumentCode == "04021"); //титл «44» раздел 100(кодовые обозначения 04021 или 04022)
            if (t2 != null)
            {
                invoiceProduct.G44InvoiceName = t2.DocumentNum;
                invoiceProduct.G44InvoiceDate = t2.DocumentDate;
            }

            invoiceProduct.PackCount = productDT.PackCount;

            return (invoiceProduct, invoiceProduct.QtyTransp.GetValueOrDefault());
        }

        /// <summary>
        /// Builds one InvoiceProduct child from a G31 Auto entry with the same parent link, goody
        /// number, tariff data, G44 documents and PackCount as the goods-group variant. It sets no
        /// name, manufacturer or unit, and uses EngineId as FSIdentifier only when
        /// isAllowAssignEngineIdToFSIdentifier is true.
        /// </summary>
        private (Product, decimal?) GetInvoiceProductAutoType(Product productDT, XMLKedenG31Auto item, int? goodyNum, TnvedTree tnved, string tnvedCode, bool first, Unit unitKg, List<XMLKedenG44Item> g44, bool isAllowAssignEngineIdToFSIdentifier)
        {
            var invoiceProduct = new Product();

            invoiceProduct.KeyId = Guid.NewGuid();
            invoiceProduct.ParentKeyId = productDT.KeyId;

            invoiceProduct.ProductType = DALRETRO.Domain.Enum.ProductType.InvoiceProduct;
            invoiceProduct.FSGoodyNum = goodyNum;
            invoiceProduct.TnvedTree = tnved;
            invoiceProduct.TnvedCode = tnvedCode;

            if (isAllowAssignEngineIdToFSIdentifier)
            {
                invoiceProduct.FSIdentifier = item.EngineId;
            }

            //спецприметы
            //request
            var t1 = g44.FirstOrDefault(x => x.DocumentCode == "03011"); //раздел110 титл «37»(кодовые обозначения 03011 или 03012)
            if (t1 != null)
            {
                invoiceProduct.G44ContractName = t1.DocumentNum;
                invoiceProduct.G44ContractDate = t1.DocumentDate;
            }

            var t2 = g44.FirstOrDefault(x => x.DocumentCode == "04021"); //титл «44» раздел 100(кодовые обозначения 04021 или 04022)
            if (t2 != null)
            {
                invoiceProduct.G44InvoiceName = t2.DocumentNum;
                invoiceProduct.G44InvoiceDate = t2.DocumentDate;
            }

            invoiceProduct.PackCount = productDT.PackCount;

            return (invoiceProduct, invoiceProduct.QtyTransp.GetValueOrDefault());

        }

        #endregion

        #region LoadXD3File

        /// <summary>
        /// Imports an XD3 declaration as a new receipt of ReceiptType 1, read through one
        /// XD3Reader. Registration number parts go to RegNum1, EventDate (date only) and RegNum3,
        /// and the procedure maps to FSProcedure exactly as in LoadKedenFormatXml. Each goody
        /// becomes a parent SimpleProduct followed in Items by its InvoiceProduct children, built
        /// inline. Currency, current user, PrepareProduct on every product, Added states and next
        /// OrderView are then set as in the other imports.
        /// </summary>
        public FSReceipt LoadXD3File(string fileName, bool qtyFromG31, bool isAllowAssignEngineIdToFSIdentifier)
        {
            //ГТД.33 – используется основной код ТНВЭД, объявленный в ГТД
            //ГТД.31 – спец.именования для товаров эл-ва
            //ГТД.41 – если кол-во в ГТД, то может использоваться в накладной-«product->QtyTransp»

            //для автомобилей брать данные с ГТД.31 (ИНФОРМАЦИИ О ГРУППЕ ТОВАРОВ) – но учесть, что когда несколько товаров, то кол-во не неть. В этом случае брать общее кол-во с ГТД.41

            int multiplyKG = 1000;

            var reader = new XD3Reader();
            reader.Load(fileName);

            var document = new FSReceipt { DocHeader = new DocHeader(), ReceiptType = 1 };
            var regnum = reader.GetRegNum();

            document.RegNum1 = regnum.TO;
            // Date part only, so DocumentExists can later find this receipt with the same TO, date
            // and number.
            document.DocHeader.EventDate = regnum.Date.Date;
            document.RegNum3 = regnum.Num;

            var regime = reader.GetRegime();

            if (regime.DirectionName == null || regime.RegimeCode == null)
            {
                throw new Exception("Процедура не заполнена.");
            }


            if (string.Compare(regime.DirectionName.Trim(), "ИМ", true) == 0 && regime.RegimeCode.Trim() == "77")
            {
                document.FSProcedure = 1;
            }
            else if (string.Compare(regime.DirectionName.Trim(), "ЭК", true) == 0 && regime.RegimeCode.Trim() == "77")
            {
                document.FSProcedure = 2;
            }
            else if (string.Compare(regime.DirectionName.Trim(), "ИМ", true) == 0 && regime.RegimeCode.Trim() == "78")
            {
                document.FSProcedure = 3;
            }
            else if (string.Compare(regime.DirectionName.Trim(), "ЭК", true) == 0 && regime.RegimeCode.Trim() == "78")
            {
                document.FSProcedure = 4;
            }
            else
            {
                throw new Exception("Процедура " + regime.DirectionName + "-" + regime.RegimeCode + " не поддерживается. Можно загружать только ИМ-77, ЭК-77 и ИМ-78, ЭК-78.");
            }

            document.Contractor = reader.GetG2Name();

            var payableSpecifics = new[] { "ВУ", "ОЧ", "ПУ", "ВВ", "ИУ", "ОП", "ТР", "РП", "УМ" }; // спецуказания (формат: 2ВВ)

            var goodys = reader.GetGoodys();

            // A declaration containing any total goody is rejected before a single product is
            // created.
            if (goodys.Any(a => a.IsTotalGoody))
            {
                throw new Exception("Декларации со списками не поддерживаются");
            }


            foreach (var goody in goodys)
            {
                var tnvedCode = goody.GetG33();
                // TnvedTree is resolved as of the registration date.
                var tnved = UnitOfWork.Catalogs.TnvedTree.GetByCode(tnvedCode, regnum.Date.Date);
                var g31 = goody.GetG31();
                var cname = g31.GetCommercialName();
                var cnames = g31.GetGoodsGroupInformation();

                //Graph 5 Номер декларируемого товара ЧЧ
                var goodyNum = goody.GetGoodyNum();
                var g41 = goody.GetG41();
                var qcount = g41.GetG41Count();
                var unit = g41.GetUnitCode();



                // Items.Add() creates the parent and adds it before its children, so in Items each
                // parent precedes its own InvoiceProduct rows.
                var productDT = document.Items.Add();
                productDT.ProductType = DALRETRO.Domain.Enum.ProductType.SimpleProduct;
                productDT.KeyId = Guid.NewGuid();


                productDT.FSGoodyNum = goodyNum;
                productDT.TnvedTree = tnved;
                productDT.TnvedCode = tnvedCode;
                productDT.Name = cname;
                productDT.Netto = goody.GetNetto();
                productDT.Brutto = goody.GetBrutto();

                var g34 = goody.GetG34();
                if (g34 != null)
                {
                    var productDTcountryCode = g34.GetCode();

                    if (!string.IsNullOrEmpty(productDTcountryCode))
                    {
                        productDT.Country = UnitOfWork.Catalogs.Country.GetByAlpha2Code(regnum.Date.Date, productDTcountryCode.Trim());
                    }
                }

                productDT.CustomsCost = goody.GetCustomsCost();
                productDT.InvoiceCost = goody.GetInvoiceCost();


                var g47 = goody.GetG47();
                if (g47.Count > 0)
                {

                    // Same payment sums as the Keden import: with any G47 entry each field becomes
                    // a number, 0 when nothing matches.
                    productDT.Sbor = g47.Where(a => a.PaymentModeCode == "1010" && payableSpecifics.Contains(a.PaymentCode)).Sum(a => (decimal?)a.PaymentAmount);
                    productDT.DutySum = g47.Where(a => a.PaymentModeCode == "2010" && payableSpecifics.Contains(a.PaymentCode)).Sum(a => (decimal?)a.PaymentAmount);
                    productDT.AntidempingSum = g47.Where(a => a.PaymentModeCode == "2050" && payableSpecifics.Contains(a.PaymentCode)).Sum(a => (decimal?)a.PaymentAmount);
                    productDT.NDSSum = g47.Where(a => a.PaymentModeCode == "5060" && payableSpecifics.Contains(a.PaymentCode)).Sum(a => (decimal?)a.PaymentAmount);
                }

                productDT.QtyTransp = qcount.HasValue ? qcount.Value : decimal.Zero;

                if (!string.IsNullOrEmpty(unit))
                {
                    productDT.Unit = UnitOfWork.Catalogs.Unit.GetByCode(unit.Trim());
                }

                //спецприметы
                var g44items = goody.GetG44();


                //метка упаковки
                var packing = g31.GetGoodsPacking();
                productDT.PackCount = packing.GetPackageQuantity();

                // Declared inside the goody loop, so each goody starts with sumCount 0, mainUnit
                // null and first true.
                decimal sumCount = decimal.Zero;
                bool first = true;
                Unit mainUnit = null;

                string engineId = "";


                var items = new List<Product>();
                var unitKg = UnitOfWork.Catalogs.Unit.GetByCode("166");

                // Each G31 goods-group entry becomes one InvoiceProduct child, added to Items
                // right after the parent and any earlier siblings.
                foreach (var g31item in cnames)
                {

                    var invoiceProduct = document.Items.Add();



                    invoiceProduct.KeyId = Guid.NewGuid();
                    invoiceProduct.ParentKeyId = productDT.KeyId;

                    invoiceProduct.ProductType = DALRETRO.Domain.Enum.ProductType.InvoiceProduct;
                    invoiceProduct.FSGoodyNum = goodyNum;
                    invoiceProduct.TnvedTree = tnved;
                    invoiceProduct.TnvedCode = tnvedCode;
                    invoiceProduct.Name = g31item.GetName(); //ГТД.31
                    invoiceProduct.Manufacturer = g31item.GetManufacturer(); //ГТД.31

                    if (string.IsNullOrEmpty(productDT.Manufacturer))
                    {
                        productDT.Manufacturer = invoiceProduct.Manufacturer;
                    }

                    // A zero original invoice cost leaves the child's InvoiceCost unset, so a sole
                    // child can take the parent's cost below.
                    var orginvfobstr = g31item.GetOriginalInvoiceCost();
                    if (orginvfobstr != decimal.Zero)
                    {
                        invoiceProduct.InvoiceCost = orginvfobstr;
                    }

                    // first stays true through this whole inner loop, so for every child a name of
                    // ":" is replaced by the parent's name, or else a parent name of ":" takes
                    // this child's name; e.g. parent "Pumps" with child ":" gives the child
                    // "Pumps".
                    if (first && invoiceProduct.Name != null && invoiceProduct.Name.Trim() == ":")
                    {
                        invoiceProduct.Name = productDT.Name;
                    }
                    else if (first && productDT.Name != null && productDT.Name.Trim() == ":")
                    {
                        productDT.Name = invoiceProduct.Name;
                    }

                    //ГТД.33 = ГТД.31
                    //если несколько marking, то в документе будет несколько групп

                    engineId = g31item.GetIdentifier();
                    // FSIdentifier comes from a non-blank G31 identifier; else, for auto goods,
                    // from the engine id only when isAllowAssignEngineIdToFSIdentifier is true;
                    // else from the goods marking.
                    if (engineId != null && engineId.Trim().Length > 0)
                    {
                        invoiceProduct.FSIdentifier = engineId;
                    }
                    else if (g31.IsAuto())
                    {
                        if (isAllowAssignEngineIdToFSIdentifier)
                        {
                            invoiceProduct.FSIdentifier = g31item.GetEngineId();
                        }
                    }
                    else
                    {
                        invoiceProduct.FSIdentifier = g31item.GetGoodsMarking();
                    }

                    invoiceProduct.QtyTransp = g31item.GetQuantity();

                    var qunitAuto = g31item.GetUnit();
                    if (!string.IsNullOrEmpty(qunitAuto.Code))
                    {
                        // Same unit rule as the Keden builder: code 168 maps to the unit found by
                        // code 166 with the quantity times 1000, e.g. 2 becomes 2000.
                        if (qunitAuto.Code == "168")
                        {
                            invoiceProduct.Unit = unitKg;
                            invoiceProduct.QtyTransp = invoiceProduct.QtyTransp * multiplyKG;
                        }
                        else
                        {
                            invoiceProduct.Unit = UnitOfWork.Catalogs.Unit.GetByCode(qunitAuto.Code.Trim());
                        }
                    }


                    // Value throws InvalidOperationException when the child has no quantity, so
                    // every G31 entry must carry one.
                    sumCount = sumCount + invoiceProduct.QtyTransp.Value;

                    // The first child with a unit fixes mainUnit for this goody.
                    if (mainUnit == null && invoiceProduct.Unit != null)
                        mainUnit = invoiceProduct.Unit;

                    //спецприметы
                    //request
                    var t1 = g44items.FirstOrDefault(x => x.DocumentCode == "03011"); //раздел110 титл «37»(кодовые обозначения 03011 или 03012)
                    if (t1 != null)
                    {
                        invoiceProduct.G44ContractName = t1.DocumentNum;
                        invoiceProduct.G44ContractDate = t1.DocumentDate;
                    }

                    var t2 = g44items.FirstOrDefault(x => x.DocumentCode == "04021"); //титл «44» раздел 100(кодовые обозначения 04021 или 04022)
                    if (t2 != null)
                    {
                        invoiceProduct.G44InvoiceName = t2.DocumentNum;
                        invoiceProduct.G44InvoiceDate = t2.DocumentDate;
                    }

                    invoiceProduct.PackCount = productDT.PackCount;

                    items.Add(invoiceProduct);

                }

                // Same parent fill-in rules as GetXmlKedenDTProduct: a sole child without
                // InvoiceCost takes the parent's, and qtyFromG31 decides whether the children's
                // total and unit replace or only fill the G41 values.
                if (items.Count == 1)
                {
                    if (!items[0].InvoiceCost.HasValue)
                    {
                        items[0].InvoiceCost = productDT.InvoiceCost;
                    }
                }

                if (qtyFromG31)
                {
                    productDT.QtyTransp = sumCount;
                    productDT.Unit = mainUnit;
                }
                else
                {
                    if (productDT.QtyTransp.Value == decimal.Zero)
                    {
                        productDT.QtyTransp = sumCount;
                    }

                    if (productDT.Unit == null && mainUnit != null)
                    {
                        productDT.Unit = mainUnit;
                    }
                }

                first = false;
            }


            // Currency comes from the G22 code and stays unset when it is empty.
            var curr = reader.GetCurrencyG22();
            if (!string.IsNullOrEmpty(curr))
            {
                document.Currency = UnitOfWork.Catalogs.Currency.GetByAlpha3Code(curr);
            }

            // The importing user becomes the author.
            document.DocHeader.User = this.UnitOfWork.Session.UserManager.CurrentUser;

            foreach (var p in document.DocHeader.Products)
            {
                p.DocHeader = document.DocHeader;
                this.PrepareProduct(p);

                p.State = PersistentState.Added;
            }

            document.DocHeader.State = PersistentState.Added;

            document.State = PersistentState.Added;

            // Next OrderView is one past the highest among the header's products, or 1 when there
            // are none.
            int maxOrder = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
            document.Items.SetOrderView(maxOrder);

            return document;
        }

        #endregion

        #region DocumentExists
        /// <summary>
        /// Reports whether a non-deleted receipt exists with the given RegNum1, a header EventDate
        /// equal to the date part of regNum2, and the given RegNum3, and sets isHeld from the first
        /// match; isHeld is false when none is found.
        /// </summary>
        public bool DocumentExists(string regNum1, DateTime regNum2, string regNum3, out bool isHeld)
        {
            isHeld = false;

            // Time of day is dropped, so only receipts whose EventDate is at midnight can match,
            // which is how LoadXD3File stores them.
            regNum2 = regNum2.Date;

            // Goes through GetDocuments, so every match is materialized and prepared with catalog
            // lookups even though only the first is read.
            var query = GetDocuments(a => a.RegNum1 == regNum1 && a.DocHeader.EventDate == regNum2 && a.RegNum3 == regNum3 && !a.DocHeader.IsDeleted);

            var item = query.FirstOrDefault();
            if (item == null)
            {
                return false;
            }

            // Only an IsHeld equal to true sets isHeld.
            isHeld = item.IsHeld == true;
            return true;
        }
        #endregion

        #endregion
    }
}
