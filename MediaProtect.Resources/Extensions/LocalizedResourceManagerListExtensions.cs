using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MediaProtect.Resources.Extensions
{
    internal static class LocalizedResourceManagerListExtensions
    {
        /// <summary>
        /// Gets a localized resource string from a list of localized resource managers.
        /// </summary>
        /// <param name="resourceManagerList">The list of localized resource managers.</param>
        /// <param name="key">The key for the resource strring.</param>
        /// <returns>A localized resource string if present, or an invariant string otherwise.</returns>
        public static string GetString(this List<LocalizedResourceManager> resourceManagerList, string key)
        {
            // The language is compared, so "nl", "nl-NL" and "nl-BE" all find the Dutch manager;
            // other languages fall through to English.
            var locale = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            var localizedTranslation = GetLocalizedString(resourceManagerList, key, locale);

            // A blank or whitespace-only translation counts as missing, so English is used instead
            // of showing an empty label.
            if (!string.IsNullOrWhiteSpace(localizedTranslation))
                return localizedTranslation;

            // The English manager is registered under an empty locale, so the fallback looks it up
            // by that empty name.
            return GetDefaultString(resourceManagerList, key);
        }

        /// <summary>
        /// Gets a string for a specific locale from a list of localized resource managers.
        /// </summary>
        /// <param name="resourceManagerList">The list of localized resource managers.</param>
        /// <param name="key">The key for the resource strring.</param>
        /// <param name="locale">The locale for which to retrieve the localized resource string.</param>
        /// <returns>A localized resource string if present, otherwise an empty string.</returns>
        private static string GetLocalizedString(this IEnumerable<LocalizedResourceManager> resourceManagerList, string key, string locale)
        {
            // Each entry's language, the part of its Locale before "-", is compared, so an entry
            // with a null Locale would throw; the order of the list decides which entry wins when
            // languages repeat.
            var resourceManager = resourceManagerList.FirstOrDefault(m => m.Locale.Split('-')[0].Equals(locale));

            // GetString uses the thread's UI culture, not the matched locale, to pick satellite
            // resources; the per-language manager selects the text instead.
            return resourceManager != null
                ? resourceManager.ResourceManager.GetString(key)
                : string.Empty;
        }

        /// <summary>
        /// Gets the default string for a list of localized resource managers.
        /// </summary>
        /// <param name="resourceManagerList">The list of localized resource managers.</param>
        /// <param name="key">The key for the resource strring.</param>
        /// <returns>An invariant string if present, otherwise an empty string.</returns>
        private static string GetDefaultString(this IEnumerable<LocalizedResourceManager> resourceManagerList, string key)
        {
            // This only finds a text if an entry with an empty Locale exists; without one it
            // returns an empty string.
            return GetLocalizedString(resourceManagerList, key, string.Empty);
        }
    }
}
