using Umbraco.Web;

namespace MediaProtect.Library.TypeExtensions
{
    /// <summary>
    /// Extension methods for Media UmbracoHelper
    /// </summary>
    public static class MediaExtensions
    {
        /// <summary>
        /// Prüft ob der aktuell angemeldete User Zugriff auf das Medium hat
        /// </summary>
        /// <param name="umbracoHelper"></param>
        /// <param name="nodeId">Das Medium</param>
        /// <returns>true oder false</returns>
        public static bool MediaHasAccess(this UmbracoHelper umbracoHelper, int nodeId)
        {
            // TypedMedia is used to obtain the node path that Library.HasAccess takes; media that
            // is deleted or not published gives null and no access.
            var media = umbracoHelper.TypedMedia(nodeId);
            return media != null && Library.HasAccess(media.Id, media.Path);
        }

        /// <summary>
        /// Prüft ob das Medium geschützt ist
        /// </summary>
        /// <param name="umbracoHelper"></param>
        /// <param name="nodeId">Das Medium</param>
        /// <returns>true oder false</returns>
        public static bool MediaIsProtected(this UmbracoHelper umbracoHelper, int nodeId)
        {
            // Both id and path come from the published media, so the protection check covers its
            // ancestors' rules; media that is deleted or not published is not protected.
            var media = umbracoHelper.TypedMedia(nodeId);
            return media != null && Library.IsProtected(media.Id, media.Path);
        }
    }

}
