// Stand-in for Sector.Account.Clients.Commands.CloudDbNetworkAccessibleState of the maker's Sector.Account licence SDK (written from its callers).
namespace Sector.Account.Clients.Commands
{
    /// <summary>
    /// Answer of the cloud database access request.
    /// </summary>
    public enum CloudDbNetworkAccessibleState
    {
        Success,
        Error,
        WorkplaceNotFound
    }
}
