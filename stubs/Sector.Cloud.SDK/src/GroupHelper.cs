// Stand-in for Sector.Cloud.SDK.GroupHelper of the maker's cloud SDK: no group is known here, so
// the flag stays off.
namespace Sector.Cloud.SDK
{
    public static class GroupHelper
    {
        public static bool IsGroupOW => false;
    }
}
