// Stand-in for Microsoft.AspNet.Identity.DefaultAuthenticationTypes (ASP.NET Identity, not served
// by NuGet): the name of the cookie sign-in.
namespace Microsoft.AspNet.Identity
{
    public static class DefaultAuthenticationTypes
    {
        public const string ApplicationCookie = "ApplicationCookie";
    }
}
