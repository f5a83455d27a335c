/*
 * Loads customs-declaration documents together with their DocHeader, then replaces each nullable
 * catalog ID on the document and its products with the matching catalog object. Products are read
 * by the header ID in OrderView order, and the next free OrderView is handed to the document's
 * item collections. Documents read from the database are marked Unchanged. Documents built from an
 * XML file through Serializer, or from an XD3 file through XD3Reader, are resolved the same way
 * but marked Added, so they are treated as new. Users are loaded once per repository instance and
 * then looked up in memory.
 */
namespace DALRETRO.Domain.Repository.Internal
{
  using DALRETRO.Domain.Internal;
  using DALRETRO.Domain.Models.Documents;
  using DALRETRO.Domain.Models.Catalogs;
  using DALRETRO.Domain.Models.Authorize;
  using DALRETRO.Domain.XD3;
  using System;
  using System.Linq;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Data.Entity;
  using System.Xml.Linq;
  using DALRETRO.Domain.Models;
  using DALRETRO.Core;

  /// <summary>
  /// Every query and catalog lookup goes through the UnitOfWork passed to the constructor, so all
  /// of them share the context held by that unit of work.
  /// </summary>
  public class FormatDtRepository : GenericRepository<FormatDt>, IFormatDtRepository
  {
    /// <summary>
    /// Filled on first use of UsersRepo and never reloaded, so users added after that first read
    /// are not seen by this instance.
    /// </summary>
    private List<User> usersRepo;

    private readonly IGenericRepository<Product> productsRepo;
    private readonly IGenericRepository<DocHeader> docHeaderRepo;

    public FormatDtRepository(UnitOfWork unitOfWork)
      : base(unitOfWork)
    {
      // Built on the same UnitOfWork as the base repository, so product queries run in the same
      // context as the document queries.
      productsRepo = new GenericRepository<Product>(unitOfWork);
      docHeaderRepo = new GenericRepository<DocHeader>(unitOfWork);
    }

    /// <summary>
    /// The first read loads the whole user table into a list. Every later read returns that same
    /// list, and author lookups then run in memory.
    /// </summary>
    private List<User> UsersRepo
    {
      get
      {
        if (usersRepo == null)
        {
          usersRepo = new GenericRepository<User>(UnitOfWork).GetAll().ToList();
        }
        return usersRepo;
      }
    }

    public ICollection<FormatDt> GetDocuments()
    {
      // DocHeader is included because sorting and PrepareDocument both read it. Documents are
      // ordered by event date, and documents on the same date by header number.
      var query = GetAll()
        .Include(d => d.DocHeader)
        .OrderBy(d => d.DocHeader.EventDate)
        .ThenBy(d => d.DocHeader.Number);

      return PrepareDocuments(query);
    }

    /// <summary>
    /// The predicate is an expression tree, so it joins the database query and filters rows before
    /// they are ordered and prepared.
    /// </summary>
    public ICollection<FormatDt> GetDocuments(System.Linq.Expressions.Expression<Func<FormatDt, bool>> predicate)
    {
      var query = GetAll()
        .Include(d => d.DocHeader)
        .Where(predicate)
        .OrderBy(d => d.DocHeader.EventDate)
        .ThenBy(d => d.DocHeader.Number);

      return PrepareDocuments(query);
    }

    /// <summary>
    /// Returns an ObservableCollection. An empty query yields an empty collection, not null.
    /// </summary>
    private ICollection<FormatDt> PrepareDocuments(IEnumerable<FormatDt> query)
    {
      var documents = new ObservableCollection<FormatDt>();

      // ToList runs the query to completion first, so the catalog lookups inside PrepareDocument
      // start only after all documents are read.
      foreach (var document in query.ToList())
      {
        if (document == null)
        {
          continue;
        }

        PrepareDocument(document);

        documents.Add(document);
      }

      return documents;
    }

