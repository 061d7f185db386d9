using System.Collections.Generic;
using Newtonsoft.Json;

namespace MediaProtect.Resources.Model
{
    /// <summary>
    /// Represents a locale resources model 
    /// </summary>
    public class ResourceModel
    {
        /// <summary>
        /// The list is created once and exposed without a setter, so callers and the JSON
        /// serializer fill this same instance rather than replacing it.
        /// </summary>
        private readonly List<ResourceItem> _items = new List<ResourceItem>();

        /// <summary>
        /// Initializes a new instance of the ResourceModel class. 
        /// </summary>
        /// <param name="locale">The locale for this resource model.</param>
        internal ResourceModel(string locale)
        {
            // The locale is stored as passed in, so the model reports the requested locale even
            // when English texts were used for it.
            Locale = locale;
        }

        /// <summary>
        /// Gets the locale for this resource model.
        /// </summary>
        [JsonProperty("locale")]
        public string Locale { get; internal set;}

        /// <summary>
        /// Gets all translated resource itmes for this locale
        /// </summary>
        [JsonProperty("items")]
        public List<ResourceItem> Items {  get { return _items; } }
    }

    /// <summary>
    /// Represents a translated resource item.
    /// </summary>
    public class ResourceItem
    {
        /// <summary>
        /// Key and value are stored unchanged; nothing here checks for null or duplicate keys.
        /// </summary>
        public ResourceItem(string key, string value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Gets the key for the resource item
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; internal set; }

        /// <summary>
        /// Gets the value for the resource item
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; internal set; }
    }
}
