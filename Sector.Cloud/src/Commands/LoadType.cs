/*
 * Three-way selector for LoadRequest, with ByDocId as 0, ByRevId as 1 and ByNumber as 2.
 */
namespace Sector.Cloud.Commands
{
    public enum LoadType
    {
        ByDocId,
        ByRevId,
        ByNumber
    }
}
