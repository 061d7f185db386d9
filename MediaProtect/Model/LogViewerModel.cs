/*
 * Holds one page of log entries for the log viewer, together with the search term, the paging
 * counts and a delete message, serialized as camelCase JSON.
 */
namespace MediaProtect.Model
{
    using MediaProtect.DAL.Model;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class LogViewerModel
    {
        public LogViewerModel(int currentPage)
        {
            // Pages are 1-based: 0 or -3 becomes 1, while 5 stays 5.
            this.CurrentPage = currentPage < 1 ? 1 : currentPage;
            this.LogEntries = new List<LoggingModel>();
        }

        /// <summary>
        /// Computed from LogEntries on each read, so it follows the list without ever being set.
        /// </summary>
        [JsonProperty("hasEntries")]
        public bool HasEntries { get { return this.LogEntries.HasItems(); } }

        [JsonProperty("searchTerm")]
        public string SearchTerm { get; set; }

        [JsonProperty("recordCount")]
        public int RecordCount { get; set; }

        [JsonProperty("currentPage")]
        public int CurrentPage { get; set; }

        [JsonProperty("totalPages")]
        public int TotalPages { get; set; }

        // Log Entries
        [JsonProperty("logEntries")]
        public List<LoggingModel> LogEntries { get; set; }

        [JsonProperty("deleteLogMessage")]
        public string DeleteLogMessage { get; set; }
    }
}
