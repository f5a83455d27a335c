// Stand-in for Sector.Account.TicketState of the maker's Sector.Account licence SDK (written from its callers).
namespace Sector.Account
{
    /// <summary>
    /// State of the licence ticket behind a profile.
    /// </summary>
    public enum TicketState
    {
        None,
        Accepted,
        Rejected
    }
}
