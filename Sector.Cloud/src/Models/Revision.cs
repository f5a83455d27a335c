/*
 * JSON model of one revision, mapped by Newtonsoft.Json to the explicit name set on each property.
 */
using Newtonsoft.Json;

using System;

namespace Sector.Cloud.Models
{
    public class Revision
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }
        /// <summary>
        /// This JSON name is all lowercase, "eventdate", unlike the camelCase names beside it.
        /// </summary>
        [JsonProperty("eventdate")]
        public DateTime EventDate { get; set; }
        [JsonProperty("version")]
        public int Version { get; set; }
        [JsonProperty("comment")]
        public string Comment { get; set; }
        [JsonProperty("isActual")]
        public bool IsActual { get; set; }
        [JsonProperty("workPlace")]
        public int WorkPlace { get; set; }
        [JsonProperty("accountId")]
        public Guid AccountId { get; set; }
    }
}
