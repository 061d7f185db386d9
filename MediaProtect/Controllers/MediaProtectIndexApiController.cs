/*
 * Backoffice API for the media protection index: one action rebuilds it, one reindexes a single
 * media subtree and one reports status. Rebuild and Status both return the dashboard model built
 * by GetStatus, which combines the license state with the indexed item count and the last update
 * date.
 */
using MediaProtect.Core;
using MediaProtect.DAL.Helpers;
using MediaProtect.Model;
using MediaProtect.Resources.Helpers;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;

namespace MediaProtect.Controllers
{
    [PluginController("MediaProtect")]
    public class MediaProtectIndexApiController : UmbracoAuthorizedApiController
    {
        [System.Web.Http.HttpPost]
        public IndexerDashboardModel Rebuild()
        {
            // Rebuild runs synchronously, so the count returned afterwards reflects the finished
            // index.
            IndexHelper.Rebuild();
            // The reindex header and message are added on top of the shared status, so only the
            // Rebuild response carries them and Status leaves them unset.
            var model = GetStatus();
            model.ReindexStatusHeader = ResourceHelper.Current.GetStringResource("ReindexStatusHeader");
            model.ReindexStatusMessage = ResourceHelper.Current.GetStringResource("ReindexStatusDescription");
            return model;
        }

        [System.Web.Http.HttpPost]
        public void ReIndex(int nodeId)
        {
            // Reindexes the given media node and its children only, not the whole index.
            IndexHelper.IndexMediaAndChildren(nodeId);
        }

        [System.Web.Http.HttpGet]
        public IndexerDashboardModel Status()
        {
            return GetStatus();
        }

        private IndexerDashboardModel GetStatus()
        {
            var count = IndexHelper.GetIndexCount();
            var lastUpdate = IndexHelper.GetLastUpdateDate();

            // With a count of 0 or less the no-result text is shown. Otherwise the count and last
            // update date are formatted into the status message resource.
            return new IndexerDashboardModel
            {
                TrialMode = ProductLicense.Instance.IsTrial(),
                LicenseError = !ProductLicense.Instance.IsValid(),
                LicenseErrorMessage = ProductLicense.Instance.GetInvalidLicenseMessage(),
                IndexStatusMessage = count > 0 ? string.Format(ResourceHelper.Current.GetStringResource("IndexDialogStatusMessage"), count, lastUpdate) : ResourceHelper.Current.GetStringResource("IndexDialogStatusNoResult")
            };
        }
    }
}