    /// <summary>
    /// Resolves document-level catalog references only; products are not loaded here. When an ID
    /// has no value, the matching navigation property is left as it was.
    /// </summary>
    public void PrepareDocument(FormatDt document)
    {
      if (document.ContrCountryId.HasValue)
      {
        document.ContractCountry = this.UnitOfWork.Catalogs.Country.GetById(document.ContrCountryId);
      }

      if (document.SrcCountryId.HasValue)
      {
        document.SourceCountry = this.UnitOfWork.Catalogs.Country.GetById(document.SrcCountryId);
      }

      if (document.DstCountryId.HasValue)
      {
        document.DestCountry = this.UnitOfWork.Catalogs.Country.GetById(document.DstCountryId);
      }

      if (document.GtdRegimeId.HasValue)
      {
        document.GtdRegime = UnitOfWork.Catalogs.GtdRegime.GetById(document.GtdRegimeId);
      }

      if (document.InvCostCurrencyId.HasValue)
      {
        document.InvCostCurrency = this.UnitOfWork.Catalogs.Currency.GetById(document.InvCostCurrencyId);
      }

      if (document.DocHeader != null)
      {
        // Looked up in the cached user list; User becomes null when no user has the author ID.
        document.DocHeader.User = this.UsersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
        document.DocHeader.State = PersistentState.Unchanged;
      }

      if (document.FreeStoreID.HasValue)
      {
        document.FreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID(document.FreeStoreID.Value);
      }

      // Set after all the assignments above, so the document is reported as unmodified once
      // loading ends.
      document.State = PersistentState.Unchanged;
    }

    /// <summary>
    /// Performs the same lookups as PrepareDocument except InvCostCurrency, and also prepares the
    /// document's products. Returns null when no document has the given ID.
    /// </summary>
    public FormatDt GetDocumentById(Guid id)
    {
      var document = GetAll(e => e.ID == id).Include(d => d.DocHeader).Select(e => e).FirstOrDefault();

      if (document == null)
      {
        return null;
      }

      if (document.ContrCountryId.HasValue)
      {
        document.ContractCountry = this.UnitOfWork.Catalogs.Country.GetById(document.ContrCountryId);
      }

      if (document.SrcCountryId.HasValue)
      {
        document.SourceCountry = this.UnitOfWork.Catalogs.Country.GetById(document.SrcCountryId);
      }

      if (document.DstCountryId.HasValue)
      {
        document.DestCountry = this.UnitOfWork.Catalogs.Country.GetById(document.DstCountryId);
      }

      if (document.GtdRegimeId.HasValue)
      {
        document.GtdRegime = this.UnitOfWork.Catalogs.GtdRegime.GetById(document.GtdRegimeId);
      }

      if (document.DocHeader != null)
      {
        // User stays null if the author ID matches no user.
        document.DocHeader.User = this.UsersRepo.FirstOrDefault(c => c.ID == document.DocHeader.AuthorId);
      }

      // Uses the default isNew = true, so Items is neither cleared nor appended to. The products
      // are still prepared and the next OrderView is set.
      LoadProducts(document);

      // Marked Unchanged after LoadProducts, so the header is reported as unmodified even though
      // LoadProducts assigns it to each product.
      if (document.DocHeader != null)
      {
        document.DocHeader.State = PersistentState.Unchanged;
      }

      if (document.FreeStoreID.HasValue)
      {
        document.FreeStore = UnitOfWork.Catalogs.FreeStores.GetFreeStoreByID(document.FreeStoreID.Value);
      }

      document.State = PersistentState.Unchanged;

      return document;
    }

    /// <summary>
    /// AsNoTracking returns entities detached from the context. No catalog objects or author user
    /// are resolved here; only the products are loaded, also untracked.
    /// </summary>
    public FormatDt GetDocumentByIdForXD3Merge(Guid id)
    {
      var document = GetAll(e => e.ID == id).AsNoTracking().Include(d => d.DocHeader).Select(e => e).FirstOrDefault();

      if (document == null)
      {
        return null;
      }

      LoadProductsForXD3Merge(document);

      if (document.DocHeader != null)
      {
        document.DocHeader.State = PersistentState.Unchanged;
      }

      document.State = PersistentState.Unchanged;

      return document;
    }

