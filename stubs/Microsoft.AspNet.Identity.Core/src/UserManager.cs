// Stand-in for Microsoft.AspNet.Identity.UserManager<TUser> (ASP.NET Identity, not served by
// NuGet). A sign-in service stand-in: it looks nothing up and gives an identity with no claims.
using System.Security.Claims;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    public class UserManager<TUser> where TUser : class
    {
        public virtual Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            return Task.FromResult(new ClaimsIdentity(authenticationType));
        }
    }
}
