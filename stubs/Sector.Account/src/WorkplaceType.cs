// Stand-in for Sector.Account.WorkplaceType of the maker's Sector.Account licence SDK (written from its callers).
namespace Sector.Account
{
    /// <summary>
    /// What a key (workplace) is bound to.
    /// </summary>
    public enum WorkplaceType
    {
        None,
        Undefined,
        HardwareKey,
        Virtual,
        Hasp1,
        Computer
    }
}
