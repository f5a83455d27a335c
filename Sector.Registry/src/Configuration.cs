using System.Data.Entity;
using System.Data.Entity.Infrastructure.Interception;
using Sector.Registry.Data;
using Sector.Registry.Extensions;
using Sector.Registry.Models;

namespace Sector.Registry {

  /// <summary>
  /// Class for configuring and initializing the system.
  /// </summary>
  public static class Configuration {

    /// <summary>
    /// Turns FullTextRegistry's searches into full-text queries; registered once per process.
    /// </summary>
    private static readonly FullTextSearchInterceptor fullTextSearch = new FullTextSearchInterceptor();

    /// <summary>
    /// Configures the internal mechanisms to use the connection string provided.
    /// </summary>
    public static void ConfigureContainer(string connectionString) {

      // The connection string must be set before Initialize, since the context created there reads
      // this value.
      Data.StockContext.DefaultConnection = connectionString;
      Initialize();
    }

    /// <summary>
    /// Initializes the database for use.
    /// </summary>
    public static void Initialize() {

      // A null initializer opens the existing database without creating, migrating or checking its
      // schema.
      Database.SetInitializer(new NullDatabaseInitializer<StockContext>());
      DbInterception.Remove(fullTextSearch);
      DbInterception.Add(fullTextSearch);
      using (StockContext c = Context()) {
        // Forcing initialization here surfaces connection or model errors at configuration time
        // rather than on first query.
        c.Database.Initialize(true);
      }
    }

    /// <summary>
    /// Creates a database context connection for internal use.
    /// </summary>
    internal static StockContext Context() {

      return new StockContext();
    }

    /// <summary>
    /// Creates a registry manager for use in editing and retrieving entries.
    /// </summary>
    /// <returns>A new RegistryManager object</returns>
    public static RegistryManager RegistryManager() {

      return new RegistryManager();
    }
  }

}
