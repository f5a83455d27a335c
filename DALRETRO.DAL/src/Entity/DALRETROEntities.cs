/*
 * Entity Framework 6 context for the application's database, built database-first: the model comes
 * from mapping metadata reached through the named connection string, not from code conventions.
 * Each DbSet property exposes one mapped entity type for querying, adding and removing. Nothing
 * reaches the database until SaveChanges runs on the same context instance. The class is partial,
 * so other declarations can add members without editing these generated lines.
 */
namespace DALRETRO.DAL.Entity
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public partial class DALRETROEntities : DbContext
    {
        /// <summary>
        /// The connection string is read by the name DALRETROEntities from the application config
        /// file.
        /// </summary>
        public DALRETROEntities()
            : base("name=DALRETROEntities")
        {
        }
    
        /// <summary>
        /// EF calls this only when it is about to build a model from code. Throwing
        /// UnintentionalCodeFirstException stops that path. If the named config entry ever held a
        /// plain provider connection string without model metadata, the first query or save would
        /// fail with this exception instead of creating a code-first model.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// The sets are virtual so a subclass or test double can override them. Property names are
        /// plural while entity types keep the table name, and queries go through the property name,
        /// e.g. tblBooklets for type tblBooklet.
        /// </summary>
        public virtual DbSet<tblBooklet> tblBooklets { get; set; }
        public virtual DbSet<tblBranch> tblBranches { get; set; }
        public virtual DbSet<tblBrand> tblBrands { get; set; }
        public virtual DbSet<tblCategory> tblCategories { get; set; }
        public virtual DbSet<tblCity> tblCities { get; set; }
        public virtual DbSet<tblColor> tblColors { get; set; }
        public virtual DbSet<tblCompany> tblCompanies { get; set; }
        public virtual DbSet<tblCountry> tblCountries { get; set; }
        public virtual DbSet<tblDepartment> tblDepartments { get; set; }
        public virtual DbSet<tblEmailSetting> tblEmailSettings { get; set; }
        public virtual DbSet<tblEmployeeType> tblEmployeeTypes { get; set; }
        public virtual DbSet<tblJourneyType> tblJourneyTypes { get; set; }
        public virtual DbSet<tblLicenseType> tblLicenseTypes { get; set; }
        public virtual DbSet<tblMakeModel> tblMakeModels { get; set; }
        public virtual DbSet<tblPermit> tblPermits { get; set; }
        public virtual DbSet<tblSMSSetting> tblSMSSettings { get; set; }
        public virtual DbSet<tblState> tblStates { get; set; }
        /// <summary>
        /// Here the entity type is tblStatu while the set is tblStatus; the type name is
        /// singularized and must be written as it stands in new queries or classes.
        /// </summary>
        public virtual DbSet<tblStatu> tblStatus { get; set; }
        public virtual DbSet<tblTax> tblTaxes { get; set; }
        public virtual DbSet<tblVehicleType> tblVehicleTypes { get; set; }
        public virtual DbSet<tblFinancialYear> tblFinancialYears { get; set; }
        public virtual DbSet<tblInsuranceType> tblInsuranceTypes { get; set; }
        public virtual DbSet<tblMenu> tblMenus { get; set; }
        public virtual DbSet<tblVehicle> tblVehicles { get; set; }
        public virtual DbSet<tblFuel> tblFuels { get; set; }
        public virtual DbSet<tblDestination> tblDestinations { get; set; }
        public virtual DbSet<tblUnitType> tblUnitTypes { get; set; }
        public virtual DbSet<tblUser> tblUsers { get; set; }
        public virtual DbSet<tblRole> tblRoles { get; set; }
        public virtual DbSet<tblUnit> tblUnits { get; set; }
        public virtual DbSet<tblMake> tblMakes { get; set; }
        public virtual DbSet<tblSupplier> tblSuppliers { get; set; }
        /// <summary>
        /// Bookings, their details, booklet allotments, checklists and vehicle returns are separate
        /// sets, but loaded entities also reach one another through their navigation properties, so
        /// a related row can be read either way.
        /// </summary>
        public virtual DbSet<tblBooking> tblBookings { get; set; }
        public virtual DbSet<tblServiceType> tblServiceTypes { get; set; }
        public virtual DbSet<tblBookingDetail> tblBookingDetails { get; set; }
        public virtual DbSet<tblBookletDetail> tblBookletDetails { get; set; }
        public virtual DbSet<tblBookingBookletDetail> tblBookingBookletDetails { get; set; }
        public virtual DbSet<tblBookingCheckList> tblBookingCheckLists { get; set; }
        public virtual DbSet<tblVehicleReturn> tblVehicleReturns { get; set; }
        public virtual DbSet<tblProcurement> tblProcurements { get; set; }
        public virtual DbSet<tblJobSheet> tblJobSheets { get; set; }
        public virtual DbSet<tblJobsheetProductRequest> tblJobsheetProductRequests { get; set; }
        public virtual DbSet<tblProcurementDetail> tblProcurementDetails { get; set; }
        public virtual DbSet<tblPurchaseOrder> tblPurchaseOrders { get; set; }
        public virtual DbSet<tblPurchaseOrderDetail> tblPurchaseOrderDetails { get; set; }
        public virtual DbSet<tblEmployee> tblEmployees { get; set; }
        public virtual DbSet<tblNotificationType> tblNotificationTypes { get; set; }
        public virtual DbSet<tblPersonaliseandTheme> tblPersonaliseandThemes { get; set; }
        public virtual DbSet<tblInterventionItem> tblInterventionItems { get; set; }
        public virtual DbSet<tblIntervention> tblInterventions { get; set; }
        public virtual DbSet<tblJobsheetDetail> tblJobsheetDetails { get; set; }
        public virtual DbSet<tblCheckListItem> tblCheckListItems { get; set; }
        public virtual DbSet<tblProduct> tblProducts { get; set; }
        public virtual DbSet<tblUserActivity> tblUserActivities { get; set; }
        public virtual DbSet<tblNotification> tblNotifications { get; set; }
    }
}
