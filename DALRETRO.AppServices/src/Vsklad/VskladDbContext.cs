using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using DALRETRO.Domain.Mapping;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Database context of the warehouse documents (Invoice.Documents and Invoice.Products) on a
    /// new connection of the session. Their entities have the same simple names as the program's
    /// own Product and Document, which one Entity Framework model cannot hold, so they have a
    /// model of their own, built once.
    /// </summary>
    public class VskladDbContext : DbContext
    {
        private static readonly object ModelLock = new object();
        private static DbCompiledModel model;

        public VskladDbContext()
            : base(new SqlConnection(Context.SessionManager.Connection.ConnectionString), GetModel(), true)
        {
            Configuration.AutoDetectChangesEnabled = false;
            Configuration.LazyLoadingEnabled = false;
            Configuration.ProxyCreationEnabled = false;
            Configuration.ValidateOnSaveEnabled = true;
            ((IObjectContextAdapter)this).ObjectContext.CommandTimeout = 300;
        }

        /// <summary>
        /// The model of the two maps; it is built without a connection.
        /// </summary>
        public static DbCompiledModel GetModel()
        {
            lock (ModelLock)
            {
                if (model == null)
                {
                    var builder = new DbModelBuilder(DbModelBuilderVersion.V5_0_Net4);
                    builder.Configurations.Add(new VskladDocumentMap());
                    builder.Configurations.Add(new VskladProductMap());
                    model = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008")).Compile();
                }
                return model;
            }
        }
    }
}
