// Stand-in for ProxySettingsProvider.ProxySettings of the maker's proxy settings library (written from its callers).
using System.Net;

namespace ProxySettingsProvider
{
    /// <summary>
    /// The proxy the program's network clients use. The maker's settings store is not available, so
    /// the stand-in has no settings of its own and gives the system's proxy.
    /// </summary>
    public class ProxySettings
    {
        private IWebProxy proxy;

        public void LoadSettings()
        {
            proxy = WebRequest.DefaultWebProxy;
        }

        /// <summary>
        /// Null until LoadSettings has run.
        /// </summary>
        public IWebProxy GetProxy()
        {
            return proxy;
        }
    }
}
