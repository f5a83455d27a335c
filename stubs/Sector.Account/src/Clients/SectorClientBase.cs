// Stand-in for Sector.Account.Clients.SectorClientBase of the maker's Sector.Account licence SDK (written from its callers).
using System.Net;

namespace Sector.Account.Clients
{
    /// <summary>
    /// Holds the addresses and proxy of the licence and login servers. This stand-in keeps them and
    /// never connects.
    /// </summary>
    public abstract class SectorClientBase
    {
        public const string HeaderSectorApiVersion = "X-Sector-Api-Version";

        private static string licensesApiUrl;
        private static string loginApiUrl;
        private static IWebProxy proxy;

        public static void SetUris(string licensesApiUrl, string loginApiUrl)
        {
            SectorClientBase.licensesApiUrl = licensesApiUrl;
            SectorClientBase.loginApiUrl = loginApiUrl;
        }

        public static void SetProxy(IWebProxy proxy)
        {
            SectorClientBase.proxy = proxy;
        }
    }
}
