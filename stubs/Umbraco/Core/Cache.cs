// Stand-in for Umbraco 7's cache refreshers and distributed cache: a refresh reaches the refresher
// with the given id on this one server.
using System;
using System.Linq;
using Umbraco.Core;
using Umbraco.Core.IO;

namespace Umbraco.Core.Cache
{
    public interface ICacheRefresher
    {
        Guid UniqueIdentifier { get; }
        string Name { get; }
        void RefreshAll();
    }

    public abstract class JsonCacheRefresherBase<TInstance> : ICacheRefresher
    {
        protected abstract TInstance Instance { get; }
        public abstract Guid UniqueIdentifier { get; }
        public abstract string Name { get; }

        /// <summary>
        /// RefreshAll does nothing in this stub, while Umbraco 7's base raises the refresher's
        /// CacheUpdated event for a refresh of everything.
        /// </summary>
        public virtual void RefreshAll()
        {
        }
    }
}

namespace Umbraco.Web.Cache
{
    public class DistributedCache
    {
        public static DistributedCache Instance { get; } = new DistributedCache();

        public void RefreshAll(Guid refresherId)
        {
            foreach (var type in UmbracoApplicationBase.FindTypes<Core.Cache.ICacheRefresher>(IOHelper.Root))
            {
                var refresher = (Core.Cache.ICacheRefresher)Activator.CreateInstance(type);
                if (refresher.UniqueIdentifier == refresherId)
                {
                    refresher.RefreshAll();
                }
            }
        }
    }
}
