using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace DALRETRO.AppServices.TnvedInfo
{
    /// <summary>
    /// Posts a JSON request to the TN VED information service and reads its JSON answer.
    /// </summary>
    internal static class TnvedApiClient
    {
        public static T Post<T>(string url, object request)
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Proxy = WebRequest.DefaultWebProxy;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                string answer = client.UploadString(url, "POST", JsonConvert.SerializeObject(request));
                return JsonConvert.DeserializeObject<T>(answer);
            }
        }
    }
}
