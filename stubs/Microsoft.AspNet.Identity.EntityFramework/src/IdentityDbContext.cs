// Stand-in for Microsoft.AspNet.Identity.EntityFramework.IdentityDbContext<TUser> (ASP.NET
// Identity, not served by NuGet): an EF6 context opened on the given connection name; it maps no
// user tables.
using System.Data.Entity;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        public IdentityDbContext(string nameOrConnectionString, bool throwIfV1Schema)
            : base(nameOrConnectionString)
        {
        }
    }
}
