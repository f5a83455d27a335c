/*
 * Entity Framework context for catalog models, built from a precompiled model on a connection the
 * caller supplies. Automatic change detection, lazy loading and proxies are off, and commands time
 * out after 300 seconds.
 */
namespace DALRETRO.Domain.Internal
{
	using System.Data.Common;
	using System.Data.Entity;
	using System.Data.Entity.Infrastructure;
	using DALRETRO.Domain.Models.Catalogs;

	public class CatalogContext : DbContext
	{
		/// <summary>
		/// Passing false means the context neither owns nor disposes the connection, so the caller
		/// keeps it open and disposes it.
		/// </summary>
		public CatalogContext(DbConnection connection, DbCompiledModel model): base(connection, model, false)
		{
			this.Configuration.AutoDetectChangesEnabled = false;
			this.Configuration.LazyLoadingEnabled = false;
			this.Configuration.ProxyCreationEnabled = false;
			this.Configuration.ValidateOnSaveEnabled = true;
			((IObjectContextAdapter)this).ObjectContext.CommandTimeout = 300;
		}
	}
}
