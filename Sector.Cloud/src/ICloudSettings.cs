/*
 * Settings contract that supplies the cloud URL, an access token string and an IWebProxy.
 */
using System.Net;

namespace Sector.Cloud
{
    public interface ICloudSettings
    {
        string GetCloudUrl();
        string AccessToken();
        IWebProxy GetProxy();
    }
}
