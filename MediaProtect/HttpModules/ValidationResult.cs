namespace MediaProtect.HttpModules
{
    /// <summary>
    /// The decision on a media request
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether the file may be served
        /// </summary>
        public bool HasAccess { get; set; }

        /// <summary>
        /// Gets or sets the url to redirect to when the file is refused
        /// </summary>
        public string RedirectPage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the path lies under the media folder
        /// </summary>
        public bool IsUmbracoMedia { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the media is protected
        /// </summary>
        public bool IsProtected { get; set; }
    }
}
