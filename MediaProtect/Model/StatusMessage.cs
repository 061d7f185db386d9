/*
 * Pairs a header with a description text, serialized as JSON header and description.
 */
namespace MediaProtect.Model
{
    using Newtonsoft.Json;

    public class StatusMessage
    {
        [JsonProperty("header")]
        public string Header { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
