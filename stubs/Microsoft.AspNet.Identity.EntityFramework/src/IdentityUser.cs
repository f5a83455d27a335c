// Stand-in for Microsoft.AspNet.Identity.EntityFramework.IdentityUser (ASP.NET Identity, not
// served by NuGet): the base class of a sign-in user; the project adds nothing that reads it.
namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityUser
    {
    }
}
