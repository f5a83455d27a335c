using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Info;
using Sector.Cloud;
using Sector.Cloud.Models;

namespace DALRETRO.AppServices.Cloud
{
    /// <summary>
    /// Access to the cloud store of documents through the client of Sector.Cloud. The address
    /// of the store is the setting "CloudUrl" of the application configuration, else the
    /// vendor's address.
    /// </summary>
    public static class CloudManager
    {
        private static string url;

        /// <summary>
        /// Address of the cloud store.
        /// </summary>
        public static string Url
        {
            get { return url ?? (url = ConfigurationManager.AppSettings["CloudUrl"] ?? Urls.CloudUrl); }
            set { url = value; }
        }

        /// <summary>
        /// Token of the signed-in account, passed with every call.
        /// </summary>
        public static string AccessToken { get; set; }

        /// <summary>
        /// BIN of the licence owner, under which documents are stored.
        /// </summary>
        public static string Bin => LicContext.LicenseData?.BIN ?? string.Empty;

        public static CloudClient CreateClient()
        {
            return new CloudClient(new Settings());
        }

        /// <summary>
        /// Runs a call and waits for it; an exception is returned in the response.
        /// </summary>
        public static CloudResponse<T> Call<T>(Func<CloudClient, Task<T>> call)
        {
            try
            {
                T result = Task.Run(() => call(CreateClient())).GetAwaiter().GetResult();
                return new CloudResponse<T> { ResultCode = ResultCode.Ok, Result = result };
            }
            catch (Exception exception)
            {
                return new CloudResponse<T> { ResultCode = ResultCode.Error, ErrorMessage = exception.Message };
            }
        }

        /// <summary>
        /// Versions of a goods-of-the-union document stored in the cloud.
        /// </summary>
        public static CloudResponse<List<Revision>> GetRevisions(Guid docId)
        {
            string bin = Bin;
            return Call(client => client.RevisionsAsync<GoodsTS>(bin, docId));
        }

        /// <summary>
        /// Settings of the client: the address, the token and the proxy of the program.
        /// </summary>
        private class Settings : ICloudSettings
        {
            public string GetCloudUrl()
            {
                return Url;
            }

            public string AccessToken()
            {
                return CloudManager.AccessToken ?? string.Empty;
            }

            public IWebProxy GetProxy()
            {
                return WebRequest.DefaultWebProxy;
            }
        }

        /// <summary>
        /// Calls the Resolve method the resolver has for this kind of document.
        /// </summary>
        internal static ConflictResult Resolve(IConflictResolver resolver, params object[] arguments)
        {
            foreach (MethodInfo method in resolver.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.Name != "Resolve" || method.GetParameters().Length != arguments.Length)
                {
                    continue;
                }
                ParameterInfo[] parameters = method.GetParameters();
                bool matches = true;
                for (int i = 0; i < parameters.Length && matches; i++)
                {
                    matches = arguments[i] == null
                        ? !parameters[i].ParameterType.IsValueType
                        : parameters[i].ParameterType.IsInstanceOfType(arguments[i]);
                }
                if (matches)
                {
                    return (ConflictResult)method.Invoke(resolver, arguments);
                }
            }
            throw new InvalidOperationException("The conflict resolver cannot resolve this document.");
        }
    }
}
