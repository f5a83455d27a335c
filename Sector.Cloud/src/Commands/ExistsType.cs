/*
 * Two-value selector used by ExistsRequest, where ByDocId is 0 and ByNumber is 1 by default enum
 * numbering.
 */
namespace Sector.Cloud.Commands
{
    public enum ExistsType
    {
        ByDocId,
        ByNumber
    }
}
