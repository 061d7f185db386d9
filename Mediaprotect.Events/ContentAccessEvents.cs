/*
 * Clears the MediaProtect cache whenever a public access entry is saved or deleted, so cached
 * protection results are rebuilt after content access rules change. Both handlers do the same
 * thing and ignore the entities in the event arguments.
 */
using Umbraco.Core;
using Umbraco.Core.Services;
using Umbraco.Core.Events;
using Umbraco.Core.Models;
using MediaProtect.Helpers;

namespace Mediaprotect.Events
{
    public class ContentAccessEvents : ApplicationEventHandler
    {
        protected override void ApplicationStarted(UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {
            PublicAccessService.Deleted += PublicAccessService_Deleted;
            PublicAccessService.Saved += PublicAccessService_Saved;
        }

        void PublicAccessService_Saved(IPublicAccessService sender, SaveEventArgs<PublicAccessEntry> e)
        {
            CachingHelper.ClearCache();
        }

        void PublicAccessService_Deleted(IPublicAccessService sender, DeleteEventArgs<PublicAccessEntry> e)
        {
            CachingHelper.ClearCache();
        }
    }
}
