/*
 * Model with a single string Status, read from the JSON property "status".
 */
using Newtonsoft.Json;

namespace Sector.Cloud.Models
{
    public class HC
    {
        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
