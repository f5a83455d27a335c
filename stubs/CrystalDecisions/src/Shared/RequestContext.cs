// Stand-in for CrystalDecisions.Shared.RequestContext (Crystal Reports runtime); the project only
// receives it in ICachedReport.GetCustomizedCacheKey.
namespace CrystalDecisions.Shared
{
    public class RequestContext
    {
    }
}
