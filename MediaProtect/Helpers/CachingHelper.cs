using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Caching;
using MediaProtect.LoadBalancing;
using Umbraco.Web.Cache;

namespace MediaProtect.Helpers
{
    /// <summary>
    /// Keeps MediaProtect's settings and access rules in the ASP.NET cache, under keys of its own
    /// </summary>
    public static class CachingHelper
    {
        /// <summary>
        /// Prefix of every cache key of MediaProtect
        /// </summary>
        private const string CacheKeyPrefix = "MediaProtect_";

        /// <summary>
        /// Gets a cached value; a value stored as another type is read as a string by its text
        /// (a bool as "True", an int as "1050")
        /// </summary>
        /// <typeparam name="T">The type to read</typeparam>
        /// <param name="key">The cache key</param>
        /// <returns>The value, or the default of T when it is not cached</returns>
        public static T GetFromCache<T>(string key)
        {
            var value = HttpRuntime.Cache[CacheKeyPrefix + key];
            if (value is T)
            {
                return (T)value;
            }
            if (value != null && typeof(T) == typeof(string))
            {
                return (T)(object)value.ToString();
            }
            return default(T);
        }

        /// <summary>
        /// Caches a value; a null value is not stored
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="key">The cache key</param>
        public static void AddToCache(object value, string key)
        {
            if (value != null)
            {
                HttpRuntime.Cache.Insert(CacheKeyPrefix + key, value);
            }
        }

        /// <summary>
        /// Caches a value until the file changes; a null value is not stored
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="key">The cache key</param>
        /// <param name="filePath">The full path of the file the value is read from</param>
        public static void AddToCache(object value, string key, string filePath)
        {
            if (value != null)
            {
                HttpRuntime.Cache.Insert(CacheKeyPrefix + key, value, new CacheDependency(filePath));
            }
        }

        /// <summary>
        /// Clears MediaProtect's cache on every server
        /// </summary>
        public static void ClearCache()
        {
            ClearCache(false);
        }

        /// <summary>
        /// Clears MediaProtect's cache
        /// </summary>
        /// <param name="localServerOnly">true clears this server's entries; false asks every server, through the distributed cache</param>
        public static void ClearCache(bool localServerOnly)
        {
            if (!localServerOnly)
            {
                DistributedCache.Instance.RefreshAll(MediaProtectCacheRefresher.Id);
                return;
            }
            var keys = HttpRuntime.Cache.Cast<DictionaryEntry>().Select(e => e.Key as string).Where(k => k != null && k.StartsWith(CacheKeyPrefix)).ToList();
            foreach (var key in keys)
            {
                HttpRuntime.Cache.Remove(key);
            }
        }
    }
}
