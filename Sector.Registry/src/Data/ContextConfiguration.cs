/*
 * Configures migrations for StockContext. It turns off automatic migrations, fixes the context key
 * under which applied migrations are recorded, and registers a full-text search interceptor.
 */
using Sector.Registry.Extensions;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.Migrations;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace Sector.Registry.Data
{
    sealed class ContextConfiguration : DbMigrationsConfiguration<StockContext>
    {
        public ContextConfiguration()
        {
            AutomaticMigrationsEnabled = false;

            ContextKey = "Sector.Registry.Data.StockContext";

            // DbInterception is process-wide, so every construction of this configuration adds one
            // more interceptor instance.
            DbInterception.Add(new FullTextSearchInterceptor());
        }
    }
}