    /// <summary>
    /// Reloads the products of a document already held in memory. Items is cleared and refilled
    /// from the database. A non-null document with a null DocHeader throws when its state is set.
    /// </summary>
    public FormatDt LoadDocument(FormatDt document)
    {
      if (document == null)
      {
        return null;
      }

      LoadProducts(document, false);

      document.DocHeader.State = PersistentState.Unchanged;
      document.State = PersistentState.Unchanged;

      return document;
    }

    /// <summary>
    /// Products are read in ascending OrderView order, so lastOrderView ends as the largest value.
    /// For OrderViews 1, 2 and 5 it ends at 5, and 6 becomes the next number. With no products it
    /// stays 0, and the next number is 1.
    /// </summary>
    private void LoadProducts(FormatDt document, bool isNew = true)
    {
      var lastOrderView = 0;

      var products = productsRepo.GetAll(p => p.DocumentId == document.HeaderId).OrderBy(p => p.OrderView);
      // Only a reload (isNew false) clears Items and refills it.
      if (isNew == false)
      {
        document.Items.Clear();
      }

      foreach (var p in products.ToList())
      {
        // Must come before PrepareProduct, which reads p.DocHeader.EventDate for its dated catalog
        // lookups.
        p.DocHeader = document.DocHeader;
        PrepareProduct(p);
        if (isNew == false)
        {
          document.Items.Add(p);
        }
        lastOrderView = p.OrderView;
      }

      lastOrderView++;
      document.Items.SetOrderView(lastOrderView);
    }

    /// <summary>
    /// Returns early without setting any OrderView counter when there is no header. Products are
    /// attached to DocHeader.Products without PrepareProduct, so their catalog navigation
    /// properties are not resolved.
    /// </summary>
    private void LoadProductsForXD3Merge(FormatDt document)
    {
      if (document.DocHeader == null)
      {
        return;
      }

      var lastOrderView = 0;

      // Cleared first, so a repeated call does not add the products twice.
      document.DocHeader.Products.Clear();

      var products = productsRepo.GetAll(p => p.DocumentId == document.HeaderId).AsNoTracking().OrderBy(p => p.OrderView);

      foreach (var p in products.ToList())
      {
        p.DocHeader = document.DocHeader;
        document.DocHeader.Products.Add(p);
        p.State = PersistentState.Unchanged;
        lastOrderView = p.OrderView;
      }

      lastOrderView++;
      document.Items.SetOrderView(lastOrderView);
      // Unlike LoadProducts, this sets the counter on GroupItems as well as on Items.
      document.GroupItems.SetOrderView(lastOrderView);
    }

