/*
 * Entity Framework context for document models, built on an existing connection and a precompiled
 * model. Automatic change detection, lazy loading and proxies are off, and validation on save is
 * on.
 */
namespace DALRETRO.Domain.Internal
{
	using System.Data.Common;
	using System.Data.Entity;
	using System.Data.Entity.Infrastructure;
	using DALRETRO.Domain.Models.Documents;

	public class DalretroContext : DbContext
	{
		public DalretroContext(DbConnection connection, DbCompiledModel model): base(connection, model, false)
		{
			this.Configuration.AutoDetectChangesEnabled = false;
			this.Configuration.LazyLoadingEnabled = false;
			this.Configuration.ProxyCreationEnabled = false;
			this.Configuration.ValidateOnSaveEnabled = true;
			((IObjectContextAdapter)this).ObjectContext.CommandTimeout = 300;
		}
	}
}
