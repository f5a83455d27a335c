/*
 * Two-value selector for RevisionsRequest, with ByDocId as 0 and ByNumber as 1.
 */
namespace Sector.Cloud.Commands
{
    public enum RevisionType
    {
        ByDocId,
        ByNumber
    }
}
