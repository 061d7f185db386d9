/*
 * Carries the indexer dashboard's JSON data: trial and license state, a license error message, and
 * the current index and reindex status texts. No defaults are set, so the strings start null.
 */
namespace MediaProtect.Model
{
    using Newtonsoft.Json;

    public class IndexerDashboardModel
    {
        [JsonProperty("trialMode")]
        public bool TrialMode { get; set; }

        [JsonProperty("licenseError")]
        public bool LicenseError { get; set; }

        [JsonProperty("licenseErrorMessage")]
        public string LicenseErrorMessage { get; set; }

        [JsonProperty("indexStatusMessage")]
        public string IndexStatusMessage { get; set; }

        [JsonProperty("reindexStatusHeader")]
        public string ReindexStatusHeader { get; set; }

        [JsonProperty("reindexStatusMessage")]
        public string ReindexStatusMessage { get; set; }
    }
}
