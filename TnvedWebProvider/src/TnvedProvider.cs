/*
 * Gets an activation link from a web service and then opens a URL carrying it through the shell.
 * There are two ways to get the link. The licence path posts a token ID to
 * "{url}/Auth/AuthorizationByLicence". The hardware-key path first requests a session (token ID
 * and key), then encrypts the key through IHaspCrypt and hashes it with MD5, then posts the result
 * with the key ID and CPU ID. Both paths end in the private Execute. Every request is a form POST
 * through WebClient with the caller's proxy, and each reply is decoded as UTF-8 JSON.
 */
using System;
using System.Net;
using System.Collections.Specialized;
using Newtonsoft.Json.Linq;
using System.Diagnostics;

namespace TnvedWebProvider
{
    public class TnvedProvider
    {

        public void ExecuteByLicence(string tnvedWebUrl, Guid tokenID, IWebProxy proxy)
        {
            // This setting is process-wide, so it also affects every later HttpWebRequest-based
            // POST in the application, not only these.
            ServicePointManager.Expect100Continue = false;

            string authorizationByLicenceUrl = string.Format("{0}/Auth/AuthorizationByLicence", tnvedWebUrl);
            string activateSID = AuthorizationByLicence(authorizationByLicenceUrl, proxy, tokenID);

            // The empty progID makes Execute leave out the progid query parameter.
            Execute(tnvedWebUrl, activateSID, "");
        }

        private string AuthorizationByLicence(string url, IWebProxy proxy, Guid tokenID)
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.Proxy = proxy;
                NameValueCollection nameValueCollection = new NameValueCollection();
                nameValueCollection["tokenID"] = tokenID.ToString();

                var responseBytes = webClient.UploadValues(url, "POST", nameValueCollection);
                string json = System.Text.Encoding.UTF8.GetString(responseBytes);

                // A reply without "activateSidLink" makes this throw. An explicit JSON null yields
                // null, which Execute turns into an empty token.
                string activateSID = JObject.Parse(json)["activateSidLink"].Value<string>();

                return activateSID;
            }
        }

        /// <summary>
        /// The three steps must run in this order: RequestSession supplies the token and key,
        /// GetAuthValue derives the proof, and GetActivateSID exchanges both for the link. Any
        /// failing request throws and stops the chain before anything is launched.
        /// </summary>
        public void Execute(string progID, string tnvedWebUrl, string authentificationUrl, string authorizationUrl, string haspId, IHaspCrypt haspCrypt, IWebProxy proxy)
        {
            ServicePointManager.Expect100Continue = false;

            string authTokenId, authKey;
            RequestSession(authentificationUrl, out authTokenId, out authKey, proxy);

            string authValue = GetAuthValue(authKey, authTokenId, haspCrypt);

            string activateSID = GetActivateSID(authorizationUrl, authTokenId, authValue, haspId, proxy);

            Execute(tnvedWebUrl, activateSID, progID);
        }

        private void Execute(string url, string activateSID, string progID)
        {
            string openTnvedUrl;
            if (string.IsNullOrEmpty(progID))
                openTnvedUrl = string.Format(@"{0}\?tokenid={1}", url, Uri.EscapeDataString(activateSID ?? string.Empty));
            else
                openTnvedUrl = string.Format(@"{0}\?tokenid={1}&progid={2}", url, Uri.EscapeDataString(activateSID ?? string.Empty), Uri.EscapeDataString(progID));

            // The URL is the start-info file name, so it is opened by whatever handler the shell
            // associates with it. The started process is not waited on.
            Process process = new Process();
            process.StartInfo = new ProcessStartInfo(openTnvedUrl);
            process.Start();
        }


        private string GetActivateSID(string url, string authTokenId, string authValue, string haspId, IWebProxy proxy)
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.Proxy = proxy;
                NameValueCollection nameValueCollection = new NameValueCollection();
                nameValueCollection["authTokenId"] = authTokenId;
                nameValueCollection["authValue"] = authValue;
                nameValueCollection["haspId"] = haspId;
                // This may be the literal "unknown" when the processor ID cannot be read.
                nameValueCollection["cpuGuid"] = Utils.GetCpuId();

                var responseBytes = webClient.UploadValues(url, "POST", nameValueCollection);
                string json = System.Text.Encoding.UTF8.GetString(responseBytes);

                string activateSID = JObject.Parse(json)["activateSidLink"].Value<string>();

                return activateSID;
            }
        }

        private string GetAuthValue(string authKey, string authTokenId, IHaspCrypt haspCrypt)
        {
            // UTF-8 bytes of the key are encrypted in place, so the base64 below is taken from the
            // transformed array, not the original.
            byte[] authKeyBytes = System.Text.Encoding.UTF8.GetBytes(authKey);

            haspCrypt.Crypt(authKeyBytes);

            string authKeyEncrypted = Convert.ToBase64String(authKeyBytes);

            // The hash input is base64 text plus the token, for example "QUJD" + "42" hashed as
            // "QUJD42". The result is 32 lowercase hex characters.
            string authValue = Utils.CalculateMd5Hash(authKeyEncrypted + authTokenId);

            return authValue;
        }

        private void RequestSession(string url, out string authTokenId, out string authKey, IWebProxy proxy)
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.Proxy = proxy;
                // The form is empty; the request is still sent as a POST.
                NameValueCollection nameValueCollection = new NameValueCollection();

                var responseBytes = webClient.UploadValues(url, "POST", nameValueCollection);
                string json = System.Text.Encoding.UTF8.GetString(responseBytes);

                JObject requestSessionResponse = JObject.Parse(json);

                authTokenId = requestSessionResponse["authTokenId"].Value<string>();
                authKey = requestSessionResponse["authKey"].Value<string>();
            }
        }

        public int GetSessionStatus(string url, string activateSID, IWebProxy proxy)
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.Proxy = proxy;
                NameValueCollection nameValueCollection = new NameValueCollection();
                nameValueCollection["activateSidLink"] = activateSID;

                var responseBytes = webClient.UploadValues(url, "POST", nameValueCollection);
                string json = System.Text.Encoding.UTF8.GetString(responseBytes);

                JObject sessionStatusResponse = JObject.Parse(json);

                // The status integer is returned uninterpreted; a missing or non-numeric field
                // throws.
                int sessionStatus = sessionStatusResponse["sessionStatus"].Value<int>();

                return sessionStatus;
            }
        }
    }
}
