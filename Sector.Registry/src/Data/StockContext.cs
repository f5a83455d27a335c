/*
 * Entity Framework 6 context exposing thirteen entity sets in four families (Part, DetailPart,
 * FSPart, CSPart), each with registry, remain and turnover sets, plus FSDimension. OnModelCreating
 * maps every set to an explicitly named table in the Registries schema and applies decimal
 * precision attributes. The constructor switches off lazy loading, automatic change detection and
 * save validation, raises the command timeout and silences logging, so callers must load related
 * data and mark changes themselves.
 */
using Sector.Registry.Models;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using EntityFramework.Utilities;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Sector.Registry.Data
{
    public class StockContext : DbContext
    {
        /// <summary>
        /// Static and shared by every context built with the parameterless constructor; reassign it
        /// before creating contexts to target another database.
        /// </summary>
        public static string DefaultConnection { get; set; } = "Persist Security Info=True;Data Source=dbserver.example\\SQLINSTANCE;Initial Catalog=StockDb;Integrated Security=True;MultipleActiveResultSets=true";

        public StockContext() : this(DefaultConnection)
        {

        }
        /// <summary>
        /// Accepts either a connection string name from configuration or a full connection string,
        /// as DbContext does.
        /// </summary>
        public StockContext(string nameOrConnectionString)
            : base(nameOrConnectionString) 
        {
            // Navigation properties stay unloaded unless requested with Include or loaded
            // explicitly.
            Configuration.LazyLoadingEnabled = false;
            // SaveChanges will not notice edits to tracked entities unless DetectChanges is called
            // or entry states are set by hand.
            Configuration.AutoDetectChangesEnabled = false;
            Configuration.ValidateOnSaveEnabled = false;
            // 600 seconds, i.e. ten minutes, for long-running commands.
            Database.CommandTimeout = 600;
            // Empty delegates discard the SQL log output from Entity Framework and from
            // EntityFramework.Utilities.
            Database.Log = (value) => { };
            EntityFramework.Utilities.Configuration.Log = (value) => { };
        }

        public DbSet<PartRegistry> PartRegistries { get; set; }
        public DbSet<PartRemain> PartRemains { get; set; }
        public DbSet<PartTurnover> PartTurnovers { get; set; }

        public DbSet<DetailPartRegistry> DetailPartRegistries { get; set; }
        public DbSet<DetailPartRemain> DetailPartRemains { get; set; }
        public DbSet<DetailPartTurnover> DetailPartTurnovers { get; set; }

        public DbSet<FSPartRegistry> FSPartRegistries { get; set; }
        public DbSet<FSPartRemain> FSPartRemains { get; set; }
        public DbSet<FSPartTurnover> FSPartTurnovers { get; set; }
        public DbSet<FSDimension> FSDimensions { get; set; }

        public DbSet<CSPartRegistry> CSPartRegistries { get; set; }
        public DbSet<CSPartRemain> CSPartRemains { get; set; }
        public DbSet<CSPartTurnover> CSPartTurnovers { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Added before the mappings, so precision attributes on these entities reach their
            // columns.
            modelBuilder.Conventions.Add(new DecimalPrecisionAttributeConvention());
            // Table names differ from the set names, e.g. PartRegistry maps to Registries.Parts.
            modelBuilder.Entity<PartRegistry>().ToTable("Parts", "Registries");
            modelBuilder.Entity<PartRemain>().ToTable("PartRemains", "Registries");
            modelBuilder.Entity<PartTurnover>().ToTable("PartTurnovers", "Registries");
            modelBuilder.Entity<DetailPartRegistry>().ToTable("DetailParts", "Registries");
            modelBuilder.Entity<DetailPartRemain>().ToTable("DetailPartRemains", "Registries");
            modelBuilder.Entity<DetailPartTurnover>().ToTable("DetailPartTurnovers", "Registries");
            modelBuilder.Entity<FSPartRegistry>().ToTable("FSParts", "Registries");
            modelBuilder.Entity<FSPartRemain>().ToTable("FSPartRemains", "Registries");
            modelBuilder.Entity<FSPartTurnover>().ToTable("FSPartTurnovers", "Registries");
            modelBuilder.Entity<FSDimension>().ToTable("FSDimensions", "Registries");
            modelBuilder.Entity<CSPartRegistry>().ToTable("CSParts", "Registries");
            modelBuilder.Entity<CSPartRemain>().ToTable("CSPartRemains", "Registries");
            modelBuilder.Entity<CSPartTurnover>().ToTable("CSPartTurnovers", "Registries");
        }
    }
}
