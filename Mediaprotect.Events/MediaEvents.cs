/*
 * Keeps MediaProtect's index and cache in step with media changes. Saving, moving or trashing
 * media re-indexes each affected node and then clears the cache once. Trashing first strips the
 * node's protection. Deleting removes nodes from the index before they go and clears the cache
 * afterwards. Except for the Deleting handler, failures are logged rather than rethrown.
 */
using Umbraco.Core;
using Umbraco.Core.Services;
using Umbraco.Core.Events;
using Umbraco.Core.Models;
using MediaProtect.Helpers;
using MediaProtect.Access;
using MediaProtect.DAL.Helpers;
using MediaProtect.Core.Helpers;

namespace Mediaprotect.Events
{
    public class MediaEvents : ApplicationEventHandler
    {
        protected override void ApplicationStarted(UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {

            MediaService.Saved += MediaService_Saved;
            MediaService.Deleting += MediaService_Deleting;
            MediaService.Deleted += MediaService_Deleted;
            MediaService.Moved += MediaService_Moved;
            MediaService.Trashed += MediaService_Trashed;
        }

        /// <summary>
        /// re-ndex node after save
        /// </summary>
        void MediaService_Saved(IMediaService sender, SaveEventArgs<IMedia> e)
        {
            try
            {
                // An exception on one node ends the loop, so later nodes are not re-indexed and
                // the cache clear below is skipped; the catch only logs it.
                foreach (var node in e.SavedEntities)
                {
                    IndexHelper.IndexNode(node.Id);
                }
                CachingHelper.ClearCache();
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError<MediaEvents>("Error indexing node", ex);
            }
        }

        /// <summary>
        /// Reindex node after moving to recycle bin - remove protection
        /// </summary>
        void MediaService_Trashed(IMediaService sender, MoveEventArgs<IMedia> e)
        {
            try
            {
                foreach (var node in e.MoveInfoCollection)
                {
                    // Protection is removed before re-indexing, so the index is rebuilt from the
                    // node after its protection is gone.
                    MediaAccess.RemoveProtection(node.Entity.Id);
                    IndexHelper.IndexNode(node.Entity.Id);
                }
                // Clearing once after the loop, rather than per node, covers a move of several
                // nodes into the recycle bin.
                CachingHelper.ClearCache();
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError<MediaEvents>("Error re-indexing node", ex);
            }
        }

        /// <summary>
        /// Reindex node after moving
        /// </summary>
        void MediaService_Moved(IMediaService sender, MoveEventArgs<IMedia> e)
        {
            try
            {
                foreach (var node in e.MoveInfoCollection)
                {
                    IndexHelper.IndexNode(node.Entity.Id);
                }
                CachingHelper.ClearCache();
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError<MediaEvents>("Error re-indexing moved node", ex);
            }
        }

        /// <summary>
        /// Remove node from index before delete
        /// </summary>
        void MediaService_Deleting(IMediaService sender, DeleteEventArgs<IMedia> e)
        {
            // This runs before Umbraco deletes the media, while the ids still exist; with no
            // try/catch, an exception here reaches the code that started the delete.
            foreach (var node in e.DeletedEntities)
            {
                IndexHelper.RemoveNode(node.Id);
            }
        }

        /// <summary>
        /// Clear cache after delete
        /// </summary>
        void MediaService_Deleted(IMediaService sender, DeleteEventArgs<IMedia> e)
        {
            try
            {
                // Cache clearing waits for Deleted, so cached results are rebuilt only after the
                // removal has completed.
                CachingHelper.ClearCache();
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError<MediaEvents>("Error indexing node", ex);
            }
        }
    }
}
