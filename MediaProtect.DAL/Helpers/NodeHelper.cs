using System;
using MediaProtect.Core.Helpers;
using Umbraco.Core.Models;

namespace MediaProtect.DAL.Helpers
{
    /// <summary>
    /// Node helper methods
    /// </summary>
    public static class NodeHelper
    {
        /// <summary>
        /// Get NodeId to Guid
        /// </summary>
        /// <param name="nodeId">NodeId (int)</param>
        public static Guid NodeIdToGuid(int nodeId)
        {
            // ExecuteScalar<Guid> yields Guid.Empty when no node has this id.
            return ContextHelper.DataBase.ExecuteScalar<Guid>("SELECT uniqueID FROM umbracoNode where id = @0", nodeId);
        }


        /// <summary>
        /// Get NodeGuid to Id
        /// </summary>
        /// <param name="nodeGuid">NodeId as Guid</param>
        public static int NodeGuidToId(Guid nodeGuid)
        {
            // Yields 0 when no node has this Guid, for example for Guid.Empty.
            return ContextHelper.DataBase.ExecuteScalar<int>("Select id from umbracoNode where uniqueID = @0", nodeGuid);
        }

        /// <summary>
        /// Get a node (content or media) by its id
        /// </summary>
        /// <param name="nodeId">NodeId (int)</param>
        /// <returns>The node, or null when no node has this id</returns>
        public static IUmbracoEntity GetNode(int nodeId)
        {
            return ContextHelper.Services.EntityService.Get(nodeId);
        }
    }
}
