/*
 * Cache refresher built on Umbraco's JSON cache refresher base. A refresh-all request, whether
 * raised on this server or passed on from another, clears MediaProtect's cache through
 * CachingHelper.
 */
namespace MediaProtect.LoadBalancing
{
    using System;
    using MediaProtect.Helpers;
    using global::Umbraco.Core.Cache;

    public class MediaProtectCacheRefresher : JsonCacheRefresherBase<MediaProtectCacheRefresher>
    {
        public static Guid Id
        {
            // A new Guid is built from the same constant on each read, so UniqueIdentifier is
            // identical on every server.
            get { return new Guid("6a1b1f0e-3c4d-4e5f-8a9b-0c1d2e3f4a5b"); }
        }
        protected override MediaProtectCacheRefresher Instance
        {
            get
            {
                return this;
            }
        }
        public override Guid UniqueIdentifier
        {
            get
            {
                return Id;
            }
        }
        public override string Name
        {
            get
            {
                return "MediaProtect Cache Refresher";
            }
        }

        public override void RefreshAll()
        {
            CachingHelper.ClearCache(true);
        }
    }
}
