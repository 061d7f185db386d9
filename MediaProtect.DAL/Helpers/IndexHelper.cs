/*
 * Keeps the MediaProtectIndex table in step with the media tree. Rebuild empties the table and
 * calls IndexAll, which starts at the root media items. IndexMediaAndChildren then walks the tree
 * depth-first, indexing each node before its children. IndexNode turns a media item into an index
 * row and replaces any earlier row for that node by deleting it and saving the new one. The
 * remaining methods read from the table: node id by folder name, row count and latest update date.
 * Most methods log exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Umbraco.Core.Models;
using MediaProtect.DAL.Model;
using MediaProtect.DAL.TypeExtensions;
using MediaProtect.Core;
using MediaProtect.Core.Helpers;
using MediaProtect.Core.TypeExtensions;

namespace MediaProtect.DAL.Helpers
{
    public class IndexHelper : SingleTon<IndexHelper>
    {
        /// <summary>
        /// Rebuild the index of media files
        /// </summary>
        public static void Rebuild()
        {
            try
            {
                // The table is emptied first so that rows for media no longer in the tree do not
                // remain. IndexAll logs its own failures, so an error there leaves a partly filled
                // table without reaching this catch.
                ContextHelper.DataBase.Execute("DELETE FROM MediaProtectIndex;");
                IndexAll();
            }
            catch (Exception exc)
            {
                LogHelper.LogError<IndexHelper>("Couldn't rebuild the MediaProtect Index for Media.", exc);
            }
        }


        /// <summary>
        /// Start index at media root
        /// </summary>
        public static void IndexAll()
        {
            try
            {
                // Only the top-level items are passed here; the recursion reaches every deeper
                // level.
                IndexMediaAndChildren(ContextHelper.Services.MediaService.GetRootMedia());
            }
            catch (Exception exc)
            {
                LogHelper.LogError<IndexHelper>("Couldn't create MediaProtect Indexentries.", exc);
            }
        }


        /// <summary>
        /// Index media folder and its children
        /// </summary>
        /// <param name="rootNodeId">Root node to start indexing</param>
        public static void IndexMediaAndChildren(int rootNodeId)
        {
            // There is no try block here, so an exception from GetById reaches the caller. The
            // item found is wrapped as a one-item sequence for the recursive overload.
            IndexMediaAndChildren(ContextHelper.Services.MediaService.GetById(rootNodeId).ToIEnumerable());
        }


        /// <summary>
        /// Queries media folders and its children and indexes them
        /// </summary>
        /// <param name="rootNodes"></param>
        public static void IndexMediaAndChildren(IEnumerable<IMedia> rootNodes)
        {
            try
            {
                foreach (var mediaNode in rootNodes)
                {
                    IndexNode(mediaNode);
                    // Each nested call has its own catch, but an exception from Children at this
                    // level ends the loop and skips the remaining siblings.
                    if (mediaNode.Children().Any())
                        IndexMediaAndChildren(mediaNode.Children());
                }
            }
            catch (Exception exc)
            {
                LogHelper.LogError<IndexHelper>("Couldn't index media node children for MediaProtect.", exc);
            }
        }


        /// <summary>
        /// Index media node
        /// </summary>
        /// <param name="nodeId">Node id to be indexed</param>
        public static void IndexNode(int nodeId)
        {
            try
            {
                IndexNode(ContextHelper.Services.MediaService.GetById(nodeId));
            }
            catch (Exception exc)
            {
                LogHelper.LogError<IndexHelper>($"Couldn't index media node {nodeId} for MediaProtect.", exc);
            }
        }

        /// <summary>
        /// Remove node from index
        /// </summary>
        /// <param name="nodeId">Node id of the index entry</param>
        public static void RemoveNode(int nodeId)
        {
            try
            {
                ContextHelper.DataBase.Execute("DELETE FROM MediaProtectIndex WHERE NodeId = @0;", nodeId);
            }
            catch (Exception exc)
            {
                LogHelper.LogError<IndexHelper>($"Couldn't remove MediaProtect index entry for nodeId {nodeId}.", exc);
            }
        }


        /// <summary>
        /// Index media node
        /// </summary>
        /// <param name="mediaItem">Node to be indexed</param>
        public static void IndexNode(IMedia mediaItem)
        {
            try
            {
                var indexItem = mediaItem.ToMediaProtectIndexItem();

                // Items whose row has no UmbracoFolder are skipped before the delete, so any older
                // row for that node stays in the table.
                if (string.IsNullOrWhiteSpace(indexItem.UmbracoFolder))
                    return;

                // Deleting before saving keeps one row per node. The two steps are separate, so if
                // Save fails the node is left with no row and the error is logged.
                RemoveNode(indexItem.NodeId);
                ContextHelper.DataBase.Save(indexItem);
            }
            catch (Exception exc)
            {
                LogHelper.LogError<IndexHelper>("Couldn't index media node for MediaProtect.", exc);
            }
        }


        /// <summary>
        /// Returns the first NodeId whose UmbracoFolder matches the name with SQL LIKE, so % and _
        /// in the name act as wildcards. No match or a failed query gives 0.
        /// </summary>
        public static int GetNodeIdByMediaFolder(string mediaFolderName)
        {
            int? nodeId = null;
            try
            {
                nodeId = ContextHelper.DataBase.FirstOrDefault<int?>("Select NodeId from MediaProtectIndex where UmbracoFolder like @0;", mediaFolderName);
            }
            catch (Exception exc)
            {
                LogHelper.LogError<IndexHelper>($"Couldn't query mediafolder {mediaFolderName} fromMediaProtect Index.", exc);
            }
            return nodeId ?? 0;
        }

        /// <summary>
        /// Get amount of stored index entries
        /// </summary>
        public static int GetIndexCount()
        {
            return ContextHelper.DataBase.ExecuteScalar<int?>("SELECT COUNT(*) FROM MediaProtectIndex").GetValueOrDefault(0);
        }

        /// <summary>
        /// Get the date of the last updated index-entry
        /// </summary>
        public static DateTime GetLastUpdateDate()
        {
            // All dates are loaded and sorted in memory. An empty table gives default(DateTime),
            // which is DateTime.MinValue.
            return ContextHelper.DataBase.Query<DateTime>("SELECT LastUpdateDate FROM MediaProtectIndex").OrderByDescending(x => x).FirstOrDefault();
        }
    }
}
