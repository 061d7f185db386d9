using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using MediaProtect.Resources.Model;
using MediaProtect.Resources.Extensions;

namespace MediaProtect.Resources.Helpers
{
    /// <summary>
    /// Provides translations based on a specific locale
    /// </summary>
    public class ResourceHelper
    {
        private List<LocalizedResourceManager> _resourceManager;
        private static ResourceHelper _current;

        /// <summary>
        /// Gets a localized resoure strings by the specified key.
        /// </summary>
        /// <param name="key">The key of the resource string.</param>
        /// <returns>The localized resource string.</returns>
        public string GetStringResource(string key)
        {
            return ResourceManager.GetString(key);
        }

        /// <summary>
        /// Provides access to lists of resource managers;
        /// </summary>
        private List<LocalizedResourceManager> ResourceManager
        {
            get
            {
                // The list is built on first use and then reused; two threads arriving together
                // may each build one, and the last assignment wins.
                if (_resourceManager == null)
                {
                    _resourceManager = new List<LocalizedResourceManager>
                    {
                        new LocalizedResourceManager
                        {
                            // GetString picks these by the language of CurrentUICulture.
                            Locale = "nl-NL",
                            ResourceManager = new ResourceManager(typeof (NLResources))
                        },
                        new LocalizedResourceManager
                        {
                            Locale = "de-DE",
                            ResourceManager = new ResourceManager(typeof (DEResources))
                        },
                        new LocalizedResourceManager
                        {
                            Locale = string.Empty,
                            ResourceManager = new ResourceManager(typeof (Resources))
                        }
                    };
                }
                return _resourceManager;
            }
        }

        /// <summary>
        /// Gets all translated strings.
        /// </summary>
        ///<param name="locale">The locale for all the translated strings that should be returned</param>
        /// <returns>Returns the complete list of all translated strings.</returns>
        public ResourceModel GetAll(string locale)
        {
            var localeResourceManager = GetTranslationsFor(locale);
            var localeResourceModel = new ResourceModel(locale);

            // Each manager holds one language as its neutral resources, so they are read for the
            // invariant culture; an unknown locale name thus gets the English texts selected above.
            foreach (System.Collections.DictionaryEntry resourceItem in localeResourceManager.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true))
            {
                // Value.ToString throws on a null value, so every entry must hold a value.
                localeResourceModel.Items.Add(new ResourceItem(resourceItem.Key.ToString(), resourceItem.Value.ToString()));
            }

            return localeResourceModel;
        }

        /// <summary>
        /// Gets a LocalizedResourceManager for a specific locale
        /// </summary>
        /// <param name="locale">The locale for which you want to retrieve the translations</param>
        /// <returns>A LocalizedResourceManager matching the specified locale, or a default set of translations otherwise</returns>
        private LocalizedResourceManager GetTranslationsFor(string locale)
        {
            // ToLower makes the match case-insensitive, so "NL-nl" and "De" both select a
            // language; a null locale throws here.
            switch (locale.ToLower())
            {
                case "nl-nl":
                case "nl":
                    return ResourceManager.FirstOrDefault(rm => rm.Locale.Equals("nl-NL"));
                case "de-de":
                case "de":
                    return ResourceManager.FirstOrDefault(rm => rm.Locale.Equals("de-DE"));
                default:
                    // Any other locale, including "en-US", gets the English texts.
                    return ResourceManager.FirstOrDefault(rm => string.IsNullOrWhiteSpace(rm.Locale));
            }
        }

        public static ResourceHelper Current
        {
            get
            {
                // The instance is created lazily without locking, so concurrent first calls may
                // create more than one helper.
                if(_current == null) _current = new ResourceHelper();

                return _current;
            }
        }
    }
}
