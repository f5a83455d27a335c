// Stand-in for Sector.Account.LicenseType of the maker's Sector.Account licence SDK (written from its callers).
namespace Sector.Account
{
    /// <summary>
    /// Kind of licence a profile carries.
    /// </summary>
    public enum LicenseType
    {
        None,
        Paid,
        Free,
        Demo,
        Advance,
        CC,
        LimitLicense
    }
}
