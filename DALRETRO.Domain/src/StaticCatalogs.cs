/*
 * Keeps the reference catalogs for one session in memory and answers date checks against cached
 * rate ranges. LoadCatalogs fills languages, 1C units, monitoring exemptions and suppliers from
 * the database, and builds several session-backed catalogs. When asked, it also loads the
 * commodity tree and the rate ranges. LoadCatalogsDeferred runs thirteen facade-backed loaders at
 * once and then reloads the tree and rate ranges. Each loader fetches DTOs, maps them with
 * AutoMapper, keys them by ID, wraps them in a catalog and stores it in a property through a
 * continuation. IsVTO reads dictVTO, which stays empty until one of the two load methods replaces
 * it.
 */
using Cat.Desktop.SDK;
using Cat.Desktop.SDK.Dtos;
using Dapper;
using DALRETRO.Domain.Catalog.Internal;
using DALRETRO.Domain.Internal;
using DALRETRO.Domain.Mapping;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETRO.Domain
{
    /// <summary>
    /// Все статические справочники.
    /// </summary>
    public class StaticCatalogs
    {
        #region Идентификаторы
        /// <summary>
        /// Used as the LanguageId of every value built locally in this class: the 1C unit values
        /// and the three added regime values.
        /// </summary>
        private static readonly Guid LangID = Guid.Parse("970D4E40-1571-436B-9FBF-6785BCBCA6F9");

        /// <summary>
        /// The regime ID and value ID below come in pairs. Each value's OwnerId is set to the
        /// matching regime ID in the Create methods, so the value links back to its regime.
        /// </summary>
        private static readonly Guid ActRegimeID = Guid.Parse("723564F3-CC6D-42BC-B226-4414FA753CCD");
        private static readonly Guid ActRegimeValueID = Guid.Parse("8EC87D9E-08BC-45A7-B66B-A320D78D6776");

        private static readonly Guid MDPRegimeID = Guid.Parse("79088A38-28E8-47BC-B213-BEDA230DA173");
        private static readonly Guid MDPRegimeValueID = Guid.Parse("FBB86D9A-AE82-4D3F-A656-B63946A98D9D");

        private static readonly Guid RelocationRequestRegimeID = Guid.Parse("4E895C35-5469-43F0-BEC3-889EF0DDFBB3");
        private static readonly Guid RelocationRequestRegimeValueID = Guid.Parse("01133E09-607F-4CC1-8F12-372300A4B40F");
        #endregion

        /// <summary>
        /// Конструктор классов
        /// </summary>
        /// <param name="session"></param>
        public StaticCatalogs(SessionManager session)
        {
            // Only stores the session. Every catalog property stays null until LoadCatalogs or
            // LoadCatalogsDeferred assigns it.
            _Session = session;
        }

        /// <summary>
        /// Признак того, что код ТН ВЭД входит во ввозные таможенные пошлины
        /// </summary>
        /// <param name="tnved"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public bool IsVTO(string tnved, DateTime date)
        {
            // The guard is needed because Dictionary.TryGetValue throws ArgumentNullException on a
            // null key. A null or empty code therefore gives false instead of an exception.
            if (string.IsNullOrEmpty(tnved)) return false;
            // An unknown code gives false. So does any code before a load, because dictVTO starts
            // as an empty dictionary.
            if (!dictVTO.TryGetValue(tnved, out var ranges)) return false;
            // Both ends of each range count as inside the range. For a range (A, B), a date equal
            // to A or B matches. The comparison uses the full DateTime including the time of day,
            // so a date later on the same day as B does not match when B is at midnight. A code
            // with several ranges matches if any one of them contains the date.
            return ranges.Any(a => a.Item1 <= date && a.Item2 >= date);
        }

        /// <summary>
        /// Метод, подтягивающий основные справочники в память для быстрого доступа.
        /// </summary>
        public async Task LoadCatalogs(Guid defaultLanguage, bool useCatCompatibility)
        {
            // The unit of work is disposed when the block ends, and every catalog below is built
            // inside it. Suppliers come through uow.Context, while the other queries go straight
            // through _Session.Connection with Dapper.
            using (var uow = new UnitOfWork(_Session, true))
            {
                //Языки
                Languages = new GenericCatalog<Language>(_Session.Connection.Query<Language>("select * from Catalogs.Languages").ToDictionary(e => e.ID, e => e));
                // Single throws InvalidOperationException when no language has the defaultLanguage
                // ID, so the load stops here. Keys are unique and equal to the value ID, so at
                // most one entry can match. The result goes into a static member of SessionManager
                // rather than into this instance.
                SessionManager.CurrenLanguage = Languages.Single(e => e.Value.ID == defaultLanguage).Value;

                //Единицы измерения
                var unit1Cs = new Dictionary<Guid, Unit>();
                // Each row becomes one Unit that holds exactly one UnitValue.
                foreach (var record in _Session.Connection.Query<Unit1C>("select * from Catalogs.Units1C"))
                {
                    // The validity window runs from DateTime.MinValue to DateTime.MaxValue, so any
                    // date check on these units falls inside it.
                    var unit = new Unit { ID = record.ID, Code = record.Code, StartDate = DateTime.MinValue, StopDate = DateTime.MaxValue };
                    var unitValues = new List<UnitValue>();
                    var unitValue = new UnitValue { OwnerId = record.ID, LanguageId = LangID, Name = record.Name };
                    unitValue.DisplayName = record.CodeNat;
                    // The display name is the first non-empty field in this order: CodeNat,
                    // DesNat, CodeInter, DesInter. For example, with CodeNat empty and DesNat "X",
                    // the name is "X". If all four fields are empty, the name ends up as DesInter,
                    // even though that is empty too.
                    if (string.IsNullOrEmpty(unitValue.DisplayName)) { unitValue.DisplayName = record.DesNat; if (string.IsNullOrEmpty(unitValue.DisplayName)) { unitValue.DisplayName = record.CodeInter; if (string.IsNullOrEmpty(unitValue.DisplayName)) { unitValue.DisplayName = record.DesInter; } } }

                    unitValues.Add(unitValue);
                    unit.UnitValues = unitValues;

                    // Add throws ArgumentException when the table holds a duplicate ID.
                    unit1Cs.Add(unit.ID, unit);
                }
                Unit1C = new Unit1CCatalog(unit1Cs);

                //ТН ВЭД
                if (useCatCompatibility)
                {
                    // This runs only in compatibility mode. Otherwise TnvedTree stays null and
                    // dictVTO stays empty until LoadCatalogsDeferred sets them.
                    var treeProvider = TnvedTreeProviderFactory.CreateCatCompatibilityTreeProdivder(_Session.TreeService, _Session);
                    var tree = await treeProvider.GetTree();
                    TnvedTree = new TnvedTreeCatalog(tree);
                    // The whole dictionary reference is replaced, not merged. IsVTO sees the new
                    // ranges from here on.
                    dictVTO = _Session.RatesService.GetVtoRates();
                }

                //Освобождение от мониторинга
                var exceptValuesByOwner = _Session.Connection.Query<ExceptTnvedValue>("select * from Catalogs.ExceptTnvedValues").ToLookup(v => v.OwnerId);
                ExceptTnved = new GenericCatalog<ExceptTnved>(_Session.Connection.Query<ExceptTnved>("select * from Catalogs.ExceptTnveds").ToDictionary(e => e.ID, e => e));
                // This attaches each exemption's values. An exemption with no value rows gets an
                // empty list, not null.
                foreach (var pair in ExceptTnved) pair.Value.ExceptTnvedValues = exceptValuesByOwner[pair.Key].ToList();

                //Поставщики
                Supplier = new GenericCatalog<Supplier>(uow.Context.Set<Supplier>().Select(e => e).ToDictionary(e => e.ID, e => e));

                // This catalog and the three below are built from the session inside the same
                // using block as the other queries.
                ManufacturerCatalog = new ManufacturerCatalog(_Session);

                NDSRateCatalog = new NDSRateCatalog(_Session);

                FreeStores = new FreeStoreCatalog(_Session);

                EnsTruIdentifierCatalog = new EnsTruIdentifierCatalog(_Session);
            }
        }

        /// <summary>
        /// Метод для отложенной инициализации справочников
        /// </summary>
        /// <returns>Таска</returns>
        public async Task LoadCatalogsDeferred()
        {
            // The thirteen loaders start together, and the method continues only after all of
            // them, including their assigning continuations, have finished. If a fetch fails,
            // reading t.Result in its continuation rethrows. WhenAll then faults, and the tree and
            // rate steps below do not run.
            await Task.WhenAll(
                LoadUnits(),
                LoadUnitsEEC(),
                LoadCurrencies(),
                LoadPackingViews(),
                LoadPreferences(),
                LoadTransportMarks(),
                LoadDeliveryTerms(),
                LoadDocumentCodes(),
                LoadGtdRegimes(),
                LoadCountries(),
                LoadContainerTypes(),
                LoadContainerLengths(),
                LoadContainerHeightsWidths()
            );

            // This always replaces any tree built in LoadCatalogs, and it uses a different factory
            // method from the compatibility path.
            var treeProvider = TnvedTreeProviderFactory.CreateCatTnvedTreeProvider(_Session.TreeService, _Session);
            var tree = await treeProvider.GetTree();
            TnvedTree = new TnvedTreeCatalog(tree);

            // The rate ranges are replaced again, whatever LoadCatalogs may have set.
            dictVTO = _Session.RatesService.GetVtoRates();
        }

        /// <summary>
        /// Справочник вида транспортных средств и их государственной принадлежности
        /// </summary>
        public TransportMarksCatalog TransportMarks { get; private set; }

        /// <summary>
        /// Справочник языков
        /// </summary>
        public GenericCatalog<Language> Languages { get; private set; }

        /// <summary>
        /// Справочник стран
        /// </summary>
        public CountryCatalog Country { get; private set; }

        /// <summary>
        /// Справочник валют
        /// </summary>
        public CurrencyCatalog Currency { get; private set; }

        /// <summary>
        /// Справочник освобождений от мониторинга
        /// </summary>
        public GenericCatalog<ExceptTnved> ExceptTnved { get; private set; }

        /// <summary>
        /// Справочник ГТД и их режимов
        /// </summary>
        public GtdRegimeCatalog GtdRegime { get; private set; }

        /// <summary>
        /// Справочник видов упаковок
        /// </summary>
        public PackingViewCatalog PackingView { get; private set; }

        /// <summary>
        /// Справочник обоснований тарифных преференций
        /// </summary>
        public PreferenceCatalog Preference { get; private set; }

        /// <summary>
        /// Справочник поставщиков
        /// </summary>
        public GenericCatalog<Supplier> Supplier { get; private set; }

        /// <summary>
        /// Справочник ТН_ВЭД
        /// </summary>
        public TnvedTreeCatalog TnvedTree { get; private set; }

        /// <summary>
        /// Справочник единиц измерения
        /// </summary>
        public UnitCatalog Unit { get; private set; }

        /// <summary>
        /// Справочник единиц измерения 1С
        /// </summary>
        public Unit1CCatalog Unit1C { get; private set; }

        /// <summary>
        /// Справочник единиц измерения ЕЭК
        /// </summary>
        public UnitEECCatalog UnitEEC { get; private set; }

        /// <summary>
        /// Справочник кодов документов
        /// </summary>
        public DocumentCodeCatalog DocumentCodeCatalog { get; private set; }

        /// <summary>
        /// Справочник предприятий-изготовителей
        /// </summary>
        public ManufacturerCatalog ManufacturerCatalog { get; private set; }

        /// <summary>
        /// Справочник условий поставки
        /// </summary>
        public DeliveryTermsCatalog DeliveryTermsCatalog { get; private set; }

        /// <summary>
        /// Справочник зон свободных складов
        /// </summary>
        public FreeStoreCatalog FreeStores { get; private set; }

        /// <summary>
        /// Справочник ставок НДС
        /// </summary>
        public NDSRateCatalog NDSRateCatalog { get; private set; }

        /// <summary>
        /// Справочник идентификаторов ЕНС ТРУ
        /// </summary>
        public EnsTruIdentifierCatalog EnsTruIdentifierCatalog { get; private set; }

        /// <summary>
        /// Справочник типов контейнеров
        /// </summary>
        public ContainerTypeCatalog ContainerTypeCatalog { get; private set; }

        /// <summary>
        /// Справочник видов длины контейнера
        /// </summary>
        public ContainerLengthCatalog ContainerLengthCatalog { get; private set; }

        /// <summary>
        /// Справочник видов высоты и ширины контейнера
        /// </summary>
        public ContainerHeightWidthCatalog ContainerHeightWidthCatalog { get; private set; }

        /// <summary>
        /// The session supplies the connection, the catalogs facade, the tree service and the rates
        /// service used by every loader.
        /// </summary>
        private readonly SessionManager _Session;

        /// <summary>
        /// Steps run in a fixed order: fetch, copy to a list, run the DTO mutator, map to models,
        /// run the model mutator, key by ID, then build. A DTO mutator adds input that still goes
        /// through mapping, as LoadCountries does. A model mutator adds finished objects that skip
        /// mapping, as LoadGtdRegimes does.
        /// </summary>
        private async Task<TCatalog> LoadCatalogAsync<TDto, TModel, TCatalog>(
            Func<Task<IEnumerable<TDto>>> fetch,
            Func<Dictionary<Guid, TModel>, TCatalog> build,
            Action<List<TDto>> dtosMutator = null,
            Action<List<TModel>> modelsMutator = null)
            where TDto : class
            where TModel : EntityBase
        {
            // ToList gives the mutator a List it can change in place, whatever sequence type the
            // fetch returned.
            var dtos = (await fetch()).ToList();
            dtosMutator?.Invoke(dtos);

            var models = AutoMapperConfig.Mapper.Map<List<TModel>>(dtos);
            modelsMutator?.Invoke(models);

            // ToDictionary throws ArgumentException on a duplicate ID. An entry added by a mutator
            // must therefore not reuse an ID that was already fetched.
            var dict = models.ToDictionary(m => m.ID, m => m);
            return build(dict);
        }

        /// <summary>
        /// This works like LoadCatalogAsync but with no keying step. Models need no ID, duplicates
        /// are kept, and the mapped order reaches build unchanged.
        /// </summary>
        private async Task<TCatalog> LoadListCatalogAsync<TDto, TModel, TCatalog>(
            Func<Task<IEnumerable<TDto>>> fetch,
            Func<List<TModel>, TCatalog> build,
            Action<List<TDto>> dtosMutator = null,
            Action<List<TModel>> modelsMutator = null)
            where TDto : class
            where TModel : class
        {
            var dtos = (await fetch()).ToList();
            dtosMutator?.Invoke(dtos);

            var models = AutoMapperConfig.Mapper.Map<List<TModel>>(dtos);
            modelsMutator?.Invoke(models);

            return build(models);
        }

        /// <summary>
        /// This fills in the fetch with the facade's generic GetAll for TDto. Only the build
        /// delegate and the optional mutators remain for the caller to give.
        /// </summary>
        private Task<TCatalog> LoadCatalogFromFacadeAsync<TDto, TModel, TCatalog>(
            Func<Dictionary<Guid, TModel>, TCatalog> build,
            Action<List<TDto>> dtosMutator = null,
            Action<List<TModel>> modelsMutator = null)
            where TDto : class
            where TModel : EntityBase
        {
            return LoadCatalogAsync<TDto, TModel, TCatalog>(
                () => _Session.CatalogsFacade.GetAll<TDto>(),
                build,
                dtosMutator,
                modelsMutator);
        }

        /// <summary>
        /// The continuation stores the built catalog in the property. LoadCatalogsDeferred awaits
        /// the continuation task, so Unit is set before WhenAll completes. The loaders below follow
        /// the same pattern.
        /// </summary>
        private Task LoadUnits()
        {
            return LoadCatalogFromFacadeAsync<Cat.Desktop.SDK.Dtos.UnitsDto, DALRETRO.Domain.Models.Catalogs.Unit, UnitCatalog>(
                dict => new UnitCatalog(dict))
            .ContinueWith(t => Unit = t.Result);
        }

        /// <summary>
        /// This loads the EEC unit catalog through the generic facade fetch and stores it in
        /// UnitEEC.
        /// </summary>
        private Task LoadUnitsEEC()
        {
            return LoadCatalogFromFacadeAsync<Cat.Desktop.SDK.Dtos.UnitsEECDto, DALRETRO.Domain.Models.Catalogs.UnitEEC, UnitEECCatalog>(
                dict => new UnitEECCatalog(dict))
            .ContinueWith(t => UnitEEC = t.Result);
        }

        /// <summary>
        /// This loads the packing views through the generic facade fetch and stores them in
        /// PackingView.
        /// </summary>
        private Task LoadPackingViews()
        {
            return LoadCatalogFromFacadeAsync<Cat.Desktop.SDK.Dtos.PackingViewDto, DALRETRO.Domain.Models.Catalogs.PackingView, PackingViewCatalog>(
                dict => new PackingViewCatalog(dict))
            .ContinueWith(t => PackingView = t.Result);
        }

        /// <summary>
        /// This loads the tariff preference bases through the generic facade fetch and stores them
        /// in Preference.
        /// </summary>
        private Task LoadPreferences()
        {
            return LoadCatalogFromFacadeAsync<Cat.Desktop.SDK.Dtos.PreferenceDto, DALRETRO.Domain.Models.Catalogs.Preference, PreferenceCatalog>(
                dict => new PreferenceCatalog(dict))
            .ContinueWith(t => Preference = t.Result);
        }

        /// <summary>
        /// This loads the transport marks through the generic facade fetch and stores them in
        /// TransportMarks.
        /// </summary>
        private Task LoadTransportMarks()
        {
            return LoadCatalogFromFacadeAsync<Cat.Desktop.SDK.Dtos.TransportMarksDto, DALRETRO.Domain.Models.Catalogs.TransportMark, TransportMarksCatalog>(
                dict => new TransportMarksCatalog(dict))
            .ContinueWith(t => TransportMarks = t.Result);
        }

        private Task LoadDocumentCodes()
        {
            // The fetch uses the facade's DocumentCode member instead of the generic GetAll, with
            // the keyed helper.
            return LoadCatalogAsync<Cat.Desktop.SDK.Dtos.Special.DocumentCodeDto, DALRETRO.Domain.Models.Catalogs.DocumentCode, DocumentCodeCatalog>(
                () => _Session.CatalogsFacade.DocumentCode.GetAllAsync(),
                dict => new DocumentCodeCatalog(dict))
            .ContinueWith(t => DocumentCodeCatalog = t.Result);
        }

        private Task LoadCurrencies()
        {
            // Currencies come from the facade's Currency member and are keyed by ID like the other
            // catalogs.
            return LoadCatalogAsync<Cat.Desktop.SDK.Dtos.Special.CurrencyDto, DALRETRO.Domain.Models.Catalogs.Currency, CurrencyCatalog>(
                () => _Session.CatalogsFacade.Currency.GetAllAsync(),
                dict => new CurrencyCatalog(dict))
            .ContinueWith(t => Currency = t.Result);
        }

        private Task LoadGtdRegimes()
        {
            // Three regimes built here are added to the fetched ones before keying, so the catalog
            // holds the fetched regimes plus these three.
            return LoadCatalogAsync<Cat.Desktop.SDK.Dtos.Special.GtdRegimeDto, DALRETRO.Domain.Models.Catalogs.GtdRegime, GtdRegimeCatalog>(
                () => _Session.CatalogsFacade.GtdRegime.GetAllAsync(),
                dict => new GtdRegimeCatalog(dict),
                modelsMutator: gtdRegimes =>
                {
                    // These are appended as finished models after mapping, so they never pass
                    // through AutoMapper. Their fixed IDs must not match any fetched regime, or
                    // keying throws.
                    gtdRegimes.Add(CreateActRegime());
                    gtdRegimes.Add(CreateMdpRegime());
                    gtdRegimes.Add(CreateRelocationRequestRegime());
                })
            .ContinueWith(t => GtdRegime = t.Result);
        }

        private Task LoadCountries()
        {
            // The extra entries are added to the DTO list before mapping. They are then mapped the
            // same way as the fetched countries.
            return LoadCatalogAsync<Cat.Desktop.SDK.Dtos.CountryDto, DALRETRO.Domain.Models.Catalogs.Country, CountryCatalog>(
                () => _Session.CatalogsFacade.GetAll<Cat.Desktop.SDK.Dtos.CountryDto>(),
                dict => new CountryCatalog(dict),
                dtosMutator: dtos => dtos.AddRange(BuildExtraCountries()))
            .ContinueWith(t => Country = t.Result);
        }

        private Task LoadDeliveryTerms()
        {
            // This is the only loader here that uses the list helper. DeliveryTermsCatalog
            // receives the mapped list in fetch order, with no keying by ID.
            return LoadListCatalogAsync<Cat.Desktop.SDK.Dtos.DeliveryTermsDto, DALRETRO.Domain.Models.Catalogs.DeliveryTerms, DeliveryTermsCatalog>(
                () => _Session.CatalogsFacade.GetAll<Cat.Desktop.SDK.Dtos.DeliveryTermsDto>(),
                list => new DeliveryTermsCatalog(list))
            .ContinueWith(t => DeliveryTermsCatalog = t.Result);
        }
        /// <summary>
        /// This loads the container types through the generic facade fetch and stores them in
        /// ContainerTypeCatalog.
        /// </summary>
        private Task LoadContainerTypes()
        {
            return LoadCatalogFromFacadeAsync<Cat.Desktop.SDK.Dtos.ContainerTypeDto, DALRETRO.Domain.Models.Catalogs.ContainerType, ContainerTypeCatalog>(
                dict => new ContainerTypeCatalog(dict))
            .ContinueWith(t => ContainerTypeCatalog = t.Result);
        }

        /// <summary>
        /// This loads the container lengths through the generic facade fetch and stores them in
        /// ContainerLengthCatalog.
        /// </summary>
        private Task LoadContainerLengths()
        {
            return LoadCatalogFromFacadeAsync<Cat.Desktop.SDK.Dtos.ContainerLengthDto, DALRETRO.Domain.Models.Catalogs.ContainerLength, ContainerLengthCatalog>(
                dict => new ContainerLengthCatalog(dict))
            .ContinueWith(t => ContainerLengthCatalog = t.Result);
        }

        /// <summary>
        /// This loads the container height and width kinds through the generic facade fetch and
        /// stores them in ContainerHeightWidthCatalog.
        /// </summary>
        private Task LoadContainerHeightsWidths()
        {
            return LoadCatalogFromFacadeAsync<Cat.Desktop.SDK.Dtos.ContainerHeightWidthDto, DALRETRO.Domain.Models.Catalogs.ContainerHeightWidth, ContainerHeightWidthCatalog>(
                dict => new ContainerHeightWidthCatalog(dict))
            .ContinueWith(t => ContainerHeightWidthCatalog = t.Result);
        }
        #region

        /// <summary>
        /// This builds a regime with Direction 1 and ViewOrder 1000, with IsVisible set to false
        /// and every charge flag set to false. Code is not set, so it keeps its default. It has a
        /// single value in LangID, owned through ActRegimeID.
        /// </summary>
        private GtdRegime CreateActRegime()
        {
            // Each call creates a new object. LoadGtdRegimes calls this once per load, so each
            // catalog gets its own instance.
            var actRegime = new GtdRegime()
            {
                ID = ActRegimeID,
                Direction = 1,
                DirectCode = "АКТ",
                ViewOrder = 1000,
                SborPrefCode = "ОО",
                DutyPrefCode = "ОО",
                ExcisePrefCode = "О",
                NdsPrefCode = "ОО",
                Sbor = false,
                Duty = false,
                Excise = false,
                Nds = false,
                SafeDuty = false,
                AntiDump = false,
                Spec = false,
                SborSecondLine = false,
                DutySecondLine = false,
                ExciseSecondLine = false,
                NdsSecondLine = false,
                IsVisible = false,
                GtdRegimeValues = new[]
                {
                    new GtdRegimeValue()
                    {
                        ID = ActRegimeValueID,
                        OwnerId = ActRegimeID,
                        LanguageId = LangID,
                        Name = "АКТ СПИСАНИЯ"
                    }
                }
            };

            return actRegime;
        }

        /// <summary>
        /// This builds a regime with Code 80, Direction 4 and ViewOrder 80. Only the four
        /// SecondLine flags are set to true. Every other field keeps its default.
        /// </summary>
        private GtdRegime CreateMdpRegime()
        {
            var mdpRegime = new GtdRegime()
            {
                ID = MDPRegimeID,
                Code = 80,
                Direction = 4,
                DirectCode = "МДП",
                ViewOrder = 80,
                SborSecondLine = true,
                DutySecondLine = true,
                ExciseSecondLine = true,
                NdsSecondLine = true,
                GtdRegimeValues = new[]
                {
                    new GtdRegimeValue()
                    {
                        ID = MDPRegimeValueID,
                        OwnerId = MDPRegimeID,
                        LanguageId = LangID,
                        Name = "ТАМОЖЕННЫЙ ТРАНЗИТ"
                    }
                }
            };

            return mdpRegime;
        }

        /// <summary>
        /// This builds a regime with Code 0, Direction 5 and ViewOrder 1000, plus a single value in
        /// LangID. All flags are left at their defaults.
        /// </summary>
        private GtdRegime CreateRelocationRequestRegime()
        {
            var regime = new GtdRegime()
            {
                ID = RelocationRequestRegimeID,
                Code = 0,
                Direction = 5,
                DirectCode = "Я",
                ViewOrder = 1000,
                GtdRegimeValues = new[]
                {
                    new GtdRegimeValue()
                    {
                        ID = RelocationRequestRegimeValueID,
                        OwnerId = RelocationRequestRegimeID,
                        LanguageId = LangID,
                        Name = "ЗАЯВЛЕНИЕ НА ПЕРЕМЕЩЕНИЕ"
                    }
                }
            };

            return regime;
        }

        /// <summary>
        /// This returns nine country DTOs that LoadCountries appends to the fetched list. Each has
        /// a fixed ID, CodeLat set to empty, and the same begin and end dates. An ID that the
        /// facade also returns makes ToDictionary throw in LoadCatalogAsync.
        /// </summary>
        private List<CountryDto> BuildExtraCountries()
        {
            return new List<CountryDto>()
            {
                new CountryDto(){ID = Guid.Parse("33DB323E-9AD2-41FE-A93C-0E87B78A8C83"), Code = "654", CodeLat = "",Name = "СВ. ЕЛЕНА, О. ВОЗНЕСЕНИЯ, ТР.-ДА-КУНЬЯ", FullName = "СВ. ЕЛЕНА, О. ВОЗНЕСЕНИЯ, ТР.-ДА-КУНЬЯ", CodeLat2 = "SH", BeginDate = DateTime.Parse("2014-03-28 00:00:00"), EndDate = DateTime.Parse("2079-06-06 00:00:00")},
                new CountryDto(){ID = Guid.Parse("155D69C8-F7AF-4764-9F1A-168958EA0DE1"), Code = "408", CodeLat = "",Name = "КОРЕЯ, НАРОДНО-ДЕМОКРАТИЧ. РЕСПУБЛИКА", FullName = "КОРЕЯ, НАРОДНО-ДЕМОКРАТИЧ. РЕСПУБЛИКА", CodeLat2 = "KP", BeginDate = DateTime.Parse("2014-03-28 00:00:00"), EndDate = DateTime.Parse("2079-06-06 00:00:00")},
                new CountryDto(){ID = Guid.Parse("3E72C553-9C7B-408A-89E7-289CA0EEAFCA"), Code = "418", CodeLat = "",Name = "ЛАОССКАЯ НАРОДНО-ДЕМОКРАТИЧ. РЕСПУБЛИКА", FullName = "ЛАОССКАЯ НАРОДНО-ДЕМОКРАТИЧ. РЕСПУБЛИКА", CodeLat2 = "LA", BeginDate = DateTime.Parse("2014-03-28 00:00:00"), EndDate = DateTime.Parse("2079-06-06 00:00:00")},
                new CountryDto(){ID = Guid.Parse("7D386B11-1E30-4343-8BE3-4BB14BF8EC01"), Code = "275", CodeLat = "",Name = "ПАЛЕСТИНА, ГОСУДАРСТВО", FullName = "ПАЛЕСТИНА, ГОСУДАРСТВО", CodeLat2 = "PS", BeginDate = DateTime.Parse("2014-03-28 00:00:00"), EndDate = DateTime.Parse("2079-06-06 00:00:00")},
                new CountryDto(){ID = Guid.Parse("A881E30D-226F-4CD4-8EA0-58958F94BD0C"), Code = "068", CodeLat = "",Name = "БОЛИВИЯ, МНОГОНАЦИОНАЛЬНОЕ ГОСУДАРСТВО", FullName = "БОЛИВИЯ, МНОГОНАЦИОНАЛЬНОЕ ГОСУДАРСТВО", CodeLat2 = "BO", BeginDate = DateTime.Parse("2014-03-28 00:00:00"), EndDate = DateTime.Parse("2079-06-06 00:00:00")},
                new CountryDto(){ID = Guid.Parse("9DF67CD0-D032-42CE-BBC9-97018BB94B7D"), Code = "666", CodeLat = "",Name = "СЕНТ-ПЬЕР И МИКЕЛОН", FullName = "СЕНТ-ПЬЕР И МИКЕЛОН", CodeLat2 = "PM", BeginDate = DateTime.Parse("2014-03-28 00:00:00"), EndDate = DateTime.Parse("2079-06-06 00:00:00")},
                new CountryDto(){ID = Guid.Parse("7BE7D8CC-0591-4EE8-84CC-A1BBC9B7D356"), Code = "074", CodeLat = "",Name = "ОСТРОВ БУВЕ", FullName = "ОСТРОВ БУВЕ", CodeLat2 = "BV", BeginDate = DateTime.Parse("2014-03-28 00:00:00"), EndDate = DateTime.Parse("2079-06-06 00:00:00")},
                new CountryDto(){ID = Guid.Parse("00757775-B2D4-4017-B7E4-A5DAE375EF44"), Code = "598", CodeLat = "",Name = "ПАПУА НОВАЯ ГВИНЕЯ", FullName = "ПАПУА НОВАЯ ГВИНЕЯ", CodeLat2 = "PG", BeginDate = DateTime.Parse("2014-03-28 00:00:00"), EndDate = DateTime.Parse("2079-06-06 00:00:00")},
                new CountryDto(){ID = Guid.Parse("CE3E5C12-5263-4414-AB92-CB9C1488D1B2"), Code = "612", CodeLat = "",Name = "ПИТКЭРН", FullName = "ПИТКЭРН", CodeLat2 = "PN", BeginDate = DateTime.Parse("2014-03-28 00:00:00"), EndDate = DateTime.Parse("2079-06-06 00:00:00")},
            };
        }
        #endregion
        #region Кэшированные правила по ТН ВЭД

        /// <summary>
        /// Признак того, что ТН ВЭД входит во ввозные таможенные пошлины
        /// </summary>
        private Dictionary<string, List<Tuple<DateTime, DateTime>>> dictVTO = new Dictionary<string, List<Tuple<DateTime, DateTime>>>();

        #endregion
    }
}