    /// <summary>
    /// Resolves every product catalog reference whose ID has a value, normalizes the weights and
    /// quantities that are present, and marks the product Unchanged. Requires p.DocHeader to be
    /// set.
    /// </summary>
    private void PrepareProduct(Product p)
    {
      if (p.SupplierId.HasValue)
      {
        p.Supplier = this.UnitOfWork.Catalogs.Supplier.GetById(p.SupplierId);
      }

      if (p.OriginCountryId.HasValue)
      {
        p.Country = this.UnitOfWork.Catalogs.Country.GetById(p.OriginCountryId);
      }

      if (p.CostCurrencyId.HasValue)
      {
        p.Currency = this.UnitOfWork.Catalogs.Currency.GetById(p.CostCurrencyId);
      }

      if (p.InvCostCurrencyId.HasValue)
      {
        p.InvCurrency = this.UnitOfWork.Catalogs.Currency.GetById(p.InvCostCurrencyId);
      }

      if (p.PrefSborId.HasValue)
      {
        p.PreferenceSbor = this.UnitOfWork.Catalogs.Preference.GetById(p.PrefSborId);
      }

      if (p.PrefDutyId.HasValue)
      {
        p.PreferenceDuty = this.UnitOfWork.Catalogs.Preference.GetById(p.PrefDutyId);
      }

      if (p.PrefExciseId.HasValue)
      {
        p.PreferenceExcice = this.UnitOfWork.Catalogs.Preference.GetById(p.PrefExciseId);
      }

      if (p.PrefNdsId.HasValue)
      {
        p.PreferenceNds = this.UnitOfWork.Catalogs.Preference.GetById(p.PrefNdsId);
      }

      if (p.GtdRegimeId.HasValue)
      {
        p.GtdRegime = this.UnitOfWork.Catalogs.GtdRegime.GetById(p.GtdRegimeId);
      }

      // Dated lookups use only the calendar day of the header's event date.
      var reqDate = p.DocHeader.EventDate.Date;

      // DopCode is captured before TnvedTree is assigned and written back afterwards, so the
      // product keeps its stored additional code whatever that assignment does.
      var DopCode = p.DopCode;

      // A null, empty or whitespace-only code skips the lookup and leaves TnvedTree as it was.
      if (p.TnvedCode != null && p.TnvedCode.Trim().Length > 0)
      {
        p.TnvedTree = this.UnitOfWork.Catalogs.TnvedTree.GetByCode(p.TnvedCode, reqDate);
        p.DopCode = DopCode;
      }

      // The additional-code lookup needs both a resolved tree and a non-blank code; otherwise
      // TnvedDopCode is left untouched.
      if (p.TnvedTree != null && p.DopCode != null && p.DopCode.Trim().Length > 0)
      {
        p.TnvedDopCode = p.TnvedTree.FindDopCode(reqDate, p.DopCode);
      }

      // The four packing IDs (PackingViewId, CodePackID, IndivPackId and PalleteID) are all
      // resolved from the PackingView catalog.
      if (p.PackingViewId.HasValue)
      {
        p.PackingView = this.UnitOfWork.Catalogs.PackingView.GetById(p.PackingViewId);
      }

      if (p.CodePackID.HasValue)
      {
        p.CodePack = this.UnitOfWork.Catalogs.PackingView.GetById(p.CodePackID);
      }

      if (p.IndivPackId.HasValue)
      {
        p.IndivPack = this.UnitOfWork.Catalogs.PackingView.GetById(p.IndivPackId);
      }

      if (p.PalleteID.HasValue)
      {
        p.PalletePack = this.UnitOfWork.Catalogs.PackingView.GetById(p.PalleteID);
      }

      // UnitId fills TnvedUnit, while QtyTranspUnitId below fills Unit.
      if (p.UnitId.HasValue)
      {
        p.TnvedUnit = this.UnitOfWork.Catalogs.Unit.GetById(p.UnitId);
      }

      if (p.QtyTranspUnitId.HasValue)
      {
        p.Unit = this.UnitOfWork.Catalogs.Unit.GetById(p.QtyTranspUnitId);
      }

      if (p.PhysicalQtyUnitID1.HasValue)
      {
        p.PhysicalQtyUnit1 = this.UnitOfWork.Catalogs.Unit.GetById(p.PhysicalQtyUnitID1);
      }

      if (p.PhysicalQtyUnitID2.HasValue)
      {
        p.PhysicalQtyUnit2 = this.UnitOfWork.Catalogs.Unit.GetById(p.PhysicalQtyUnitID2);
      }

      if (p.TransportMarkID.HasValue)
      {
        p.TransportMark = this.UnitOfWork.Catalogs.TransportMarks.GetById(p.TransportMarkID);
      }

      if (p.CarCostCurrencyID.HasValue)
      {
        p.CarCostCurrency = this.UnitOfWork.Catalogs.Currency.GetById(p.CarCostCurrencyID);
      }

      if (p.DocID1.HasValue)
      {
        p.Doc1 = this.UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID1);
      }

      if (p.DocID2.HasValue)
      {
        p.Doc2 = this.UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID2);
      }

