/*
 * Talks to a remote document store over HTTP, filing documents under a bin and under the GUID of a
 * .NET type. Each public call except the health check builds a request object, posts it as JSON
 * through SendRequestAsync to a path made of an operation name plus the bin, and turns the reply
 * into a value or a CloudException. The settings object is the only shared state, and the URL,
 * proxy and token are read from it on every request rather than kept. Failures come in two layers:
 * an HTTP error status raises a plain Exception with the reason phrase, while an HTTP success
 * whose ResultCode is not Ok raises CloudException with the server's message.
 */
using Newtonsoft.Json;
using Sector.Cloud.Commands;
using Sector.Cloud.Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Sector.Cloud
{

    /// <summary>
    /// Holds no connection between calls: every method creates and disposes its own HttpClient, so
    /// instances carry nothing but the settings reference.
    /// </summary>
    public class CloudClient
    {
        /// <summary>
        /// Consulted per request for the base URL, the proxy and the access token, so changes made
        /// through the settings object take effect on the next call.
        /// </summary>
        private ICloudSettings _settings;
        public CloudClient(ICloudSettings settings)
        {
            _settings = settings;
        }
        /// <summary>
        /// Plain GET on the base URL plus "/hc" without the proxy or bearer token that
        /// SendRequestAsync adds. The body is read before the status is checked, so on failure the
        /// server's own text becomes the CloudException message.
        /// </summary>
        public async Task<HC> GetHCAsync()
        {
            using (var client = new HttpClient())
            {
                using (HttpResponseMessage response = await client.GetAsync(new Uri(_settings.GetCloudUrl() + "/hc")).ConfigureAwait(false))
                {
                    string str = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<HC>(str);
                    }
                    else
                    {
                        throw new CloudException(str);
                    }
                }
            }
        }
        public async Task<bool> CheckHCAsync()
        {
            var hc = await GetHCAsync();
            // A case-insensitive compare, so "healthy" or "HEALTHY" also yield true. Any error
            // from GetHCAsync propagates as an exception instead of becoming false.
            return String.Compare(hc.Status, "Healthy", true) == 0;
        }

        public async Task<Revision> SaveAsync<T>(string bin, Guid docId, DateTime createDate, string docNumber, object document, object header, int status, int workplace, Guid accountId, string comment = "")
        {
            // Header and document are serialized separately and travel as JSON strings nested
            // inside the request's own JSON. T names the document type, as in the other calls,
            // so that a document given as its JSON is saved under its own type.
            var request = new SaveRequest()
            {
                Document = new Models.Document()
                {
                    RefId = docId,
                    DocType = typeof(T).GUID,
                    Bin = bin,
                    CreateDate = createDate,
                    DocNumber = docNumber,
                    Header = JsonConvert.SerializeObject(header),
                    Status = status,
                    Workplace = workplace,
                    AccountId = accountId
                },
                Value = JsonConvert.SerializeObject(document),
                Comment = comment
            };

            // The bin appears twice, in the URL path and inside Document.Bin, so both carry the
            // same value.
            var response = await SendRequestAsync<SaveResponse>("/cloud/save/" + bin, request).ConfigureAwait(false);
            if (response.ResultCode == ResultCode.Ok)
            {
                return response.Revision;
            }
            else
            {
                throw new CloudException(response.ErrorMessage);
            }
        }

        /// <summary>
        /// Returns the server's Result flag, so a false reply and a failed call differ: false comes
        /// back as a value, while a non-Ok ResultCode throws.
        /// </summary>
        public async Task<bool> ChangeStatusAsync<T>(string bin, Guid docId, int status)
        {
            var request = new ChangeStatusRequest()
            {
                DocId = docId,
                DocType = typeof(T).GUID,
                Status = status
            };
            var response = await SendRequestAsync<ChangeStatusResponse>("/cloud/change/" + bin, request).ConfigureAwait(false);
            if (response.ResultCode == ResultCode.Ok)
            {
                return response.Result;
            }
            else
            {
                throw new CloudException(response.ErrorMessage);
            }
        }
        /// <summary>
        /// RevisionType.ByDocId tells the server to match on DocId; Number stays unset. The
        /// overload below does the reverse with ByNumber.
        /// </summary>
        public async Task<List<Revision>> RevisionsAsync<T>(string bin, Guid docId)
        {
            var request = new RevisionsRequest()
            {
                DocId = docId,
                DocType = typeof(T).GUID,
                RevisionType = RevisionType.ByDocId
            };
            var response = await SendRequestAsync<RevisionsResponse>("/cloud/revisions/" + bin, request).ConfigureAwait(false);
            if (response.ResultCode == ResultCode.Ok)
            {
                return response.Revisions;
            }
            else
            {
                throw new CloudException(response.ErrorMessage);
            }
        }
        public async Task<List<Revision>> RevisionsAsync<T>(string bin, string number)
        {
            var request = new RevisionsRequest()
            {
                Number = number,
                DocType = typeof(T).GUID,
                RevisionType = RevisionType.ByNumber
            };
            var response = await SendRequestAsync<RevisionsResponse>("/cloud/revisions/" + bin, request).ConfigureAwait(false);
            if (response.ResultCode == ResultCode.Ok)
            {
                return response.Revisions;
            }
            else
            {
                throw new CloudException(response.ErrorMessage);
            }
        }
        /// <summary>
        /// Returns the whole response rather than a single flag, leaving the caller to read
        /// whatever fields ExistsResponse carries.
        /// </summary>
        public async Task<ExistsResponse> ExistsAsync<T>(string bin, Guid docId)
        {
            var request = new ExistsRequest()
            {
                DocId = docId,
                DocType = typeof(T).GUID,
                ExistsType = ExistsType.ByDocId
            };
            var response = await SendRequestAsync<ExistsResponse>("/cloud/exists/" + bin, request).ConfigureAwait(false);
            if (response.ResultCode == ResultCode.Ok)
            {
                return response;
            }
            else
            {
                throw new CloudException(response.ErrorMessage);
            }
        }
        public async Task<ExistsResponse> ExistsAsync<T>(string bin, string number)
        {
            var request = new ExistsRequest()
            {
                Number = number,
                DocType = typeof(T).GUID,
                ExistsType = ExistsType.ByNumber
            };
            var response = await SendRequestAsync<ExistsResponse>("/cloud/exists/" + bin, request).ConfigureAwait(false);
            if (response.ResultCode == ResultCode.Ok)
            {
                return response;
            }
            else
            {
                throw new CloudException(response.ErrorMessage);
            }
        }
        /// <summary>
        /// The server returns the document as a JSON string, which is deserialized into T here. T
        /// thus both selects the stored type by its GUID and gives the shape to read, so it must
        /// match the type used when saving.
        /// </summary>
        public async Task<T> LoadDocAsync<T>(string bin, Guid docId)
        {
            var request = new LoadRequest()
            {
                DocId = docId,
                DocType = typeof(T).GUID,
                LoadType = LoadType.ByDocId
            };
            var response = await SendRequestAsync<LoadResponse>("/cloud/load/" + bin, request).ConfigureAwait(false);
            if (response.ResultCode == ResultCode.Ok)
            {
                return JsonConvert.DeserializeObject<T>(response.Document);
            }
            else
            {
                throw new CloudException(response.ErrorMessage);
            }
        }
        /// <summary>
        /// Same load endpoint as LoadDocAsync, but LoadType.ByRevId makes the server pick one
        /// stored revision by RevId instead of the document by DocId.
        /// </summary>
        public async Task<T> LoadRevAsync<T>(string bin, Guid revId)
        {
            var request = new LoadRequest()
            {
                RevId = revId,
                DocType = typeof(T).GUID,
                LoadType = LoadType.ByRevId
            };
            var response = await SendRequestAsync<LoadResponse>("/cloud/load/" + bin, request).ConfigureAwait(false);
            if (response.ResultCode == ResultCode.Ok)
            {
                return JsonConvert.DeserializeObject<T>(response.Document);
            }
            else
            {
                throw new CloudException(response.ErrorMessage);
            }
        }
        /// <summary>
        /// Third load key: LoadType.ByNumber looks the document up by its number.
        /// </summary>
        public async Task<T> LoadNumberAsync<T>(string bin, string number)
        {
            var request = new LoadRequest()
            {
                Number = number,
                DocType = typeof(T).GUID,
                LoadType = LoadType.ByNumber
            };
            var response = await SendRequestAsync<LoadResponse>("/cloud/load/" + bin, request).ConfigureAwait(false);
            if (response.ResultCode == ResultCode.Ok)
            {
                return JsonConvert.DeserializeObject<T>(response.Document);
            }
            else
            {
                throw new CloudException(response.ErrorMessage);
            }
        }

        /// <summary>
        /// A single request per call. The paging values are sent exactly as given, and MaxRowId and
        /// TotalChanges are copied from the response for the caller. docType is the type the
        /// documents are saved under when their headers are of another type; by default T.
        /// </summary>
        public async Task<SyncResult<T>> SyncAsync<T>(string bin, Int64 rowId, int page, int portion, Type docType = null)
        {
            var result = new SyncResult<T>();
            var request = new SyncRequest()
            {
                DocType = (docType ?? typeof(T)).GUID,
                RowId = rowId,
                Page = page,
                Portion = portion
            };
            var response = await SendRequestAsync<SyncResponse>("/cloud/sync/" + bin, request);
            if (response.ResultCode == ResultCode.Ok)
            {
                result.MaxRowId = response.MaxRowId;
                result.TotalChanges = response.TotalChanges;
                // Each returned document contributes one entry, keeping its status and last
                // revision alongside the deserialized header.
                foreach (var doc in response.Documents)
                {
                    // T is used twice: its GUID selects the document type in the request unless
                    // docType is given, and each header's JSON is deserialized into it.
                    result.Headers.Add(new SyncHeaders<T> { Status = doc.Status, Header = JsonConvert.DeserializeObject<T>(doc.Header), LastRevision = doc.LastRevision });
                }
                return result;
            }
            else
            {
                throw new CloudException(response.ErrorMessage);
            }
        }
        /// <summary>
        /// The method argument is a path appended to the base URL; for example, LoadDocAsync passes
        /// "/cloud/load/" plus the bin. T is the response type to deserialize into.
        /// </summary>
        private async Task<T> SendRequestAsync<T>(string method, Request request) where T : Response
        {
            using (var handler = new HttpClientHandler())
            {
                // A new handler per call lets the current proxy from the settings apply, and the
                // decompression flags let the server send gzip or deflate bodies.
                handler.Proxy = _settings.GetProxy();
                handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                // Passing false means the client does not dispose the handler; the outer using
                // block disposes it instead.
                using (var client = new HttpClient(handler, false))
                {
                    // The token is fetched on every call, so a token renewed in the settings is
                    // used on the next request.
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + _settings.AccessToken());
                    // SerializeObject writes the runtime type of the request, so the fields of the
                    // derived request class are sent even though the parameter is typed as
                    // Request.
                    var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await client.PostAsync(new Uri(_settings.GetCloudUrl() + method), content).ConfigureAwait(false))
                    {
                        string str = await response.Content.ReadAsStringAsync();
                        if (response.IsSuccessStatusCode)
                        {
                            return JsonConvert.DeserializeObject<T>(str);
                        }
                        else
                        {
                            // HTTP-level failures raise a plain Exception rather than
                            // CloudException, so callers catching only CloudException will not
                            // catch them.
                            throw new Exception(response.ReasonPhrase);
                        }
                    }
                }
            }
        }
    }
}
