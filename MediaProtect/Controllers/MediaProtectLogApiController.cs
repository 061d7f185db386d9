/*
 * Backoffice API over the MediaProtect access log: it pages search results 25 at a time, exports
 * every entry as CSV using the delimiter and string indicator from Config, and deletes all
 * entries.
 */
using System.Data;
using System.Linq;
using MediaProtect.Configuration;
using MediaProtect.Csv;
using MediaProtect.DAL;
using MediaProtect.DAL.Model;
using MediaProtect.Model;
using MediaProtect.Resources.Helpers;
using MediaProtect.TypeExtensions;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;

namespace MediaProtect.Controllers
{
    [PluginController("MediaProtect")]
    public class MediaProtectLogApiController : UmbracoAuthorizedApiController
    {
        [System.Web.Http.HttpGet]
        public LogViewerModel GetAll(string searchTerm, int currentPage)
        {
            const int pageSize = 25;
            var model = new LogViewerModel(currentPage)
            {
                SearchTerm = searchTerm
            };
            var allRecords = Logging.GetAll(searchTerm);
            // currentPage is 1-based: 51 records give Ceiling(51 / 25.0) = 3 pages, and page 3
            // skips 50 records and returns 1.
            model.TotalPages = (int)System.Math.Ceiling(allRecords.Count() / (double)pageSize);
            model.RecordCount = allRecords.Count();
            model.LogEntries = allRecords.Skip((currentPage - 1) * pageSize).Take(pageSize).ToList();
            model.DeleteLogMessage = ResourceHelper.Current.GetStringResource("ButtonDeleteConfirmText");
            return model;
        }

        [System.Web.Http.HttpGet]
        public System.Net.Http.HttpResponseMessage Export()
        {
            var writer = new CsvWriter(Config.CsvDelimiter, Config.CsvStringIndicator);
            // A null search term fetches every log entry for the export.
            var logs = Logging.GetAll(null).ToDataTable();

            foreach(DataColumn column in logs.Columns)
                writer.Columns.Add(column.ColumnName);
            foreach (DataRow row in logs.Rows)
            {
                var newRow = new System.Collections.Generic.List<object>();
                // Values are copied in the writer's column order, so each row lines up with the
                // headers added above.
                foreach (string header in writer.Columns)
                    newRow.Add(row[header]);
                writer.Add(newRow.ToArray());
            }

            System.Net.Http.HttpResponseMessage result = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.OK);
            result.Content = new System.Net.Http.StreamContent(writer.Parse().ToStream());
            // The file name is sent in a custom x-filename header rather than a
            // Content-Disposition header.
            result.Content.Headers.Add("x-filename", "MediaProtect_Log.csv");
            return result;
        }

        [System.Web.Http.HttpPost]
        public void ClearLog()
        {
            Logging.DeleteALL();
        }
    }
}