      if (p.DocID3.HasValue)
      {
        p.Doc3 = this.UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID3);
      }

      if (p.DocID4.HasValue)
      {
        p.Doc4 = this.UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID4);
      }

      if (p.DocID5.HasValue)
      {
        p.Doc5 = this.UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID5);
      }

      if (p.DocID6.HasValue)
      {
        p.Doc6 = this.UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID6);
      }

      if (p.DocID7.HasValue)
      {
        p.Doc7 = this.UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID7);
      }

      if (p.DocID8.HasValue)
      {
        p.Doc8 = this.UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID8);
      }

      if (p.DocID9.HasValue)
      {
        p.Doc9 = this.UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID9);
      }

      if (p.DocID10.HasValue)
      {
        p.Doc10 = this.UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.DocID10);
      }

      if (p.DocumentCountryId1.HasValue)
      {
        p.DocumentCountry1 = this.UnitOfWork.Catalogs.Country.GetById(p.DocumentCountryId1);
      }

      if (p.DocumentCountryId2.HasValue)
      {
        p.DocumentCountry2 = this.UnitOfWork.Catalogs.Country.GetById(p.DocumentCountryId2);
      }

      if (p.DocumentCountryId3.HasValue)
      {
        p.DocumentCountry3 = this.UnitOfWork.Catalogs.Country.GetById(p.DocumentCountryId3);
      }

      if (p.DocumentCountryId4.HasValue)
      {
        p.DocumentCountry4 = this.UnitOfWork.Catalogs.Country.GetById(p.DocumentCountryId4);
      }

      if (p.DocumentCountryId5.HasValue)
      {
        p.DocumentCountry5 = this.UnitOfWork.Catalogs.Country.GetById(p.DocumentCountryId5);
      }

      if (p.DocumentCountryId6.HasValue)
      {
        p.DocumentCountry6 = this.UnitOfWork.Catalogs.Country.GetById(p.DocumentCountryId6);
      }

      if (p.DocumentCountryId7.HasValue)
      {
        p.DocumentCountry7 = this.UnitOfWork.Catalogs.Country.GetById(p.DocumentCountryId7);
      }

      if (p.DocumentCountryId8.HasValue)
      {
        p.DocumentCountry8 = this.UnitOfWork.Catalogs.Country.GetById(p.DocumentCountryId8);
      }

      if (p.DocumentCountryId9.HasValue)
      {
        p.DocumentCountry9 = this.UnitOfWork.Catalogs.Country.GetById(p.DocumentCountryId9);
      }

      if (p.DocumentCountryId10.HasValue)
      {
        p.DocumentCountry10 = this.UnitOfWork.Catalogs.Country.GetById(p.DocumentCountryId10);
      }

      if (p.G40DocID.HasValue)
      {
        p.G40Doc = this.UnitOfWork.Catalogs.DocumentCodeCatalog.GetById(p.G40DocID);
      }

      if (p.G40UnitId.HasValue)
      {
        p.G40Unit = this.UnitOfWork.Catalogs.Unit.GetById(p.G40UnitId);
      }

      if (p.G40CountryID.HasValue)
      {
        p.G40Country = this.UnitOfWork.Catalogs.Country.GetById(p.G40CountryID);
      }

      // DimensionsUnitSprType picks the catalog. The EEC value uses UnitEEC; any other value,
      // including null, uses Unit.
      if (p.DimensionsUnitID.HasValue)
      {
        if (p.DimensionsUnitSprType.HasValue && p.DimensionsUnitSprType.Value == (int)UnitTypeEnum.EEC)
        {
          p.DimensionsUnit = this.UnitOfWork.Catalogs.UnitEEC.GetById(p.DimensionsUnitID);
        }
        else
        {
          p.DimensionsUnit = this.UnitOfWork.Catalogs.Unit.GetById(p.DimensionsUnitID);
        }
      }

      if (p.TraceableGoodsUnitID.HasValue)
      {
        if (p.TraceableGoodsUnitSprType.HasValue && p.TraceableGoodsUnitSprType.Value == (int)UnitTypeEnum.EEC)
        {
          p.TraceableGoodsUnit = this.UnitOfWork.Catalogs.UnitEEC.GetById(p.TraceableGoodsUnitID);
        }
        else
        {
          p.TraceableGoodsUnit = this.UnitOfWork.Catalogs.Unit.GetById(p.TraceableGoodsUnitID);
        }
      }

      if (p.MileageUnitID.HasValue)
      {
        p.MileageUnit = this.UnitOfWork.Catalogs.Unit.GetById(p.MileageUnitID);
      }

      if (p.CarryingCapacityUnitID.HasValue)
      {
        p.CarryingCapacityUnit = this.UnitOfWork.Catalogs.Unit.GetById(p.CarryingCapacityUnitID);
      }

      // Only values that are present are normalized; null weights and quantities stay null.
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

      p.State = PersistentState.Unchanged;
    }

    /// <summary>
    /// Serializes the document to XML and writes it to fileName, replacing any existing file.
    /// </summary>
    public void SaveFile(FormatDt document, string fileName)
    {
      var xdoc = Serializer.Serialize(document);

      xdoc.Save(fileName);
    }

    public FormatDt LoadFile(string fileName)
    {
      XDocument xdoc = XDocument.Load(fileName);

      return this.LoadXml(xdoc);
    }

    /// <summary>
    /// Deserialize fills an existing instance, so a new document with an empty header is created
    /// first. AfterLoadXml then turns the result into a new, unsaved document.
    /// </summary>
    public FormatDt LoadXml(XDocument doc)
    {
      var document = new FormatDt { DocHeader = new DocHeader() };

      Serializer.Deserialize(document, doc);

      return this.AfterLoadXml(document);
    }

    /// <summary>
    /// PrepareDocument marks the document Unchanged, so the Added states must be set after it. The
    /// author becomes the session's current user, replacing any lookup result. EventDate is set
    /// before the product loop, so PrepareProduct resolves dated catalogs as of today.
    /// </summary>
    public FormatDt AfterLoadXml(FormatDt document)
    {
      PrepareDocument(document);
      document.DocHeader.User = this.UnitOfWork.Session.UserManager.CurrentUser;
      document.DocHeader.EventDate = DateTime.Now;

      foreach (var p in document.DocHeader.Products)
      {
        p.DocHeader = document.DocHeader;
        PrepareProduct(p);
        p.State = PersistentState.Added;
      }

      document.DocHeader.State = PersistentState.Added;
      document.State = PersistentState.Added;

      // Uses the maximum OrderView, not the last one read. For products numbered 3 and 7 the next
      // value is 8; with no products it is 1.
      var lastOrderView = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
      document.Items.SetOrderView(lastOrderView);

      return document;
    }

    /// <summary>
    /// Builds a new, unsaved document from an XD3 file. The file is checked for a supported
    /// procedure, header countries and currency are resolved, one product is created per goods
    /// entry, and the same Added-state finishing is applied as for XML loading. The
    /// ignoreIm70Procedure flag rejects the IM-70 procedure.
    /// </summary>
    public FormatDt LoadCSExpenseXD3File(string fileName, bool ignoreIm70Procedure)
    {
      var xreader = new XD3Reader();

      xreader.Load(fileName);

      var document = new FormatDt { DocHeader = new DocHeader() };

      var regnum = xreader.GetRegNum();

      document.RegNum1 = regnum.TO;
      // The event date is the day part of the registration date, and the dated country and TNVED
      // lookups use that date too.
      document.DocHeader.EventDate = regnum.Date.Date;
      document.RegNum3 = regnum.Num;

      var regime = xreader.GetRegime();

      // Both parts must be present before they are trimmed and compared below.
      if (regime.DirectionName == null || regime.RegimeCode == null)
      {
        throw new Exception("Процедура не заполнена.");
      }

      // Direction names are trimmed and compared case-insensitively; regime codes are trimmed and
      // compared exactly. So "им" with " 40 " passes, while "ИМ" with "41" throws.
      if ((!(string.Compare(regime.DirectionName.Trim(), "ИМ", true) == 0 && regime.RegimeCode.Trim() == "40")) &&
          (!(string.Compare(regime.DirectionName.Trim(), "ЭК", true) == 0 && regime.RegimeCode.Trim() == "31")) &&
          (!(string.Compare(regime.DirectionName.Trim(), "ИМ", true) == 0 && regime.RegimeCode.Trim() == "70")) &&
          (!(string.Compare(regime.DirectionName.Trim(), "ИМ", true) == 0 && regime.RegimeCode.Trim() == "77")) &&
          (!(string.Compare(regime.DirectionName.Trim(), "ЭК", true) == 0 && regime.RegimeCode.Trim() == "77")) &&
          (!(string.Compare(regime.DirectionName.Trim(), "ИМ", true) == 0 && regime.RegimeCode.Trim() == "80")))
      {
        throw new Exception("Процедура " + regime.DirectionName + "-" + regime.RegimeCode + " не поддерживается. Можно загружать только ИМ-40, ЭК-31, ИМ-70, ИМ-77, ЭК-77 или ИМ-80.");
      }

      // Checked after the general list, so IM-70 is accepted unless the caller sets the flag.
      if (ignoreIm70Procedure && string.Compare(regime.DirectionName.Trim(), "ИМ", true) == 0 && regime.RegimeCode.Trim() == "70")
      {
        throw new Exception("Процедура ИМ-70 не поддерживается, т.к. включена настройка «Не загружать ДТ с процедурой ИМ-70 при создание документов «Расход ТС» на основе ДТ»");
      }

      // Compares the untrimmed values with plain equality, so a procedure that passed the check
      // above only after trimming or case folding finds no regime, leaving GtdRegime null.
      document.GtdRegime = UnitOfWork.Catalogs.GtdRegime.GetAll().FirstOrDefault(a => a.DirectCode == regime.DirectionName && a.Code.ToString() == regime.RegimeCode);

      // Each country is resolved by its two-letter code as of the registration day; an empty code
      // leaves that country unset.
      var g15 = xreader.GetG15().GetCode();
      if (string.IsNullOrEmpty(g15) == false)
      {
        document.SourceCountry = this.UnitOfWork.Catalogs.Country.GetByAlpha2Code(regnum.Date.Date, g15);
      }

      var g17 = xreader.GetG17().GetCode();
      if (string.IsNullOrEmpty(g17) == false)
      {
        document.DestCountry = this.UnitOfWork.Catalogs.Country.GetByAlpha2Code(regnum.Date.Date, g17);
      }

      var g11 = xreader.GetG11().GetCode();
      if (string.IsNullOrEmpty(g11) == false)
      {
        document.ContractCountry = this.UnitOfWork.Catalogs.Country.GetByAlpha2Code(regnum.Date.Date, g11);
      }

      var currency = xreader.GetCurrencyG22();
      if (string.IsNullOrEmpty(currency) == false)
      {
        document.InvCostCurrency = this.UnitOfWork.Catalogs.Currency.GetByAlpha3Code(currency);
      }

      var goodies = xreader.GetGoodys();

      // A file containing any total entry is rejected before a single product is created.
      if (goodies.Any(a => a.IsTotalGoody))
      {
        throw new Exception("Декларации со списками не поддерживаются");
      }

      foreach (var goodie in goodies)
      {
        var g31 = goodie.GetG31();
        var productName = g31.GetCommercialName();
        var gginfos = g31.GetGoodsGroupInformation();
        var goodyNum = goodie.GetGoodyNum();

        // Each goods entry must carry exactly one item in field 31.1; zero items or more than one
        // throws, and the message names the goods number.
        if (gginfos.Count == 0)
        {
          throw new Exception(string.Format("На товаре №{0} в графе 31.1 нет записей.", goodyNum));
        }

        if (gginfos.Count > 1)
        {
          throw new Exception(string.Format("На товаре №{0} в графе 31.1 количество записей больше одной.", goodyNum));
        }

        var gginfo = gginfos[0];

        var goodiesG40 = goodie.GetG40();

        if (goodiesG40.Count > 1)
        {
          throw new Exception(string.Format("На товаре №{0} в графе 40 количество записей больше одной.", goodyNum));
        }

        // Field 40 is optional; xp40 is null when it has no items.
        var xp40 = goodiesG40.Count == 1 ? goodiesG40[0] : null;

        var product = document.Items.Add();
        product.FSGoodyNum = goodyNum;
        product.Name = gginfo.GetName();

        // A name consisting only of ":" is replaced by the commercial name from field 31.
        if (product.Name != null && product.Name.Trim() == ":")
        {
          product.Name = productName;
        }

        var code = goodie.GetG33();
        var tnved = this.UnitOfWork.Catalogs.TnvedTree.GetByCode(code, regnum.Date.Date);

        product.TnvedTree = tnved;
        // The code is stored even when no TNVED tree node matches it.
        product.TnvedCode = code;

        var countryCode = goodie.GetG34().GetCode();
        if (string.IsNullOrEmpty(countryCode) == false)
        {
          product.Country = this.UnitOfWork.Catalogs.Country.GetByAlpha2Code(regnum.Date.Date, countryCode);
        }

        product.InvoiceCost = goodie.GetInvoiceCost();
        product.MnrAstana = goodie.GetRestrictionSign_astana1();

        product.QtyTransp = gginfo.GetQuantity();

        var unit = gginfo.GetUnit();

        if (string.IsNullOrEmpty(unit.Code) == false)
        {
          product.Unit = this.UnitOfWork.Catalogs.Unit.GetByCode(unit.Code.Trim());
        }

        product.Brutto = goodie.GetBrutto();
        product.Netto = goodie.GetNetto();

        var packing = g31.GetGoodsPacking();

        product.PackCount = packing.GetPackageQuantity();
        product.PackCountPart = packing.GetPakagePartQuantity();

        var packingInfoList = packing.GetPackingInformationList();
        // Only the first packing-information item is used.
        if (packingInfoList.Count > 0)
        {
          var packCode = packingInfoList[0].GetPackageCodeType();

          if (string.IsNullOrEmpty(packCode) == false)
          {
            product.PackingView = UnitOfWork.Catalogs.PackingView.GetByCode(packCode);
          }
        }

        product.ArticleDT = gginfo.GetGoodsMarking();
        product.Manufacturer = gginfo.GetManufacturer();
        product.Brand = gginfo.GetGoodsMark();

        if (xp40 != null)
        {
          if (string.IsNullOrEmpty(xp40.GoodNumber) == false)
          {
            // int.Parse throws a FormatException when the goods number is not numeric.
            product.G40NumProduct = int.Parse(xp40.GoodNumber);
          }

          // Joins the customs code, the document date as ddMMyy and the document number with "/".
          // A null code or number becomes an empty segment, so a null customs code yields a string
          // that starts with "/".
          product.G40NumDT = string.Format(
            "{0}/{1}/{2}",
            xp40.CodeCustom == null ? "" : xp40.CodeCustom.Trim(),
            xp40.DocDate.ToString("ddMMyy"),
            xp40.DocNumber == null ? "" : xp40.DocNumber.Trim());
          product.G40NettoWriteOff = xp40.NetWeightQuantity;
        }
      }

      // Unlike AfterLoadXml, EventDate is not set to now; it keeps the registration date.
      document.DocHeader.User = this.UnitOfWork.Session.UserManager.CurrentUser;

      foreach (var p in document.DocHeader.Products)
      {
        p.DocHeader = document.DocHeader;
        // The header was assigned just above, so PrepareProduct reads its registration date for
        // the dated lookups.
        PrepareProduct(p);
        p.State = PersistentState.Added;
      }

      document.DocHeader.State = PersistentState.Added;
      document.State = PersistentState.Added;

      // Same rule as in AfterLoadXml: one past the highest OrderView, or 1 when there are no
      // products.
      var lastOrderView = document.DocHeader.Products.Count > 0 ? document.DocHeader.Products.Max(a => a.OrderView) + 1 : 1;
      document.Items.SetOrderView(lastOrderView);

      return document;
    }

    /// <summary>
    /// Подсчет кол-ва проведенных документов за указанную дату с зарезервированным регистрационным номером
    /// </summary>
    public Int32 CountReservedDocuments(DateTime date)
    {
      // Only the calendar day is compared, so any time part of the argument is ignored.
      date = date.Date;

      // Held documents whose RegNum3 contains the substring are filtered in the database. The date
      // check runs in memory after ToList, because DateTime.Date is not translated by LINQ to
      // Entities. Documents without a header are not counted.
      int result = GetAll()
        .Include(d => d.DocHeader)
        .Where(x => x.IsHeld == true && x.RegNum3 != null && x.RegNum3.Contains("резерв"))
        .ToList()
        .Count(x => x.DocHeader != null && x.DocHeader.EventDate.Date == date);

      return result;
    }
  }
}
