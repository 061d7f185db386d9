namespace MediaProtect.DAL.TypeExtensions
{
    using System.Data;
    using System.Web;

    using MediaProtect.Core.TypeExtensions;
    using MediaProtect.DAL.Model;

    using Newtonsoft.Json.Linq;

    using Umbraco.Core;
    using Umbraco.Core.Models;

    public static class MediaExtensions
    {
        /// <summary>
        /// Converts an IMedia into an MediaProtectIndexItem
        /// </summary>
        /// <param name="media">
        /// The media.
        /// </param>
        /// <returns>
        /// The <see cref="MediaProtectIndexItem"/>.
        /// </returns>
        public static MediaProtectIndexItem ToMediaProtectIndexItem(this IMedia media)
        {
            // IndexId is left at 0 here so that the database can assign it on insert.
            return new MediaProtectIndexItem
                        {
                            NodeId = media.Id,
                            UmbracoFolder = media.GetFolderPath(),
                            IndexDateTime = System.DateTime.Now
                        };
        }

        #region internal methods

        /// <summary>
        /// Checks to see if an IMedia item is cropped
        /// </summary>
        /// <param name="media">
        /// The media.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        internal static bool IsCropped(this IMedia media)
        {
            // The && skips reading the value when the property is absent, and a property with no
            // file yet reads as empty. Only the opening characters are checked, and the value is
            // not validated as JSON.
            return media.HasProperty("umbracoFile")
                   && (media.GetValue<string>("umbracoFile") ?? string.Empty).StartsWith("{\"src\":"); //// and check JSON format
        }

        /// <summary>
        /// Gets the folder of an individual media file without
        /// any querystring etc
        /// </summary>
        /// <param name="media">
        /// The media.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        internal static string GetFolderPath(this IMedia media)
        {
            if (!media.HasProperty("umbracoFile"))
            {
                // The record then gets a null folder.
                return null;
            }

            var umbracoFile = media.GetValue<string>("umbracoFile");
            if (string.IsNullOrEmpty(umbracoFile))
            {
                // No file is uploaded yet, so there is no folder either.
                return null;
            }

            if (media.IsCropped())
            {
                // Cropped file settings are stored as JSON with the file path under "src", so the
                // path is taken from there.
                umbracoFile = JObject.Parse(umbracoFile).SelectToken("src").AsString();
            }

            // GetDirectory keeps the trailing slash, so "/media/1051/photo.jpg" gives
            // "/media/1051/". The result is lower-cased so that stored folders match regardless of
            // case.
            return VirtualPathUtility.GetDirectory(umbracoFile).ToLower();
        }

        #endregion internal methods
    }
}
