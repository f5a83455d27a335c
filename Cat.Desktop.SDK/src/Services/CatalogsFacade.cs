/*
 * Gives one access point to catalog readers over a single SQLite database file. The constructor
 * makes a connection factory and passes it to every catalog. Generic catalogs go into a dictionary
 * keyed by their DTO type, while catalogs with their own interfaces are exposed as properties.
 * GetAll<TDto> looks up the catalog registered for TDto and returns the result of its GetAllAsync.
 * The constructor itself opens no connection, and the file path is checked only when the factory
 * is invoked.
 */
using Cat.Desktop.SDK.Catalogs;
using Cat.Desktop.SDK.Catalogs.Special;
using Cat.Desktop.SDK.Catalogs.Abstract;
using Cat.Desktop.SDK.Dtos;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Services
{
    public class CatalogsFacade : BaseService, ICatalogsFacade
    {
        /// <summary>
        /// Values are typed object because each entry serves a different DTO. GetAll casts them
        /// back to ICatalog&lt;TDto&gt;, so each value must match its key's DTO type.
        /// </summary>
        private readonly IReadOnlyDictionary<System.Type, object> _catalogs;

        public ITnvedInstructionsCatalog TnvedInstructions { get; }

        public IKzntmComplexCatalog Kzntm { get; }

        public IKedenNTMComplexCatalog KedenNTM { get; }

        public IDocumentCodeCatalog DocumentCode { get; }

        public IDTS_G4Catalog DTS_G4 { get; }

        public IDTS_G5Catalog DTS_G5 { get; }

        public ICustomsKCatalog CustomsK { get; }

        public IGtdRegimeCatalog GtdRegime { get; }

        public ICurrencyCatalog Currency { get; }

        public CatalogsFacade(string dataSource)
        {
            // Each call builds the connection string again, so the file-existence and empty-path
            // checks in GetConnectionString run on every request for a connection. Connections
            // open in the default read-only mode, and pooling lets repeated opens reuse them.
            Func<SqliteConnection> connection = () => new SqliteConnection(GetConnectionString(dataSource));

            // Keys must be unique: a second entry for the same DTO type makes the collection
            // initializer throw ArgumentException while the facade is built. Adding a
            // DTO-to-catalog pair here is what makes that DTO available through GetAll.
            _catalogs = new Dictionary<Type, object>
            {
                { typeof(PreferenceDto), new PreferenceCatalog(connection) },
                { typeof(DeliveryTermsDto), new DeliveryTermsCatalog(connection) },
                { typeof(DocOrganizationDto), new DocOrganizationCatalog(connection) },
                { typeof(GoodsPlacesDto), new GoodsPlacesCatalog(connection) },
                { typeof(IntellectualPropertyDto), new IntellectualPropertyCatalog(connection) },
                { typeof(KategoryBeforeSubmissionDto), new KategoryBeforeSubmissionCatalog(connection) },
                { typeof(LanguagesDto), new LanguagesCatalog(connection) },
                { typeof(MeasureSupportTTDto), new MeasureSupportTTCatalog(connection) },
                { typeof(NoGuaranteeCausesDto), new NoGuaranteeCausesCatalog(connection) },
                { typeof(PackageTypeCodeDto), new PackageTypeCodeCatalog(connection) },
                { typeof(PaymentKindDto), new PaymentKindCatalog(connection) },
                { typeof(SimplifiedCodeDto), new SimplifiedCodeCatalog(connection) },
                { typeof(TransitMovementFeaturesDto), new TransitMovementFeaturesCatalog(connection) },
                { typeof(TransitTypeDto), new TransitTypeCatalog(connection) },
                { typeof(DealCharacterDto), new DealCharacterCatalog(connection) },
                { typeof(GoodsTransferDto), new GoodsTransferCatalog(connection) },
                { typeof(IdentificationMeansDto), new IdentificationMeansCatalog(connection) },
                { typeof(KategoryDto), new KategoryCatalog(connection) },
                { typeof(MetodTSDto), new MetodTSCatalog(connection) },
                { typeof(MovementTypeDto), new MovementTypeCatalog(connection) },
                { typeof(PackingViewDto), new PackingViewCatalog(connection) },
                { typeof(PaymentCodeDto), new PaymentCodeCatalog(connection) },
                { typeof(PaymentGuaranteeMethodsDto), new PaymentGuaranteeMethodsCatalog(connection) },
                { typeof(PaymentSpecificDto), new PaymentSpecificCatalog(connection) },
                { typeof(PaymentTypeTSDto), new PaymentTypeTSCatalog(connection) },
                { typeof(ResolutionTSDto), new ResolutionTSCatalog(connection) },
                { typeof(SoatoDto), new SoatoCatalog(connection) },
                { typeof(TemporaryImportCodeDto), new TemporaryImportCodeCatalog(connection) },
                { typeof(TransportDto), new TransportCatalog(connection) },
                { typeof(TransportMarksDto), new TransportMarksCatalog(connection) },
                { typeof(UnitsDto), new UnitsCatalog(connection) },
                { typeof(CountryDto), new CountryCatalog(connection) },
                { typeof(UnitsEECDto), new UnitsECCCatalog(connection) },
                { typeof(UnitsEECCategoriesDto), new UnitsEECCategoriesCatalog(connection) },
                { typeof(ContainerTypeDto), new ContainerTypeCatalog(connection) },
                { typeof(ContainerLengthDto), new ContainerLengthCatalog(connection) },
                { typeof(ContainerHeightWidthDto), new ContainerHeightWidthCatalog(connection) },
            };

            // The instances assigned below are not in the dictionary, so GetAll never returns
            // them; callers reach them through these properties.
            TnvedInstructions = new TnvedInstructionsCatalog(connection);

            Kzntm = new KzntmComplexCatalog(connection);

            KedenNTM = new Keden_NTMComplexCatalog(connection);

            DocumentCode = new DocumentCodeCatalog(connection);

            DTS_G4 = new DTS_G4Catalog(connection);

            DTS_G5 = new DTS_G5Catalog(connection);

            CustomsK = new CustomsKCatalog(connection);

            GtdRegime = new GtdRegimeCatalog(connection);

            Currency = new CurrencyCatalog(connection);
        }

        /// <summary>
        /// The class constraint only limits TDto to reference types, and whether a catalog exists
        /// for it is decided at run time.
        /// </summary>
        public async Task<IEnumerable<TDto>> GetAll<TDto>() where TDto : class
        {
            // An unregistered DTO type throws InvalidOperationException rather than yielding an
            // empty sequence.
            if (!_catalogs.TryGetValue(typeof(TDto), out object catalogObject))
            {
                throw new InvalidOperationException("Catalog for that dto not registered in CatalogFacase in Cat.Desktop.SDK");
            }

            // A direct cast: a registered value that does not implement ICatalog<TDto> throws
            // InvalidCastException here.
            var catalog = (ICatalog<TDto>)catalogObject;

            return await catalog.GetAllAsync();
        }
    }
}
