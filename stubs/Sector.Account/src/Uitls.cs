// Stand-in for Sector.Account.Uitls of the maker's Sector.Account licence SDK (written from its callers).
using Sector.Account.Clients.Commands;

namespace Sector.Account
{
    public static class Uitls
    {
        /// <summary>
        /// Asks the licence server to open the cloud database to this workplace's network. The
        /// stand-in's server refuses, so the answer is always Error.
        /// </summary>
        public static CloudDbNetworkAccessibleState EnsureCloudDbNewtworkAccessible(string workplace)
        {
            return CloudDbNetworkAccessibleState.Error;
        }
    }
}
