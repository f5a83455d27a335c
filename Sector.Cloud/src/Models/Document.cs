/*
 * JSON model of a document, mapped by Newtonsoft.Json to the explicit property names given in each
 * JsonProperty attribute.
 */
using Newtonsoft.Json;

using System;

namespace Sector.Cloud.Models
{
    public class Document
    {
        [JsonProperty("refId")]
        public Guid RefId { get; set; }
        [JsonProperty("docType")]
        public Guid DocType { get; set; }
        [JsonProperty("bin")]
        public string Bin { get; set; }
        [JsonProperty("createDate")]
        public DateTime CreateDate { get; set; }
        [JsonProperty("docNumber")]
        public string DocNumber { get; set; }
        [JsonProperty("header")]
        public string Header { get; set; }
        /// <summary>
        /// Status is an int here, matching the int Status in ChangeStatusRequest and
        /// SyncDescription.
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }
        [JsonProperty("workplace")]
        public int Workplace { get; set; }
        /// <summary>
        /// Revision also has an AccountId under the same JSON name.
        /// </summary>
        [JsonProperty("accountId")]
        public Guid AccountId { get; set; }
    }
}
