/*
 * Loads, checks and builds expense invoice documents with their product lines, on top of the
 * generic repository for ExpenseInvoice. Every read path joins DocHeader, fills catalog references
 * from the ids stored on the document and its products, and marks the result Unchanged, so a
 * freshly loaded document does not count as edited. The XML and XD3 import paths instead build a
 * new document, fill it from the file, run the same preparation and then mark everything Added.
 * The XD3 import also splits each parent item's payment totals over its sub-items. All paths share
 * the user list cached at construction and the catalogs reached through UnitOfWork.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using DALRETRO.Core;
using DALRETRO.Domain.Catalog;
using DALRETRO.Domain.Catalog.Internal;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.XD3;

namespace DALRETRO.Domain.Repository.Internal
{
    public class ExpenseInvoiceRepository : GenericRepository<ExpenseInvoice>, IExpenseInvoiceRepository 
    {
        /// <summary>
        /// Snapshot of all users, read once when the repository is built; authors added later are
        /// not found, and their DocHeader.User stays null.
        /// </summary>
        private readonly List<User> usersRepo;
        private readonly IGenericRepository<Product> productsRepo;
        private readonly IGenericRepository<DocHeader> docHeaderRepo;

        public ExpenseInvoiceRepository(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
            usersRepo = new GenericRepository<User>(unitOfWork).GetAll().ToList();
            productsRepo = new GenericRepository<Product>(unitOfWork);
            docHeaderRepo = new GenericRepository<DocHeader>(unitOfWork);
        }

        /// <summary>
        /// Returns true when a non-deleted document matches all four keys; isHeld is then true only
        /// if IsHeld is exactly true, so a null IsHeld reads as false. When several documents
        /// match, the first in EventDate, then Number, order is used. Every match still goes
        /// through GetDocuments, so each one has its catalog references loaded.
        /// </summary>
        public bool DocumentExists(string regNum1, DateTime regNum2, string regNum3, string nameFinishedProduct, out bool isHeld)
        {
            isHeld = false;
            // Drops the time of day so that a value carrying a time can still equal the stored
            // registration date.
            regNum2 = regNum2.Date;

            var docRecord = GetDocuments(a => a.RegNum1 == regNum1 && a.RegNum2 == regNum2 && a.RegNum3 == regNum3 && a.NameFinishedProduct == nameFinishedProduct && !a.DocHeader.IsDeleted).FirstOrDefault();
            if (docRecord == null)
            {
                return false;
            }

            var heldStatus = docRecord.IsHeld;
            isHeld = heldStatus == true;
            return true;
        }

        public ICollection<ExpenseInvoice> GetDocuments()
        {
            // The DocHeader include is needed because sorting and PrepareDocument both read header
            // fields.
            var query = GetAll().Include("DocHeader").OrderBy(d => d.DocHeader.EventDate).ThenBy(d => d.DocHeader.Number);

            return PrepareDocuments(query);
        }

        public ICollection<ExpenseInvoice> GetDocuments(Expression<Func<ExpenseInvoice, bool>> predicate)
        {
            var query = GetAll().Include("DocHeader").Where(predicate).OrderBy(d => d.DocHeader.EventDate).ThenBy(d => d.DocHeader.Number);

            return PrepareDocuments(query);
        }

        /// <summary>
        /// Materializes the query once, skips null rows and prepares each document, returning an
        /// ObservableCollection that a bound view can watch.
        /// </summary>
        private ICollection<ExpenseInvoice> PrepareDocuments(IEnumerable<ExpenseInvoice> query)
        {
            var result = new ObservableCollection<ExpenseInvoice>();
            var list = query.ToList();
            foreach (var document in list)
            {
                if (document == null) continue;

                PrepareDocument(document);

                result.Add(document);
            }

            return result;
        }

        /// <summary>
        /// Resolves the document's catalog references from their ids and resets the document and
        /// header to Unchanged. This is shared by the list queries and LoadXml. An existing
        /// TnvedTree is kept when the code lookup finds nothing, and a blank TnvedCode is not
        /// looked up at all.
        /// </summary>
        private void PrepareDocument(ExpenseInvoice document)
        {
            if (document.RegimeId.HasValue)
            {
                document.Regime = UnitOfWork.Catalogs.GtdRegime.GetById(document.RegimeId);
            }
            if (document.TnvedCode != null && document.TnvedCode.Trim().Length > 0)
            {
                // The tree is looked up as of the header's EventDate, so the same code can resolve
                // differently for documents of different dates.
                var tnvedTree = UnitOfWork.Catalogs.TnvedTree.GetByCode(document.TnvedCode, document.DocHeader.EventDate);
                if (tnvedTree != null)
                {
                    document.TnvedTree = tnvedTree;
                }
            }
            if (document.FreeStoreID != null)
            {
                document.FreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID((Guid)document.FreeStoreID);
            }

            if (document.DestFreeStoreID != null)
            {
                document.DestFreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID((Guid)document.DestFreeStoreID);
            }

            if (document.DocHeader != null)
            {
                document.DocHeader.User = usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
                // States are reset only after all reference assignments above, so the document
                // ends up Unchanged however those assignments affect it.
                document.DocHeader.State = PersistentState.Unchanged;
            }

            document.State = PersistentState.Unchanged;
            return;
        }

        /// <summary>
        /// Loads one document by id with its header, catalog references and products, or returns
        /// null if there is none. Unlike PrepareDocument, it does not resolve TnvedTree here.
        /// </summary>
        public ExpenseInvoice GetDocumentById(Guid id)
        {
            var document = GetAll(e => e.ID == id).Include("DocHeader").Select(e => e).FirstOrDefault();
            if (document == null) return null;

            if (document.RegimeId != null)
            {
                document.Regime = UnitOfWork.Catalogs.GtdRegime.GetById(document.RegimeId);
            }

            if (document.FreeStoreID != null)
            {
                document.FreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID((Guid)document.FreeStoreID);
            }
            if (document.DestFreeStoreID != null)
            {
                document.DestFreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID((Guid)document.DestFreeStoreID);
            }

            if (document.DocHeader != null)
            {
                // As in PrepareDocument, User stays null when the author is not among the users
                // cached in the constructor.
                document.DocHeader.User = usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
            }

            // Called with the default isNew = true, so products are read and prepared and the next
            // OrderView is set, but Items is neither cleared nor refilled.
            LoadProducts(document);

            if (document.DocHeader != null)
            {
                document.DocHeader.State = PersistentState.Unchanged;
            }
            // Set after LoadProducts so that the document stays Unchanged whatever product loading
            // did.
            document.State = PersistentState.Unchanged;

            return document;
        }

        /// <summary>
        /// Reloads the product lines of a document that is already loaded: Items is cleared and
        /// refilled from the store. DocHeader must not be null, because its state is set here
        /// without a check.
        /// </summary>
        public ExpenseInvoice LoadDocument(ExpenseInvoice document)
        {
            if (document == null) return null;
            
            LoadProducts(document, false);

            document.DocHeader.State = PersistentState.Unchanged;
            document.State = PersistentState.Unchanged;

            return document;
        }

        /// <summary>
        /// Reads products whose DocumentId equals the document's HeaderId in ascending OrderView
        /// order, links each one to the header and prepares it. Because the order is ascending,
        /// maxOrderView ends as the largest OrderView. The next number handed to Items is that
        /// value plus one. For example, products with OrderView 1, 2 and 5 give 6, and no products
        /// give 1.
        /// </summary>
        private void LoadProducts(ExpenseInvoice document, bool isNew = true)
        {
            var maxOrderView = 0;
            var subQuery = productsRepo.GetAll(p => p.DocumentId == document.HeaderId).OrderBy(p => p.OrderView);
            if (!isNew)
            {
                document.Items.Clear();
            }
            foreach (var p in subQuery.ToList())
            {
                // PrepareProduct reads the EventDate through p.DocHeader, so the header has to be
                // attached first.
                p.DocHeader = document.DocHeader;
                PrepareProduct(p);
                if (!isNew)
                {
                    document.Items.Add(p);
                }
                maxOrderView = p.OrderView;
            }

            maxOrderView++;
            document.Items.SetOrderView(maxOrderView);
        }


        /// <summary>
        /// Fills every catalog reference of a product from its stored id, leaving a reference
        /// untouched when its id is null, and passes each measured value that is present through
        /// Normalize. The product ends up marked Unchanged. p.DocHeader must already be set.
        /// </summary>
        private void PrepareProduct(Product p)
        {
            if (p.SupplierId != null)
            {
                p.Supplier = UnitOfWork.Catalogs.Supplier.GetById(p.SupplierId);
            }
            if (p.OriginCountryId != null)
            {
                p.Country = UnitOfWork.Catalogs.Country.GetById(p.OriginCountryId);
            }
            if (p.CostCurrencyId != null)
            {
                p.Currency = UnitOfWork.Catalogs.Currency.GetById(p.CostCurrencyId);
            }
            if (p.InvCostCurrencyId != null)
            {
                p.InvCurrency = UnitOfWork.Catalogs.Currency.GetById(p.InvCostCurrencyId);
            }
            if (p.PrefSborId != null)
            {
                p.PreferenceSbor = UnitOfWork.Catalogs.Preference.GetById(p.PrefSborId);
            }
            if (p.PrefDutyId != null)
            {
                p.PreferenceDuty = UnitOfWork.Catalogs.Preference.GetById(p.PrefDutyId);
            }
            if (p.PrefExciseId != null)
            {
                p.PreferenceExcice = UnitOfWork.Catalogs.Preference.GetById(p.PrefExciseId);
            }
            if (p.PrefNdsId != null)
            {
                p.PreferenceNds = UnitOfWork.Catalogs.Preference.GetById(p.PrefNdsId);
            }
            if (p.GtdRegimeId != null)
            {
                p.GtdRegime = UnitOfWork.Catalogs.GtdRegime.GetById(p.GtdRegimeId);
            }


            var prodDate = p.DocHeader.EventDate.Date;
            // DopCode is saved before TnvedTree is assigned and written back after it, so the
            // assignment cannot leave the additional code changed.
            var oldDopCode = p.DopCode;
            if (p.TnvedCode != null && p.TnvedCode.Trim().Length > 0)
            {
                p.TnvedTree = UnitOfWork.Catalogs.TnvedTree.GetByCode(p.TnvedCode, prodDate);
                p.DopCode = oldDopCode;
            }
            // The additional code is resolved only when both a tree and a non-blank DopCode exist,
            // as of the same header date used for the tree.
            if (p.TnvedTree != null && p.DopCode != null && p.DopCode.Trim().Length > 0)
            {
                p.TnvedDopCode = p.TnvedTree.FindDopCode(prodDate, p.DopCode);
            }

            if (p.PackingViewId != null)
            {
                p.PackingView = UnitOfWork.Catalogs.PackingView.GetById(p.PackingViewId);
            }
            if (p.CodePackID != null)
            {
                p.CodePack = UnitOfWork.Catalogs.PackingView.GetById(p.CodePackID);
            }
            if (p.IndivPackId != null)
            {
                p.IndivPack = UnitOfWork.Catalogs.PackingView.GetById(p.IndivPackId);
            }
            if (p.PalleteID != null)
            {
                p.PalletePack = UnitOfWork.Catalogs.PackingView.GetById(p.PalleteID);
            }
            if (p.UnitId != null)
            {
                p.TnvedUnit = UnitOfWork.Catalogs.Unit.GetById(p.UnitId);
            }
            if (p.QtyTranspUnitId != null)
            {
                p.Unit = UnitOfWork.Catalogs.Unit.GetById(p.QtyTranspUnitId);
            }
            if (p.PhysicalQtyUnitID1 != null)
            {
                p.PhysicalQtyUnit1 = UnitOfWork.Catalogs.Unit.GetById(p.PhysicalQtyUnitID1);
            }
            if (p.PhysicalQtyUnitID2 != null)
            {
                p.PhysicalQtyUnit2 = UnitOfWork.Catalogs.Unit.GetById(p.PhysicalQtyUnitID2);
            }
            if (p.TransportMarkID != null)
            {
                p.TransportMark = UnitOfWork.Catalogs.TransportMarks.GetById(p.TransportMarkID);
            }
            if (p.CarCostCurrencyID != null)
            {
                p.CarCostCurrency = UnitOfWork.Catalogs.Currency.GetById(p.CarCostCurrencyID);
            }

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
            // Set last, after every assignment above, so that a freshly prepared product does not
            // look edited.
            p.State = PersistentState.Unchanged;
        }

        public void SaveFile(ExpenseInvoice document, string fileName)
        {
            // Writes the serialized document to fileName; LoadFile and LoadXml read that form
            // back.
            var doc = Serializer.Serialize(document);
            doc.Save(fileName);
        }

        public ExpenseInvoice LoadFile(string fileName)
        {
            var doc = XDocument.Load(fileName);
            return LoadXml(doc);
        }

        /// <summary>
        /// Builds a new document from serialized XML. It links a new header both ways, deserializes
        /// into the document and prepares it like a loaded one. It then restamps the author as the
        /// current user and the event date as now. Finally it marks the header, the document and
        /// each product Added, so saving inserts them rather than updating.
        /// </summary>
        public ExpenseInvoice LoadXml(XDocument doc)
        {
            var document = new ExpenseInvoice { DocHeader = new DocHeader() };
            document.DocHeader.ExpenseInvoices.Add(document);

            Serializer.Deserialize(document, doc);

            // Новосозданный документ не может быть удержан
            document.IsHeld = false;

            // PrepareDocument resets states to Unchanged; the Added states set below must come
            // after this call to win.
            PrepareDocument(document);

            document.DocHeader.User = UnitOfWork.Session.UserManager.CurrentUser;
            document.DocHeader.EventDate = DateTime.Now;

            foreach (var p in document.DocHeader.Products)
            {
                p.DocHeader = document.DocHeader;
                PrepareProduct(p);

                p.State = PersistentState.Added;
            }
            document.DocHeader.State = PersistentState.Added;
            document.State = PersistentState.Added;

            // The next free OrderView is one past the largest imported value, or 1 when the file
            // has no products.
            var maxOrderView = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;

            document.Items.SetOrderView(maxOrderView);

            return document;
        }

        /// <summary>
        /// Builds a new Added document from an XD3 declaration file. It sets the registration
        /// number, regime, lead product name and TNVED code, then adds one product per goods item
        /// with its quantities, documents, receipt number and payments. Payments of grouped items
        /// are then split over their sub-items. Throws for a regime whose Code is 78.
        /// </summary>
        public ExpenseInvoice LoadXD3File(string fileName)
        {
            var reader = new XD3Reader();
            reader.Load(fileName);

            var document = new ExpenseInvoice { DocHeader = new DocHeader() };

            document.Section = 1;
            document.IsRecycled = false;
            var regNum = reader.GetRegNum();
            document.RegNum1 = regNum.TO;
            document.RegNum2 = regNum.Date.Date;
            document.RegNum3 = regNum.Num;

            var regime = reader.GetRegime();
            var erorr = false;
            // The regime is looked up only when both the direction and the code are present, the
            // direction is "ИМ" (Import) or "ЭК" (Export), and the code parses as an integer; in
            // every other case Regime stays null.
            if (!string.IsNullOrEmpty(regime.DirectionName) && !string.IsNullOrEmpty(regime.RegimeCode))
            {
                var direction = GtdDirectionEnum.Import;
                switch (regime.DirectionName)
                {
                    case "ИМ":
                        direction = GtdDirectionEnum.Import;
                        break;
                    case "ЭК":
                        direction = GtdDirectionEnum.Export;
                        break;
                    default:
                        erorr = true;
                        break;
                }
                if (!erorr)
                {
                    int code;
                    if (int.TryParse(regime.RegimeCode, out code))
                    {
                        document.Regime = UnitOfWork.Catalogs.GtdRegime.FindRegime(direction, code);
                    }
                }
            }

            if (document.Regime != null && document.Regime.Code == 78)
            {
                throw new Exception("Невозможно загрузить декларацию с режимом: " + document.Regime.ToString());
            }

            var counterparty = reader.GetG8Name();
            var rateCurrencyISO = reader.GetCurrencyG22();
            var rateCurrency = UnitOfWork.Catalogs.Currency.GetByAlpha3Code(rateCurrencyISO);
            var rate = reader.GetRateG23();

            var allGoodys = reader.GetGoodys();
            var goodys = new List<XD3Goody>();
            // A total item is replaced by its sub-items, so only leaf items become products; the
            // sub-items keep their ParentGoody link for numbering and payment splitting.
            foreach (var goody in allGoodys)
            {
                if (goody.IsTotalGoody)
                {
                    foreach (var subgoody in goody.SubGoodys)
                    {
                        goodys.Add(subgoody);
                    }
                    continue;
                }
                goodys.Add(goody);
            }


            // Groups the products created from sub-items by their parent item, for splitting
            // payments after the loop.
            var holds = new Dictionary<XD3Goody, List<Product>>();

            string[] payableSpecifics = { "ВУ", "ОЧ", "ПУ", "ВВ", "ИУ", "ОП", "ТР", "РП", "ВУ", "УМ" };

            var n = 0;
            foreach (var goody in goodys)
            {
                var tnvedCode = goody.GetG33();
                var tnvedTree = UnitOfWork.Catalogs.TnvedTree.GetByCode(tnvedCode, document.RegNum2.Date);
                var g31 = goody.GetG31();
                // The first item supplies the document-level name, TNVED tree and code.
                if (n == 0)
                {
                    document.NameFinishedProduct = g31.GetCommercialName();
                    document.TnvedTree = tnvedTree;
                    document.TnvedCode = tnvedCode;
                }
                var p = document.Items.Add();

                p.ProductType = ProductType.InvoiceProduct;
                // Sub-items take the parent's item number, so all lines split from one total item
                // share an OrderNum.
                p.OrderNum = goody.ParentGoody != null ? goody.ParentGoody.GetGoodyNum() : goody.GetGoodyNum();
                p.Contractor = counterparty;
                p.TnvedTree = tnvedTree;
                p.TnvedCode = tnvedCode;
                p.Name = g31.GetG311StringValue();
                p.Currency = rateCurrency;
                p.CurrencyRate = rate;

                var g31Formated = g31.GetGoodsGroupInformation();
                decimal quantity = default(decimal);
                var unitCode = "";
                var identG31 = "";

                // Quantities of all G31 entries are summed, the unit comes from the first entry
                // with a non-blank code, and identG31 keeps the identifier of the last entry.
                foreach (var g31Item in g31Formated)
                {
                    quantity += g31Item.GetQuantity();
                    if (string.IsNullOrEmpty(unitCode))
                    {
                        var unit = g31Item.GetUnit();
                        if (unit.Code != null && unit.Code.Trim().Length > 0)
                        {
                            unitCode = unit.Code;
                        }
                    }
                    identG31 = g31Item.GetIdentifier();
                }

                p.QtyWriteOff = quantity;

                if (!string.IsNullOrEmpty(unitCode))
                {
                    p.Unit = UnitOfWork.Catalogs.Unit.GetByCode(unitCode);
                }

                p.IdentifierG31 = identG31;

                var g44 = goody.GetG44();

                var specialDoc = g44.FirstOrDefault(a => a.DocumentCode == "04021" || a.DocumentCode == "04025");
                if (specialDoc != null && !string.IsNullOrEmpty(specialDoc.DocumentNum))
                {
                    // The result is the number, followed by " от " and the date in dd.MM.yyyy when
                    // a date is present; the same format is used for NumDogovor below.
                    p.InvoiceNumber = specialDoc.DocumentNum + (specialDoc.DocumentDate.HasValue ? " от " + specialDoc.DocumentDate.Value.ToString("dd.MM.yyyy") : "");
                }

                var specialDoc730 = g44.FirstOrDefault(a => a.DocumentCode == "03011");
                if (specialDoc730 != null && !string.IsNullOrEmpty(specialDoc730.DocumentNum))
                {
                    p.NumDogovor = specialDoc730.DocumentNum + (specialDoc730.DocumentDate.HasValue ? " от " + specialDoc730.DocumentDate.Value.ToString("dd.MM.yyyy") : "");
                }

                var g40 = goody.GetG40().FirstOrDefault();

                if (g40 != null)
                {
                    // The receipt number is CodeCustom/date/DocNumber, with the date written as
                    // ddMMyy and left empty when it is the default value.
                    p.ReceiptNumDT =
                        $"{g40.CodeCustom}/{(g40.DocDate == default(DateTime) ? "" : g40.DocDate.ToString("ddMMyy"))}" +
                        $"/{g40.DocNumber}";
                    if (!string.IsNullOrEmpty(g40.GoodNumber))
                    {
                        // A dotted GoodNumber such as "3.2" sets DTGoodsNumeric 3 and
                        // DTListNumeric 2. A plain "7" sets only DTGoodsNumeric 7. A value with
                        // more than one dot, or a part that does not parse, leaves the affected
                        // field unset.
                        if (g40.GoodNumber.IndexOf('.') != -1)
                        {
                            var spl = g40.GoodNumber.Split('.');
                            if (spl.Length == 2)
                            {
                                int val1;
                                if (int.TryParse(spl[0], out val1))
                                {
                                    p.DTGoodsNumeric = val1;
                                }
                                int val2;
                                if (int.TryParse(spl[1], out val2))
                                {
                                    p.DTListNumeric = val2;
                                }
                            }
                        }
                        else
                        {
                            int val;
                            if (int.TryParse(g40.GoodNumber, out val))
                            {
                                p.DTGoodsNumeric = val;
                            }
                        }
                    }
                }

                p.priceWriteOff = goody.GetInvoiceCost();
                p.CustomsCostWriteOff = goody.GetCustomsCost();

                p.WeightWriteOff = goody.GetNetto();

                var g37 = goody.GetG37();

                p.Procedure = g37.G37_1 + g37.G37_2 + g37.G37_3;
                // Sub-items read payments from the parent, so every product of one group starts
                // with the parent's full totals; the loop below relies on this when it reads them
                // from prods[0].
                var g47 = goody.ParentGoody == null ? goody.GetG47() : goody.ParentGoody.GetG47();
                // Each payment kind takes the first G47 entry with the given mode code whose
                // payment code is in payableSpecifics; a kind with no such entry leaves its fields
                // unset.
                var payment1 = g47.FirstOrDefault(a => a.PaymentModeCode == "1010" && payableSpecifics.Contains(a.PaymentCode));
                if (payment1 != null)
                {
                    p.Sbor = payment1.PaymentAmount;
                }

                var payment2 = g47.FirstOrDefault(a => a.PaymentModeCode == "2010" && payableSpecifics.Contains(a.PaymentCode));
                if (payment2 != null)
                {
                    p.DutyRate = payment2.RateDisplayed;
                    p.DutySum = payment2.PaymentAmount;
                }

                var payment3 = g47.FirstOrDefault(a => a.PaymentModeCode == "2050" && payableSpecifics.Contains(a.PaymentCode));
                if (payment3 != null)
                {
                    p.AntidempingRate = payment3.RateDisplayed;
                    p.AntidempingSum = payment3.PaymentAmount;
                }

                var payment4 = g47.FirstOrDefault(a => a.PaymentModeCode == "5060" && payableSpecifics.Contains(a.PaymentCode));
                if (payment4 != null)
                {
                    p.NDSRate = payment4.RateDisplayed;
                    p.NDSSum = payment4.PaymentAmount;
                }

                if (goody.ParentGoody != null)
                {
                    List<Product> gList;
                    if (!holds.TryGetValue(goody.ParentGoody, out gList))
                    {
                        gList = new List<Product>();

                        holds.Add(goody.ParentGoody, gList);
                    }

                    gList.Add(p);
                }

                n++;
            }

            // Splits each parent's totals over its products in proportion to QtyWriteOff. When the
            // quantities sum to zero, or all are null, each product gets an equal share instead.
            // Each share is passed through RoundNormalize(2), and whatever the shares miss of the
            // total is added to lastProd, so the parts always add back to the parent amount.
            foreach (var kv in holds)
            {
                var prods = kv.Value;
                var sbor = prods[0].Sbor;
                var duty = prods[0].DutySum;
                var antid = prods[0].AntidempingSum;
                var nds = prods[0].NDSSum;

                var totalQty = default(decimal);
                foreach (var prod in prods)
                {
                    if (prod.QtyWriteOff.HasValue)
                    {
                        totalQty += prod.QtyWriteOff.Value;
                    }
                }

                // When totalQty is zero, totalQty becomes the product count and each partValue is
                // 1, which also keeps the division below from dividing by zero.
                var manyQty = totalQty == default(decimal) ? true : false;

                if (manyQty)
                {
                    totalQty = prods.Count;
                }

                var normalSbor = default(decimal);
                var normalDuty = default(decimal);
                var normalAntid = default(decimal);
                var normalNds = default(decimal);
                Product lastProd = null;
                foreach (var prod in prods)
                {
                    var partValue = manyQty ? 1 : prod.QtyWriteOff.HasValue ? prod.QtyWriteOff.Value : default(decimal);
                    // lastProd, which absorbs the rounding difference, becomes the product with
                    // the largest quantity, taking the first of equal ones. In the equal-share
                    // case each partValue of 1 exceeds the zero or null quantity, so the last
                    // product is used.
                    if (lastProd == null)
                    {
                        lastProd = prod;
                    }
                    else if (lastProd.QtyWriteOff == null || partValue > lastProd.QtyWriteOff)
                    {
                        lastProd = prod;
                    }

                    if (sbor != null)
                    {
                        // For example, a total of 100 over quantities 1, 1 and 1 gives 100 / 3 * 1
                        // per product before RoundNormalize(2); the amount the rounded shares lack
                        // against 100 is then added to lastProd.
                        prod.Sbor = (sbor.Value / totalQty * partValue).RoundNormalize(2);
                        normalSbor += prod.Sbor.Value;
                    }
                    if (duty != null)
                    {
                        prod.DutySum = (duty.Value / totalQty * partValue).RoundNormalize(2);
                        normalDuty += prod.DutySum.Value;
                    }
                    if (antid != null)
                    {
                        prod.AntidempingSum = (antid.Value / totalQty * partValue).RoundNormalize(2);
                        normalAntid += prod.AntidempingSum.Value;
                    }
                    if (nds != null)
                    {
                        prod.NDSSum = (nds.Value / totalQty * partValue).RoundNormalize(2);
                        normalNds += prod.NDSSum.Value;
                    }
                }

                if (sbor != null && lastProd != null)
                {
                    var subs = sbor.Value - normalSbor;
                    lastProd.Sbor += subs;
                }
                if (duty != null && lastProd != null)
                {
                    var subs = duty.Value - normalDuty;
                    lastProd.DutySum += subs;
                }
                if (antid != null && lastProd != null)
                {
                    var subs = antid.Value - normalAntid;
                    lastProd.AntidempingSum += subs;
                }
                if (nds != null && lastProd != null)
                {
                    var subs = nds.Value - normalNds;
                    lastProd.NDSSum += subs;
                }
            }

            document.DocHeader.User = UnitOfWork.Session.UserManager.CurrentUser;
            // The event date follows the registration date, and falls back to now only when no
            // date was read.
            document.DocHeader.EventDate = document.RegNum2 == default(DateTime) ? DateTime.Now : document.RegNum2;

            // Products are prepared only after the header is fully set, because PrepareProduct
            // reads the header's EventDate. Each one is marked Added afterwards, overriding the
            // Unchanged that PrepareProduct sets.
            foreach (var p in document.DocHeader.Products)
            {
                p.DocHeader = document.DocHeader;
                PrepareProduct(p);

                p.State = PersistentState.Added;
            }
            document.DocHeader.State = PersistentState.Added;
            document.State = PersistentState.Added;

            var maxOrderView = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;

            document.Items.SetOrderView(maxOrderView);

            return document;
        }

    }

}
