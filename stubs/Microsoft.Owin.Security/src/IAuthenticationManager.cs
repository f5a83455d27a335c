// Stand-in for the OWIN security library (Microsoft.Owin.Security, not served by NuGet). The
// project's controllers import this namespace but call nothing from it, so the stand-in holds
// only the sign-in manager's interface, with no members.
namespace Microsoft.Owin.Security
{
    public interface IAuthenticationManager
    {
    }
}
