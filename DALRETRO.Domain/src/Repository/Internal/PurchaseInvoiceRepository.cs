/*
 * Reads purchase invoices with their header and product lines from the database, and builds new
 * unsaved invoices from an XML file or from an xd3 declaration inside a zip archive. Each load
 * path resolves catalog references from stored ids or codes, then sets PersistentState: Unchanged
 * for rows read from the database, Added for imported ones. The xd3 import builds a product tree
 * linked by KeyId and ParentKeyId, fills empty quantities from children, spreads parent payment
 * sums over children by quantity, removes total rows, then prepares every product like a loaded
 * one. Author lookups use a user list read once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity.Core.Mapping;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using DALRETRO.Core;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using Ionic.Zip;
using Ionic.Crc;
using System.Data.Entity;
using Newtonsoft.Json;
using System.Data.Common;
using System.Xml;
using System.Data.Entity.Validation;
using System.Data;
using System.Data.SqlClient;

namespace DALRETRO.Domain.Repository.Internal
{
    /// <summary>
    /// Repository over PurchaseInvoice rows that also reads Product rows through the same
    /// UnitOfWork, and resolves every catalog reference through UnitOfWork.Catalogs.
    /// </summary>
    public class PurchaseInvoiceRepository : GenericRepository<PurchaseInvoice>, IPurchaseInvoiceRepository
    {
        /// <summary>
        /// Snapshot of all users taken once at construction; author lookups search this in-memory
        /// list, so a user added after the repository was created is not found and the header's
        /// User stays null.
        /// </summary>
        private readonly List<User> usersRepo;
        /// <summary>
        /// Used only by LoadProducts, to read a document's product rows by DocumentId.
        /// </summary>
        private readonly IGenericRepository<Product> productsRepo;
        private readonly IGenericRepository<DocHeader> docHeaderRepo;

        public PurchaseInvoiceRepository(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
            // ToList materializes every user right here, so creating the repository costs one read
            // of all users.
            usersRepo = new GenericRepository<User>(unitOfWork).GetAll().ToList();
            productsRepo = new GenericRepository<Product>(unitOfWork);
            docHeaderRepo = new GenericRepository<DocHeader>(unitOfWork);
        }

        /// <summary>
        /// Проверяет наличие документа в БД по регистрационному номеру
        /// </summary>
        /// <param name="regNum1">1-я часть рег. номера</param>
        /// <param name="regNum2">2-я часть рег. номера</param>
        /// <param name="regNum3">3-я часть рег. номера</param>
        /// <param name="isHeld">Вернет True если найденный документ проведен.</param>
        /// <returns>Вернет True если документ с указанным рег. номером существует в БД.</returns>
        public bool DocumentExists(string regNum1, DateTime regNum2, string regNum3, out bool isHeld)
        {
            // isHeld is an out parameter, so it is set first and stays false when no document
            // matches.
            isHeld = false;
            // Time of day is dropped before comparing, so 14:30 on a given day and midnight of
            // that day look up the same RegNum2 value.
            regNum2 = regNum2.Date;
            // Documents whose header is flagged deleted are skipped; when several match, the first
            // in EventDate, Number order decides isHeld, and GetDocuments still prepares every
            // match with its catalog lookups.
            var doc = GetDocuments(a => 
                a.RegNum1 == regNum1
                && a.RegNum2 == regNum2
                && a.RegNum3 == regNum3
                && a.DocHeader.IsDeleted == false
            ).FirstOrDefault();

            if (doc == null)
            {
                return false;
            }

            // Only a value equal to true sets isHeld; if IsHeld is nullable, null counts as not
            // held.
            var val = doc.IsHeld;

            isHeld = (val == true);

            return true;
        }

        public ICollection<PurchaseInvoice> GetDocuments()
        {
            // Include loads DocHeader in the same query, which both the ordering and
            // PrepareDocument read; rows come sorted by header EventDate, then by Number.
            var query = GetAll()
                        .Include(nameof(DocHeader))
                        .OrderBy(d => d.DocHeader.EventDate)
                        .ThenBy(d => d.DocHeader.Number);

            return PrepareDocuments(query);
        }

        public ICollection<PurchaseInvoice> GetDocuments(Expression<Func<PurchaseInvoice, bool>> predicate)
        {
            // The predicate is composed into the query before sorting, so filtering happens in the
            // database and only matching rows reach PrepareDocuments.
            var query = GetAll()
                        .Include(nameof(DocHeader))
                        .Where(predicate)
                        .OrderBy(d => d.DocHeader.EventDate)
                        .ThenBy(d => d.DocHeader.Number);

            return PrepareDocuments(query);
        }

        /// <summary>
        /// Подготавливает список документов для добавления в грид
        /// </summary>
        /// <param name="query">Запрос, вызванный в GetDocuments</param>
        /// <returns>Возвращает готовый к загрузке список деклараций</returns>
        private ICollection<PurchaseInvoice> PrepareDocuments(IEnumerable<PurchaseInvoice> query)
        {
            // Returned as ICollection but built as an ObservableCollection, so a UI bound to it is
            // notified of later adds and removes.
            var documents = new ObservableCollection<PurchaseInvoice>();

            foreach (var document in query.ToList())  //тут обращение к базе
            {
                // Null entries are skipped so PrepareDocument never receives null.
                if (document == null) continue;
                // Each document triggers its own catalog lookups for country, regime, currency,
                // delivery terms and free store, so a large result set costs several lookups per
                // row.
                PrepareDocument(document);

                documents.Add(document);
            }

            return documents;
        }

        /// <summary>
        /// Производит подготовку документа для добавления в грид
        /// </summary>
        /// <param name="document"></param>
        private void PrepareDocument(PurchaseInvoice document)
        {
            // Each catalog reference is loaded only when its id is set; a missing id leaves the
            // navigation property as it was.
            if (document.SrcCountryId.HasValue)
            {
                document.SrcCountry = UnitOfWork.Catalogs.Country.GetById(document.SrcCountryId);
            }

            if (document.RegimeId.HasValue)
            {
                document.Regime = UnitOfWork.Catalogs.GtdRegime.GetById(document.RegimeId);
            }

            if (document.CurrencyID.HasValue)
            {
                document.Currency = UnitOfWork.Catalogs.Currency.GetById(document.CurrencyID);
            }
            // Delivery terms are looked up by id and language together, so an id without a
            // language loads nothing.
            if (document.DeliveryId.HasValue)              
            {                                              
                if (document.DeliveryLang.HasValue)        
                {
                    document.DeliveryTerms = UnitOfWork.Catalogs.DeliveryTermsCatalog.GetByID(document.DeliveryId, document.DeliveryLang);
                }
            }                                              
                                                           
            if (document.FreeStoreID.HasValue)             
            {                                              
                document.FreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID(document.FreeStoreID.Value);
            }                                              
                                                           
            // The author is resolved from the cached user list; no match leaves User null.
            if (document.DocHeader != null)                
            {
                document.DocHeader.User = usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
                // States are set after all assignments above, so the document and its header leave
                // this method as Unchanged whatever those assignments did to them.
                document.DocHeader.State = PersistentState.Unchanged;
            }

            document.State = PersistentState.Unchanged;
        }

        /// <summary>
        /// Возвращает документ с указанным идентификатором
        /// </summary>
        /// <param name="id">Идентификатор документа</param>
        /// <returns></returns>
        public PurchaseInvoice GetDocumentById(Guid id)
        {
            // FirstOrDefault() gives null when no document has this id, and null is then returned.
            var document = GetAll(e => e.ID == id)
                        .Include(nameof(DocHeader))
                        .Select(e => e)
                        .FirstOrDefault();

            if (document == null)
            {
                return null;
            }

            // Same reference loading as PrepareDocument, kept inline here so that the states can
            // be set only after LoadProducts has run, instead of before it as PrepareDocument
            // would do.
            if (document.SrcCountryId.HasValue)
            {
                document.SrcCountry = UnitOfWork.Catalogs.Country.GetById(document.SrcCountryId);
            }

            if (document.RegimeId.HasValue)
            {
                document.Regime = UnitOfWork.Catalogs.GtdRegime.GetById(document.RegimeId);
            }

            if (document.CurrencyID.HasValue)
            {
                document.Currency = UnitOfWork.Catalogs.Currency.GetById(document.CurrencyID);
            }
            if (document.DeliveryId.HasValue)
            {
                if (document.DeliveryLang.HasValue)
                {
                    document.DeliveryTerms = UnitOfWork.Catalogs.DeliveryTermsCatalog.GetByID(document.DeliveryId, document.DeliveryLang);
                }
            }

            if (document.FreeStoreID.HasValue)
            {
                document.FreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID(document.FreeStoreID.Value);
            }

            if (document.DocHeader != null)
            {
                // As in PrepareDocument, User stays null if the author is not in the cached user
                // list.
                document.DocHeader.User = usersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
            }

            // isNew is true here, so Items is neither cleared nor refilled; products are read and
            // prepared, and only the next OrderView is passed to Items.
            LoadProducts(document, true);
            if (document.DocHeader != null)
            {
                // Header and document are marked Unchanged only after the products are loaded.
                document.DocHeader.State = PersistentState.Unchanged;
            }
                
            document.State = PersistentState.Unchanged;

            return document;
        }

        public PurchaseInvoice LoadDocument(PurchaseInvoice document)
        {
            // Null in gives null out, with no database access.
            if (document == null)
            {
                return null;
            }

            // isNew false clears Items and refills it from the database, so any unsaved items in
            // the collection are dropped.
            LoadProducts(document, false);

            // DocHeader is dereferenced without a check, so a document passed here must already
            // have its header.
            document.DocHeader.State = PersistentState.Unchanged;
            document.State = PersistentState.Unchanged;

            return document;
        }

        private void LoadProducts(PurchaseInvoice document, bool isNew = true)
        {
            // Stays 0 when the document has no products, which gives a next OrderView of 1.
            int maxOrdeview = 0;
            // Products are matched on the header id, not the invoice id, and read in OrderView
            // order so the last row holds the largest value.
            var products = productsRepo.GetAll(p => p.DocumentId == document.HeaderId)
                            .OrderBy(p => p.OrderView);

            if (!isNew)
            {
                // Only the reload path empties Items before re-adding.
                document.Items.Clear();
            }
            foreach (var product in products.ToList())
            {
                // PrepareProduct reads DocHeader.EventDate, so the header must be attached before
                // preparing.
                product.DocHeader = document.DocHeader;
                PrepareProduct(product);

                if (!isNew)
                {
                    document.Items.Add(product);
                }
                // Because of the ordering, the last assigned value is the highest OrderView; for
                // rows with 1, 2 and 5 it ends at 5 and 6 is passed on.
                maxOrdeview = product.OrderView;
            }

            maxOrdeview++;
            // SetOrderView receives the number the next added item should get.
            document.Items.SetOrderView(maxOrdeview);
        }
        private void PrepareProduct(Product p)
        {
            // Each reference below is looked up only when its id is set; null ids leave the
            // property untouched.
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
            // Commodity code lookups below are made as of the date part of the header's EventDate.
            var catalogDate = p.DocHeader.EventDate.Date;
            // DopCode is saved before TnvedTree is assigned and written back after, so the
            // original value survives whatever the assignment does to it.
            var dopCode = p.DopCode;

            // Blank or whitespace-only codes skip the lookup and keep any TnvedTree already on the
            // product.
            if (p.TnvedCode != null
            && p.TnvedCode.Trim().Length > 0)
            {
                p.TnvedTree = UnitOfWork.Catalogs.TnvedTree.GetByCode(p.TnvedCode, catalogDate);
                p.DopCode = dopCode;
            }
            // The extra code is resolved inside the tree node found above, at the same catalog
            // date; it needs both a node and a non-blank DopCode.
            if (p.TnvedTree != null
            && p.DopCode != null
            && p.DopCode.Trim().Length > 0)
            {
                p.TnvedDopCode = p.TnvedTree.FindDopCode(catalogDate, p.DopCode);
            }
            if (p.PackingViewId.HasValue)
            {
                p.PackingView = UnitOfWork.Catalogs.PackingView.GetById(p.PackingViewId);
            }
            // CodePack, IndivPack and PalletePack come from the same PackingView catalog as
            // PackingView, each under its own id.
            if(p.CodePackID.HasValue)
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
            // UnitId loads into TnvedUnit, while QtyTranspUnitId loads into Unit.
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

            // Each weight or quantity that has a value is passed through Normalize and written
            // back; null values stay null.
            if (p.Brutto != null)
            {
                p.Brutto = p.Brutto.Value.Normalize();
            }
            if (p.Netto != null)
            {
                p.Netto = p.Netto.Value.Normalize();
            }
            if (p.NettoWp != null)
            {
                p.NettoWp = p.NettoWp.Value.Normalize();
            }
            if (p.QtyTransp != null)
            {
                p.QtyTransp = p.QtyTransp.Value.Normalize();
            }
            if (p.PhysicalQty1 != null)
            {
                p.PhysicalQty1 = p.PhysicalQty1.Value.Normalize();
            }
            if (p.PhysicalQty2 != null)
            {
                p.PhysicalQty2 = p.PhysicalQty2.Value.Normalize();
            }
            if (p.EnergyValue != null)
            {
                p.EnergyValue = p.EnergyValue.Value.Normalize();
            }

            // Marked Unchanged here; the import paths overwrite this with Added afterwards.
            p.State = PersistentState.Unchanged;
        }

        public void SaveFile(PurchaseInvoice document, string fileName)
        {
            // The whole document goes through DALRETRO.Core.Serializer; XElement.Save creates the
            // file or overwrites an existing one.
            var element = DALRETRO.Core.Serializer.Serialize(document);
            element.Save(fileName);
        }

        public PurchaseInvoice LoadFile(string fileName)
        {
            // Counterpart of SaveFile; parse errors from XDocument.Load propagate to the caller.
            XDocument xDoc = XDocument.Load(fileName);
            return LoadXml(xDoc);
        }

        public PurchaseInvoice LoadXml(XDocument doc)
        {
            // The header is created up front so the deserializer and PrepareDocument have a
            // DocHeader to fill.
            PurchaseInvoice document = new PurchaseInvoice
                                        {
                                            DocHeader = new DocHeader(),
                                        };
            DALRETRO.Core.Serializer.Deserialize(document, doc);

            // An imported document always starts as not held, whatever the file contained.
            document.IsHeld = false;
            // PrepareDocument sets Unchanged states that are replaced by Added below, so this call
            // must stay before those assignments.
            PrepareDocument(document);
            // Author and event date come from the current session and clock, not from the file.
            document.DocHeader.User = UnitOfWork.Session.UserManager.CurrentUser;
            document.DocHeader.EventDate = DateTime.Now;

            // Each product gets the header link before PrepareProduct, which reads the header's
            // EventDate.
            foreach (var product in document.DocHeader.Products)
            {
                product.DocHeader = document.DocHeader;
                PrepareProduct(product);
                product.State = PersistentState.Added;
            }

            document.DocHeader.State = PersistentState.Added;
            document.State = PersistentState.Added;
            // The next OrderView is the largest imported OrderView plus one, or 1 with no
            // products; imported values 3 and 7 give 8.
            int maxOrdeview = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
            document.Items.SetOrderView(maxOrdeview);

            return document;
        }

        public PurchaseInvoice LoadXD3File(string fileName)
        {
            // Existence and zip format are checked first, so those cases throw their own
            // exceptions before ZipFile.Read runs.
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("File not exists.", fileName);
            }
            if (!ZipFile.IsZipFile(fileName))
            {
                throw new Exception("File is not zip.");
            }

            // В zip-архиве в несжатом виде содержится файл xd3 с деталями таможенного документа

            XDocument xDoc;
            using (ZipFile zipFile = ZipFile.Read(fileName))
            {
                // The entry is looked up by the exact name xd3 and parsed straight from its stream
                // while the archive is still open.
                using (CrcCalculatorStream reader = zipFile["xd3"].OpenReader())
                {
                    xDoc = XDocument.Load(reader);
                }
            }

            // Section is set to 1 for every xd3 import.
            PurchaseInvoice document = new PurchaseInvoice
            {
                DocHeader = new DocHeader(),
                Section = 1
            };

            // Catalog lookups use today's date unless the declaration date is found below; every
            // lookup after the gA block depends on it, so gA must be read first.
            DateTime catalogDate = DateTime.Today;

            XElement rootElement = xDoc.Root;

            XElement elGA = rootElement.Element("gA");
            if (elGA != null)
            {
                XElement elDate = elGA.Element("Date");                             // Дата ДТ
                if (elDate != null
                && !string.IsNullOrEmpty(elDate.Value))
                {
                    // The declaration date becomes both the second registration number part and
                    // the catalog date; ParseDateFromXD3 throws on a malformed value.
                    document.RegNum2 = ParseDateFromXD3(elDate.Value);
                    catalogDate = document.RegNum2;
                }

                XElement elRegNum1 = elGA.Element("TO");                            // Регистрационный номер таможенного органа
                if (elRegNum1 != null)
                {
                    document.RegNum1 = elRegNum1.Value;
                }

                XElement elRegNum3 = elGA.Element("Num");                            // Уникальный номер ДТ
                if (elRegNum3 != null)
                {
                    document.RegNum3 = elRegNum3.Value;
                }
            }

            XElement elRegime = rootElement.Element("Regime");
            if (elRegime != null)
            {
                XElement elDirection = elRegime.Element("DirectionName");           // Направление цремещения
                XElement elRegimeCode = elRegime.Element("RegimeCode");             // Код процедуры
                bool isNothingToDo = false;
                // Both direction and procedure code are required; a direction other than ИМ or ЭК,
                // or a non-numeric code, leaves Regime unset.
                if (elDirection != null
                && elRegimeCode != null)
                {
                    GtdDirectionEnum directionEnum = GtdDirectionEnum.Import;
                    switch (elDirection.Value)
                    {
                        case "ИМ":
                            directionEnum = GtdDirectionEnum.Import;
                            break;
                        case "ЭК":
                            directionEnum = GtdDirectionEnum.Export;
                            break;
                        default:
                            isNothingToDo = true;
                            break;
                    }
                    if (!isNothingToDo)
                    {
                        int regimeCode;
                        if (int.TryParse(elRegimeCode.Value, out regimeCode))
                        {
                            document.Regime = UnitOfWork.Catalogs.GtdRegime.FindRegime(directionEnum, regimeCode);
                        }
                    }
                }
            }

            XElement elG15 = rootElement.Element("g15");
            if (elG15 != null)
            {
                XElement elCustomCode = elG15.Element("Code");                      // Код страны отправления/назначения
                if (elCustomCode != null
                && !string.IsNullOrEmpty(elCustomCode.Value))
                {
                    // The country is looked up by its two-letter code as of catalogDate.
                    document.SrcCountry = UnitOfWork.Catalogs.Country.GetByAlpha2Code(catalogDate, elCustomCode.Value);
                }
            }
            XElement elG22 = rootElement.Element("g22");
            if (elG22 != null)
            {
                XElement elG22Currency = elG22.Element("Currency");
                if (elG22Currency != null)
                {
                    XElement elG22CurrencyCode = elG22Currency.Element("Code");
                    if (elG22CurrencyCode != null
                    && !string.IsNullOrEmpty(elG22CurrencyCode.Value))
                    {
                        // The currency is looked up by its three-letter code; no date is passed.
                        document.Currency = UnitOfWork.Catalogs.Currency.GetByAlpha3Code(elG22CurrencyCode.Value);
                    }
                }
            }
            XElement elG20 = rootElement.Element("g20");
            if (elG20 != null)
            {
                XElement elG20Code = elG20.Element("Code");                         // Код условия поставки
                if (elG20Code != null)
                {
                    // An empty Code still triggers a lookup, unlike the country and currency
                    // blocks, which skip empty values.
                    document.DeliveryTerms = UnitOfWork.Catalogs.DeliveryTermsCatalog.GetByCode(elG20Code.Value);
                }
                XElement elG20Name = elG20.Element("Name");                         // Место поставки
                if (elG20Name != null)
                {
                    document.DeliveryPlace = elG20Name.Value;
                }
                XElement elG20PlacePer = elG20.Element("PlacePer");                 // Место перехода права собственности
                if (elG20PlacePer != null)
                {
                    document.DeliveryTransferPlace = elG20PlacePer.Value;
                }
            }

            XElement elG2 = rootElement.Element("g2");
            if (elG2 != null)
            {
                XElement elOrgName = elG2.Element("OrganizationName");              // Грузоотправитель
                // OrganizationName wins; ShortName is used only when it is missing or empty, and
                // with neither Consignor stays unset.
                if (elOrgName != null
                && !string.IsNullOrEmpty(elOrgName.Value))
                {
                    document.Consignor = elOrgName.Value;
                }
                else
                {
                    XElement elShortName = elG2.Element("ShortName");
                    if (elShortName != null
                    && !string.IsNullOrEmpty(elShortName.Value))
                    {
                        document.Consignor = elShortName.Value;
                    }
                }
            }
            XElement elG23 = rootElement.Element("g23");
            if (elG23 != null
            && !string.IsNullOrEmpty(elG23.Value))
            {
                // Text that does not parse becomes a rate of 0 through ParseDecimalFromXD3.
                document.CurrencyRate = ParseDecimalFromXD3(elG23.Value);
            }
            // Goodys holds the declared goods items; ListGoodys, read once here, holds lines that
            // point back to a total goods item through TotalGoodyID.
            XElement elGoodies = rootElement.Element("Goodys");
            XElement elList = rootElement.Element("ListGoodys");
            if (elGoodies != null)
            {
                var items = elGoodies.Elements("Item");
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        // Only the exact value 1 marks a total item; anything else, including a
                        // missing element, takes the simple path.
                        XElement elIsTotalGoody = item.Element("IsTotalGoody");
                        if (elIsTotalGoody != null
                        && elIsTotalGoody.Value == "1")
                        {
                            // Total items get their own payments but no g31 lines; their children
                            // come from ListGoodys instead.
                            Product totalProduct = AddProductFromXD3(document, null, ProductType.TotalProduct, item, catalogDate);
                            XElement elID = item.Element("ID");
                            // Guid.Parse throws on a non-empty malformed ID; an absent or empty ID
                            // gives Guid.Empty, and then no children are attached.
                            Guid totalGoodyId = elID == null || string.IsNullOrEmpty(elID.Value) ? Guid.Empty : Guid.Parse(elID.Value);
                            if (totalGoodyId != Guid.Empty && elList != null)
                            {
                                var listItems = elList.Elements("Item");
                                if (listItems != null)
                                {
                                    // Numbering restarts at 1 for each total item and counts only
                                    // matching list lines, so the second matching line gets 2 even
                                    // if unrelated lines come between.
                                    int dtListNumeric = 0;
                                    foreach (var listItem in listItems)
                                    {
                                        XElement elTotalGoodyID = listItem.Element("TotalGoodyID");
                                        // An empty TotalGoodyID maps to Guid.Empty, which can
                                        // never match here because totals with Guid.Empty are
                                        // skipped above.
                                        Guid totalGoodyIDOfList = elTotalGoodyID == null || string.IsNullOrEmpty(elTotalGoodyID.Value) ? Guid.Empty : Guid.Parse(elTotalGoodyID.Value);
                                        if (totalGoodyId == totalGoodyIDOfList)
                                        {
                                            dtListNumeric++;
                                            Product subProduct = AddProductFromXD3(document, totalProduct, ProductType.SubProduct, listItem, catalogDate, dtListNumeric);
                                            // Each sub-product then gets InvoiceProduct children
                                            // from its own g31 list.
                                            FillProductsFromG31XD3(document, subProduct, totalProduct, listItem, catalogDate);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Simple items become top-level products with their own payments and
                            // g31 children.
                            Product product = AddProductFromXD3(document, null, ProductType.SimpleProduct, item, catalogDate);
                            FillProductsFromG31XD3(document, product, null, item, catalogDate);
                        }
                    }
                }
            }

            // Quantities are filled bottom-up before any payment is spread, since the spreading
            // weights each child by QtyTransp.
            DoSumQty(document.Items.ToList());

            // First pass: each total product's payment sums are spread over its sub-products in
            // proportion to QtyTransp, then the total row itself is removed.
            foreach (Product noTotalProduct in document.Items.Where(a => a.ProductType == ProductType.TotalProduct).ToList())
            {
                decimal sumSbor = 0;
                decimal sumDuty = 0;
                decimal sumAntidemp = 0;
                decimal sumNds = 0;
                Product maxProduct = null;

                // Children are found by ParentKeyId, which AddProductFromXD3 set to the total's
                // KeyId.
                List<Product> productOfTotal = document.Items.Where(a => a.ParentKeyId == noTotalProduct.KeyId).ToList();

                decimal sumQtyTransp = 0;
                foreach (Product item in productOfTotal)
                {
                    if (item.QtyTransp != null)
                    {
                        sumQtyTransp += (decimal)item.QtyTransp;
                    }
                }
                // If no child has a non-zero quantity, every child weighs 1 and the sums split
                // evenly; three children and a Sbor of 90 give 30 each.
                bool qtyPropByCount = sumQtyTransp == 0;
                if (qtyPropByCount)
                {
                    sumQtyTransp = productOfTotal.Count;
                }

                foreach (Product item in productOfTotal)
                {
                    // The child's weight is its QtyTransp, 0 when null, or 1 in count mode.
                    decimal valueToProp = qtyPropByCount ? 1 : (item.QtyTransp == null ? 0 : (decimal)item.QtyTransp);

                    // maxProduct receives the rounding remainder later; a child replaces the
                    // current candidate when the candidate's QtyTransp is null or below the
                    // child's weight.
                    if (maxProduct == null)
                    {
                        maxProduct = item;
                    }
                    else
                    {
                        if (maxProduct.QtyTransp == null
                        || valueToProp > (decimal)maxProduct.QtyTransp)
                        {
                            maxProduct = item;
                        }
                    }

                    if (noTotalProduct.Sbor != null)
                    {
                        // Each share is parent sum divided by total weight times the child's
                        // weight, passed through RoundNormalize(2); a Sbor of 100 over weights 2
                        // and 3 gives 40 and 60.
                        item.Sbor = (noTotalProduct.Sbor / sumQtyTransp * valueToProp).RoundNormalize(2);
                        sumSbor += (decimal)item.Sbor;
                    }
                    if (noTotalProduct.DutySum != null)
                    {
                        // Rate text is copied unchanged to every child; only the sums are divided.
                        item.DutyRate = noTotalProduct.DutyRate;
                        item.DutySum = (noTotalProduct.DutySum / sumQtyTransp * valueToProp).RoundNormalize(2);
                        sumDuty += (decimal)item.DutySum;
                    }
                    if (noTotalProduct.AntidempingSum != null)
                    {
                        item.AntidempingRate = noTotalProduct.AntidempingRate;
                        item.AntidempingSum = (noTotalProduct.AntidempingSum / sumQtyTransp * valueToProp).RoundNormalize(2);
                        sumAntidemp += (decimal)item.AntidempingSum;
                    }
                    if (noTotalProduct.NDSSum != null)
                    {
                        item.NDSRate = noTotalProduct.NDSRate;
                        item.NDSSum = (noTotalProduct.NDSSum / sumQtyTransp * valueToProp).RoundNormalize(2);
                        sumNds += (decimal)item.NDSSum;
                    }
                }

                // The difference between the parent sum and the summed shares goes to maxProduct,
                // so the children add up to the parent; if three equal shares of 100 come back as
                // 33.33, the remaining 0.01 is added there.
                if (maxProduct != null)
                {
                    if (noTotalProduct.Sbor != null)
                    {
                        decimal resticket = (decimal)(noTotalProduct.Sbor - sumSbor);
                        maxProduct.Sbor += resticket;
                    }
                    if (noTotalProduct.DutySum != null)
                    {
                        decimal resticket = (decimal)(noTotalProduct.DutySum - sumDuty);
                        maxProduct.DutySum += resticket;
                    }
                    if (noTotalProduct.AntidempingSum != null)
                    {
                        decimal resticket = (decimal)(noTotalProduct.AntidempingSum - sumAntidemp);
                        maxProduct.AntidempingSum += resticket;
                    }
                    if (noTotalProduct.NDSSum != null)
                    {
                        decimal resticket = (decimal)noTotalProduct.NDSSum - sumNds;
                        maxProduct.NDSSum += resticket;
                    }
                }

                // Removing the total leaves only its children, which now carry its sums.
                document.Items.Remove(noTotalProduct);
            }

            // Sub-products lose their parent link, so they become top-level and the next pass
            // treats them like simple products.
            foreach (Product item in document.Items.Where(a => a.ProductType == ProductType.SubProduct).ToList())
            {
                item.ParentKeyId = null;
            }

            // Second pass: every remaining product spreads its sums over its InvoiceProduct
            // children by the same weighting and remainder rule; a product with no children
            // changes nothing, since its child list is empty.
            foreach (Product noTotalProduct in document.Items.ToList())
            {
                decimal sumSbor = 0;
                decimal sumDuty = 0;
                decimal sumAntidemp = 0;
                decimal sumNds = 0;
                Product maxProduct = null;

                // After the links were cleared above, only InvoiceProduct rows still carry a
                // ParentKeyId, pointing to a simple product or a former sub-product.
                List<Product> productOfTotal = document.Items.Where(a => a.ParentKeyId == noTotalProduct.KeyId).ToList();

                decimal sumQtyTransp = 0;
                foreach (Product item in productOfTotal)
                {
                    if (item.QtyTransp != null)
                    {
                        sumQtyTransp += (decimal)item.QtyTransp;
                    }
                }
                bool qtyPropByCount = sumQtyTransp == 0;
                if (qtyPropByCount)
                {
                    sumQtyTransp = productOfTotal.Count;
                }

                foreach (Product item in productOfTotal)
                {
                    decimal valueToProp = qtyPropByCount ? 1 : (item.QtyTransp == null ? 0 : (decimal)item.QtyTransp);

                    if (maxProduct == null)
                    {
                        maxProduct = item;
                    }
                    else
                    {
                        if (maxProduct.QtyTransp == null
                        || valueToProp > (decimal)maxProduct.QtyTransp)
                        {
                            maxProduct = item;
                        }
                    }

                    if (noTotalProduct.Sbor != null)
                    {
                        item.Sbor = (noTotalProduct.Sbor / sumQtyTransp * valueToProp).RoundNormalize(2);
                        sumSbor += (decimal)item.Sbor;
                    }
                    if (noTotalProduct.DutySum != null)
                    {
                        item.DutyRate = noTotalProduct.DutyRate;
                        item.DutySum = (noTotalProduct.DutySum / sumQtyTransp * valueToProp).RoundNormalize(2);
                        sumDuty += (decimal)item.DutySum;
                    }
                    if (noTotalProduct.AntidempingSum != null)
                    {
                        item.AntidempingRate = noTotalProduct.AntidempingRate;
                        item.AntidempingSum = (noTotalProduct.AntidempingSum / sumQtyTransp * valueToProp).RoundNormalize(2);
                        sumAntidemp += (decimal)item.AntidempingSum;
                    }
                    if (noTotalProduct.NDSSum != null)
                    {
                        item.NDSRate = noTotalProduct.NDSRate;
                        item.NDSSum = (noTotalProduct.NDSSum / sumQtyTransp * valueToProp).RoundNormalize(2);
                        sumNds += (decimal)item.NDSSum;
                    }
                }

                if (maxProduct != null)
                {
                    if (noTotalProduct.Sbor != null)
                    {
                        decimal resticket = (decimal)(noTotalProduct.Sbor - sumSbor);
                        maxProduct.Sbor += resticket;
                    }
                    if (noTotalProduct.DutySum != null)
                    {
                        decimal resticket = (decimal)(noTotalProduct.DutySum - sumDuty);
                        maxProduct.DutySum += resticket;
                    }
                    if (noTotalProduct.AntidempingSum != null)
                    {
                        decimal resticket = (decimal)(noTotalProduct.AntidempingSum - sumAntidemp);
                        maxProduct.AntidempingSum += resticket;
                    }
                    if (noTotalProduct.NDSSum != null)
                    {
                        decimal resticket = (decimal)noTotalProduct.NDSSum - sumNds;
                        maxProduct.NDSSum += resticket;
                    }
                }
            }

            // Imported invoices always get the current session user as author.
            document.DocHeader.User = UnitOfWork.Session.UserManager.CurrentUser;
            // Without a declaration date RegNum2 stays DateTime.MinValue, and the event date falls
            // back to now.
            document.DocHeader.EventDate = document.RegNum2 == DateTime.MinValue ? DateTime.Now : document.RegNum2;
                                                                           
            // Same finishing steps as LoadXml: link the header, prepare, mark Added;
            // PrepareProduct resolves the collected codes as of the event date set just above.
            foreach (var product in document.DocHeader.Products)           
            {                                                              
                product.DocHeader = document.DocHeader;
                PrepareProduct(product);
                product.State = PersistentState.Added;
            }
                
            document.DocHeader.State = PersistentState.Added;
            document.State = PersistentState.Added;
            // Same next OrderView rule as in LoadXml.
            int maxOrdeview = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
            document.Items.SetOrderView(maxOrdeview);


            return document;
        }

        private int? GetGoodyNumFromXD3(XElement elGoody)
        {
            // Missing or empty gives null; non-numeric text makes int.Parse throw.
            XElement elGoodyNum = elGoody.Element("GoodyNum");                      // Товарный номер
            if (elGoodyNum != null
            && !string.IsNullOrEmpty(elGoodyNum.Value))
            {
                return (int.Parse(elGoodyNum.Value));
            }
            return null;
        }
        private string GetTnvedFromXD3(XElement elGoody, out TnvedTree tnvedTree, DateTime catalogDate)
        {
            // When the catalog knows the code, the catalog node and its own Code are returned;
            // otherwise the raw text with a null node; no g33 gives an empty string and a null
            // node.
            XElement elG33 = elGoody.Element("g33");                                // Код товара по ТН ВЭД ЕАЭС
            if (elG33 != null
            && !string.IsNullOrEmpty(elG33.Value))
            {
                tnvedTree = UnitOfWork.Catalogs.TnvedTree.GetByCode(elG33.Value, catalogDate);
                if (tnvedTree != null)
                {
                    return tnvedTree.Code;
                }
                return elG33.Value;
            }
            tnvedTree = null;
            return "";
        }
        private decimal? GetG41CountFromXD3(XElement elGoody)
        {
            // Null when g41 or CountValue is missing or empty; text that does not parse gives 0.
            XElement elG41 = elGoody.Element("g41");                                // Количество товаров по графе 41
            if (elG41 != null)
            {
                XElement elValue = elG41.Element("CountValue");
                if (elValue != null
                && !string.IsNullOrEmpty(elValue.Value))
                {
                    return ParseDecimalFromXD3(elValue.Value);
                }
            }
            return null;
        }
        private Unit GetG41UnitFromXD3(XElement elGoody)
        {
            XElement elG41 = elGoody.Element("g41");                                // Единица измерения по графе 41
            if (elG41 != null)
            {
                // The unit code sits at g41/Name/Code and is resolved through the unit catalog,
                // without a date.
                XElement elN = elG41.Element("Name");
                if (elN != null)
                {
                    XElement elC = elN.Element("Code");
                    if (elC != null
                    && !string.IsNullOrEmpty(elC.Value))
                    {
                        return UnitOfWork.Catalogs.Unit.GetByCode(elC.Value);
                    }
                }
            }
            return null;
        }
        private Country GetCountryFromXD3(XElement elGoody, DateTime catalogDate)
        {
            // Uses the same two-letter lookup and catalog date as the document's g15 country.
            XElement elG34 = elGoody.Element("g34");                                // Код страны происхождения товара
            if (elG34 != null)
            {
                XElement elValue = elG34.Element("Code");
                if (elValue != null
                && !string.IsNullOrEmpty(elValue.Value))
                {
                    return UnitOfWork.Catalogs.Country.GetByAlpha2Code(catalogDate, elValue.Value);
                }
            }
            return null;
        }
        private decimal? GetBruttoFromXD3(XElement elGoody)
        {
            XElement elG35 = elGoody.Element("g35");                                // Масса брутто товаров
            // The whole text of g35 is read, with no child element, unlike g41.
            if (elG35 != null
            && !string.IsNullOrEmpty(elG35.Value))
            {
                return ParseDecimalFromXD3(elG35.Value);
            }
            return null;
        }
        private decimal? GetNettoFromXD3(XElement elGoody)
        {
            XElement elG38 = elGoody.Element("g38");                                // Масса нетто товаров
            if (elG38 != null
            && !string.IsNullOrEmpty(elG38.Value))
            {
                return ParseDecimalFromXD3(elG38.Value);
            }
            return null;
        }
        private decimal? GetInvoiceFromXD3(XElement elGoody)
        {
            XElement elG42 = elGoody.Element("g42");                                // Фактурная стоимость товара
            if (elG42 != null)
            {
                // Invoice cost is read from g42/Count; missing gives null.
                XElement elCount = elG42.Element("Count");
                if (elCount != null
                && !string.IsNullOrEmpty(elCount.Value))
                {
                   return ParseDecimalFromXD3(elCount.Value);
                }
            }
            return null;
        }
        private decimal? GetCustomsCostFromXD3(XElement elGoody)
        {
            // The whole text of g45 is read as the customs cost.
            XElement elG45 = elGoody.Element("g45");                                // Таможенная стоимость товаров по графе 45
            if (elG45 != null
            && !string.IsNullOrEmpty(elG45.Value))
            {
                return ParseDecimalFromXD3(elG45.Value);
            }
            return null;
        }
        private G44Data GetG44FromXD3(XElement elGoody)
        {
            // Fields stay null unless a matching item is found, so the product's G44 fields become
            // null too.
            G44Data g44 = new G44Data();

            XElement elG44 = elGoody.Element("g44");                                // Графа 44
            if (elG44 != null)
            {
                XElement elCurrentGroup = elG44.Element("List");                        // Общие сведения о документах для группы товаров
                if (elCurrentGroup != null)
                {
                    var items = elCurrentGroup.Elements("Item");
                    if (items != null)
                    {
                        // Only the first contract-coded and the first invoice-coded item are used;
                        // later ones are ignored.
                        bool bHaveContractName = false;                 // Нашли ли номер контракта
                        bool bHaveInvoiceName = false;                  // Нашли ли номер инвойса
                        foreach (var item in items)
                        {
                            XElement elDocumentCode = item.Element("DocumentCode");     // Код вида документа
                            string documentCode = elDocumentCode == null ? "" : elDocumentCode.Value;

                            // Code 03011 fills the contract fields and 04021 or 04025 the invoice
                            // fields; items with any other code are skipped.
                            bool contractCode = documentCode == "03011";
                            bool invoiceCode = documentCode == "04021" || documentCode == "04025";

                            if (contractCode || invoiceCode)
                            {
                                DateTime? documentDate = null;                          // Дата выдачи
                                XElement elDocumentDate = item.Element("DocumentDate"); // Дата выдачи
                                if (elDocumentDate != null
                                && !string.IsNullOrEmpty(elDocumentDate.Value))
                                {
                                    // A malformed date throws from ParseDateFromXD3 and aborts the
                                    // whole import.
                                    documentDate = ParseDateFromXD3(elDocumentDate.Value);
                                }
                                string documentName = "";
                                XElement elDocumentNum = item.Element("DocumentNum");   // Номер документа
                                if (elDocumentNum != null)
                                {
                                    documentName = elDocumentNum.Value;
                                }
                                string documentMark = "";
                                XElement elPriznacDocNum = item.Element("PriznacDocNum");   // Признак номера документа
                                if (elPriznacDocNum != null
                                && !string.IsNullOrEmpty(elPriznacDocNum.Value))
                                {
                                    // The sign value is shifted down by one, so 1 becomes 0 and 4
                                    // becomes 3, while 0 and any unknown value add no suffix.
                                    switch (elPriznacDocNum.Value)
                                    {
                                        case "0":
                                            documentMark = "";
                                            break;
                                        case "1":
                                            documentMark = "0";
                                            break;
                                        case "2":
                                            documentMark = "1";
                                            break;
                                        case "3":
                                            documentMark = "2";
                                            break;
                                        case "4":
                                            documentMark = "3";
                                            break;
                                    }
                                }
                                // Code 03011 with sign 2 and number A-5 gives "03011/1 A-5"; a
                                // missing sign or number drops its part.
                                string name = documentCode;
                                if (!string.IsNullOrEmpty(documentMark))
                                {
                                    name += "/" + documentMark;
                                }
                                if (!string.IsNullOrEmpty(documentName))
                                {
                                    name += " " + documentName;
                                }

                                // A contract item fills only the contract fields and an invoice
                                // item only the invoice fields.
                                if (!bHaveContractName && contractCode)
                                {
                                    g44.G44ContractName = name;
                                    g44.G44ContractDate = documentDate;
                                    bHaveContractName = true;
                                }
                                else if (!bHaveInvoiceName && invoiceCode)
                                {
                                    g44.G44InvoiceName = name;
                                    g44.G44InvoiceDate = documentDate;
                                    bHaveInvoiceName = true;
                                }
                                // The scan stops as soon as both have been found.
                                if (bHaveContractName
                                && bHaveInvoiceName)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return g44;
        }
        private G47Data GetG47FromXD3(XElement elGoody)
        {
            // Each field stays null unless a matching item is seen.
            G47Data g47 = new G47Data();

            XElement elG47 = elGoody.Element("g47");                                // Графа 47
            if (elG47 != null)
            {
                XElement elList = elG47.Element("List");                                // Список начислений по товару
                if (elList != null)
                {
                    var items = elList.Elements("Item");
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            XElement elPaymentModeCode = item.Element("PaymentModeCode");       // Код вида начисления
                            // Missing elements become empty strings, which never match any code
                            // below.
                            string code = elPaymentModeCode == null ? "" : elPaymentModeCode.Value;
                            XElement elRateDisplayed = item.Element("RateDisplayed");           // Ставка ввиде текста
                            string rateDisplayed = elRateDisplayed == null ? "" : elRateDisplayed.Value;
                            decimal? sum = null;                                                // Сумма платежа
                            XElement elPaymentAmount = item.Element("PaymentAmount");           // Сумма платежа
                            if (elPaymentAmount != null
                            && !string.IsNullOrEmpty(elPaymentAmount.Value))
                            {
                                // A missing or empty amount stays null; text that does not parse
                                // gives 0.
                                sum = ParseDecimalFromXD3(elPaymentAmount.Value);
                            }
                            XElement elPaymentCode = item.Element("PaymentCode");               // Код вида платежа
                            string specific = elPaymentCode == null ? "" : elPaymentCode.Value;

                            // A charge counts only when its PaymentCode is in payableSpecifics; if
                            // several items share a PaymentModeCode, the last one wins.
                            if (code == "1010" && payableSpecifics.Contains(specific))  // Если это сбор
                            {
                                g47.Sbor = sum;
                            }
                            else if (code == "2010" && payableSpecifics.Contains(specific))  // Если это пошлина
                            {
                                g47.DutyRate = rateDisplayed;
                                g47.DutySum = sum;
                            }
                            else if (code == "2050" && payableSpecifics.Contains(specific))  // Если это антидемпинг
                            {
                                g47.AntidempingRate = rateDisplayed;
                                g47.AntidempingSum = sum;
                            }
                            else if (code == "5060" && payableSpecifics.Contains(specific))  // Если это НДС
                            {
                                g47.NDSRate = rateDisplayed;
                                g47.NDSSum = sum;
                            }
                        }
                    }
                }
            }
            return g47;
        }
        private string GetGoodsDescription(XElement elGoody)
        {
            // Empty when g31 or the description element is missing.
            string goodsDescription = "";

            XElement elG31 = elGoody.Element("g31");            // Графа 31
            if (elG31 != null)
            {
                XElement elDesc = elG31.Element("GoodsGroupDescription");           //Описание группы товаров
                if (elDesc != null)
                {
                    XElement elDescrip = elDesc.Element("GoodsDescription");        // Описание товара
                    goodsDescription = elDescrip == null ? "" : elDescrip.Value;
                }
            }

            return goodsDescription;
        }
        private Product AddProductFromXD3(PurchaseInvoice document, Product parentProduct, ProductType productType, XElement elGoody, DateTime catalogDate, int? dtListNumeric = null)
        {
            // The product comes from document.Items.Add(), and the later passes find it by
            // searching Items.
            Product product = document.Items.Add();

            product.ProductType = productType;
            // A fresh KeyId per product; children point at it through ParentKeyId.
            product.KeyId = Guid.NewGuid();
            if (productType == ProductType.SubProduct)
            {
                // parentProduct must be non-null for a SubProduct.
                product.ParentKeyId = parentProduct.KeyId;
            }

            // Блок ссылки на другие товары
            if (productType == ProductType.TotalProduct || productType == ProductType.SimpleProduct)
            {
                product.DTGoodsNumeric = GetGoodyNumFromXD3(elGoody);
            }
            else
            {
                // Sub-products inherit the parent's goods number and carry their own position
                // within the total.
                product.DTGoodsNumeric = parentProduct.DTGoodsNumeric;
                product.DTListNumeric = dtListNumeric;
            }

            // Блок общей нормативно-справочной инотмации
            TnvedTree tnvedTree;
            string tnvedCode = GetTnvedFromXD3(elGoody, out tnvedTree, catalogDate);
            if (tnvedTree != null)
            {
                // Если мы нашли код в справочнике, то надо его прогрузить  
                product.TnvedTree = tnvedTree;
            }
            else
            {
                // Иначе это код без предварительного просмотра веток по классификатору 
                product.TnvedCode = tnvedCode;
            }
            product.Name = GetGoodsDescription(elGoody);
            product.Brutto = GetBruttoFromXD3(elGoody);
            product.Netto = GetNettoFromXD3(elGoody);
            product.InvoiceCost = GetInvoiceFromXD3(elGoody);
            product.CustomsCost = GetCustomsCostFromXD3(elGoody);
            G44Data g44 = GetG44FromXD3(elGoody);
            product.G44ContractName = g44.G44ContractName;
            product.G44ContractDate = g44.G44ContractDate;
            product.G44InvoiceName = g44.G44InvoiceName;
            product.G44InvoiceDate = g44.G44InvoiceDate;

            product.QtyTransp = GetG41CountFromXD3(elGoody);
            product.Unit = GetG41UnitFromXD3(elGoody);
            product.Country = GetCountryFromXD3(elGoody, catalogDate);

            // Only total and simple products read g47; sub-products get their sums later by
            // distribution.
            if (productType == ProductType.TotalProduct || productType == ProductType.SimpleProduct)
            {
                G47Data g47 = GetG47FromXD3(elGoody);
                product.Sbor = g47.Sbor;
                product.DutyRate = g47.DutyRate;
                product.DutySum = g47.DutySum;
                product.AntidempingRate = g47.AntidempingRate;
                product.AntidempingSum = g47.AntidempingSum;
                product.NDSRate = g47.NDSRate;
                product.NDSSum = g47.NDSSum;
            }

            return product;
        }

        private void FillProductsFromG31XD3(PurchaseInvoice document, Product parentProduct, Product totalProduct, XElement elGoody, DateTime catalogDate)
        {
            XElement elG31 = elGoody.Element("g31");            // Графа 31
            if (elG31 != null)
            {
                XElement elDesc = elG31.Element("GoodsGroupDescription");           //Описание группы товаров
                if (elDesc != null)
                {
                    XElement elDescrip = elDesc.Element("GoodsDescription");        // Описание товара
                    string goodsDescription = elDescrip == null ? "" : elDescrip.Value;
                    // The parent's Name is overwritten with the g31 description, or with an empty
                    // string when that element is missing.
                    parentProduct.Name = goodsDescription;

                    XElement elList = elDesc.Element("List");           // Список товаров        
                    if (elList != null)
                    {
                        var items = elList.Elements("Item");
                        if (items != null)
                        {
                            foreach (var item in items)
                            {
                                // Each list line becomes an InvoiceProduct child of parentProduct,
                                // copying its numbers, code, G44 data and country.
                                Product product = document.Items.Add();

                                product.ProductType = ProductType.InvoiceProduct;
                                product.KeyId = Guid.NewGuid();
                                product.ParentKeyId = parentProduct.KeyId;

                                // Блок ссылки на другие товары
                                product.DTGoodsNumeric = parentProduct.DTGoodsNumeric;
                                product.DTListNumeric = parentProduct.DTListNumeric;

                                // Блок общей нормативно-справочной инотмации
                                product.TnvedTree = parentProduct.TnvedTree;
                                // The raw code is copied only when the parent has no catalog node,
                                // as in AddProductFromXD3.
                                if (product.TnvedTree == null)
                                {
                                    product.TnvedCode = parentProduct.TnvedCode;
                                }
                                product.G44ContractName = parentProduct.G44ContractName;
                                product.G44ContractDate = parentProduct.G44ContractDate;
                                product.G44InvoiceName = parentProduct.G44InvoiceName;
                                product.G44InvoiceDate = parentProduct.G44InvoiceDate;
                                product.Country = parentProduct.Country;

                                XElement elGoodsName = item.Element("GoodsName");           // Наименования товаров
                                string name = elGoodsName == null ? "" : elGoodsName.Value;
                                product.Name = name;

                                XElement elQuantity = item.Element("Quantity");             // Количество в единицах измерения
                                if (elQuantity != null
                                && !string.IsNullOrEmpty(elQuantity.Value))
                                {
                                    // A missing quantity leaves QtyTransp null, which the
                                    // distribution counts as weight 0.
                                    product.QtyTransp = ParseDecimalFromXD3(elQuantity.Value);
                                }
                                XElement elUnit = item.Element("Unit");                     // Единица измерения товаров в заявленном количестве
                                if (elUnit != null)
                                {
                                    XElement elCode = elUnit.Element("Code");
                                    if (elCode != null
                                    && !string.IsNullOrEmpty(elCode.Value))
                                    {
                                        product.Unit = UnitOfWork.Catalogs.Unit.GetByCode(elCode.Value);
                                    }
                                }
                                XElement elManufacturer = item.Element("Manufacturer");     // Производитель товаров
                                if (elManufacturer != null)
                                {
                                    product.Manufacturer = elManufacturer.Value;
                                }
                                XElement elBrand = item.Element("GoodsMark");               // Марка
                                if (elBrand != null)
                                {
                                    product.Brand = elBrand.Value;
                                }
                                XElement elModel = item.Element("GoodsModel");              // Модель товаров
                                if (elModel != null)
                                {
                                    product.Model = elModel.Value;
                                }
                                XElement elMarking = item.Element("GoodsMarking");          // Маркировка товаров
                                if (elMarking != null)
                                {
                                    product.ArticleDT = elMarking.Value;
                                }
                                XElement elSerial = item.Element("SerialNumber");           // Серийный номер товаров
                                if (elSerial != null)
                                {
                                    product.SerialNum = elSerial.Value;
                                }
                                XElement elSecrTags = item.Element("DalretroSecretTags");        // Прочие тайные теги
                                if (elSecrTags != null)
                                {
                                    var tagItems = elSecrTags.Elements("Item");
                                    if (tagItems != null)
                                    {
                                        // The scan stops at the first SpecificationData tag: with
                                        // no Value, after reading it, or when the value is not
                                        // valid XML, whose exception is swallowed; IdentifierG31
                                        // is set only when /Data/Product/Identifier exists.
                                        foreach (var tagItem in tagItems)
                                        {
                                            XElement element = tagItem.Element("Name");
                                            if (element != null
                                            && element.Value == "SpecificationData")
                                            {
                                                XElement elValue = tagItem.Element("Value");
                                                if (elValue == null)
                                                {
                                                    break;
                                                }

                                                try
                                                {
                                                    XmlDocument doc = new XmlDocument();
                                                    doc.LoadXml(elValue.Value);
                                                    XmlNode node = doc.SelectSingleNode("/Data/Product/Identifier");
                                                    if (node != null)
                                                    {
                                                        product.IdentifierG31 = node.InnerText;
                                                    }
                                                    break;
                                                }
                                                catch
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void DoSumQty(List<Product> products)
        {
            // Sub-products are summed before totals and simple products, so a total's sum includes
            // quantities its sub-products just received from their invoice lines.
            foreach(var product in products.Where(a => a.ProductType == ProductType.SubProduct).ToList())
            {
                DoSumQtyProduct(product, products);
            }
            foreach (var product in products.Where(a => a.ProductType == ProductType.TotalProduct || a.ProductType == ProductType.SimpleProduct).ToList())
            {
                DoSumQtyProduct(product, products);
            }

        }

        private void DoSumQtyProduct(Product p, List<Product> products)
        {
            // Only a null or zero quantity is replaced; a declared quantity is kept even when the
            // children add up differently.
            if (p.QtyTransp == null
            || p.QtyTransp == 0)
            {
                List<Product> subProducts = products.Where(a => a.ParentKeyId == p.KeyId).ToList();
                if (subProducts.Count > 0)
                {
                    // Summing nullable decimals skips nulls, so children with 2, null and 3 give
                    // 5; the unit becomes the first non-null child unit.
                    p.QtyTransp = subProducts.Sum(a => a.QtyTransp);
                    p.Unit = subProducts.Select(a => a.Unit).Where(a => a != null).FirstOrDefault();
                }
            }
        }

        private DateTime ParseDateFromXD3(string dateStr)
        {
            // Empty input gives DateTime.MinValue, which LoadXD3File reads as no date.
            if(string.IsNullOrEmpty(dateStr))
            {
                return DateTime.MinValue;
            }

            // Without a T the value must be year, month and day as three dash-separated numbers.
            int tInd = dateStr.IndexOf('T');
            if (tInd == -1)
            {
                string[] dateToks = dateStr.Split('-');
                if (dateToks.Length != 3)
                {
                    throw new Exception("Не верный формат даты у значения '" + dateStr + "'");
                }
                // Convert.ToInt32 throws on non-numeric parts, and the DateTime constructor throws
                // on out-of-range values.
                var date = new DateTime(Convert.ToInt32(dateToks[0]), Convert.ToInt32(dateToks[1]), Convert.ToInt32(dateToks[2]));
                return date.Date;
            }
            else
            {
                string[] dateToks = dateStr.Substring(0, tInd).Split('-');
                // The time part must split into exactly four colon-separated numbers, the fourth
                // used as milliseconds, so a three-part time throws; the time is validated but
                // then dropped by .Date.
                string[] timeToks = dateStr.Substring(tInd + 1).Split(':');
                if (dateToks.Length != 3
                || timeToks.Length != 4)
                {
                    throw new Exception("Не верный формат даты у значения '" + dateStr + "'");
                }
                var date = new DateTime(Convert.ToInt32(dateToks[0]), Convert.ToInt32(dateToks[1]), Convert.ToInt32(dateToks[2]), Convert.ToInt32(timeToks[0]), Convert.ToInt32(timeToks[1]), Convert.ToInt32(timeToks[2]), Convert.ToInt32(timeToks[3]));
                return date.Date;
            }
        }

        private decimal ParseDecimalFromXD3(string strValue)
        {
            decimal value;
            // Parses with NumberStyles.Any and a dot as decimal separator; text that does not
            // parse gives 0 instead of an error, so "12.50" gives 12.50 and "abc" gives 0.
            if (decimal.TryParse(strValue, NumberStyles.Any, numberFormat, out value))
            {
                return value;
            }
            return 0;
        }

        /// <summary>
        /// PaymentCode values whose g47 charges are taken; matched by exact string with Contains.
        /// </summary>
        private static string[] payableSpecifics = { "ВУ", "ОЧ", "ПУ", "ВВ", "ИУ", "ОП", "ТР", "РП", "ВУ", "УМ" };

        /// <summary>
        /// Dot-separated number format used for every xd3 decimal, so parsing does not depend on
        /// the machine's culture.
        /// </summary>
        private static NumberFormatInfo numberFormat = new NumberFormatInfo
        {
            CurrencyDecimalSeparator = ".",
            NumberDecimalSeparator = ".",
            PercentDecimalSeparator = "."
        };
    }
}
