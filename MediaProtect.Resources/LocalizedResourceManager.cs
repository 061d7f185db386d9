using System.Resources;

namespace MediaProtect.Resources {

    /// <summary>
    /// Represents a resource manager for a specific locale
    /// </summary>
    class LocalizedResourceManager
    {
        /// <summary>
        /// Gets or sets the locale that this resource manager contains resources for. 
        /// </summary>
        public string Locale { get; set; }

        /// <summary>
        /// Gets or sets the resource manager that contains resources.
        /// </summary>
        public ResourceManager ResourceManager { get; set; }
    }
}
