using System;
using MediaProtect.Core.Helpers;

namespace MediaProtect.DAL.Helpers
{
    /// <summary>
    /// Node helper methods
    /// </summary>
    public static class NodeHelper
    {
        /// <summary>
        /// Get NodeGuid to Id
        /// </summary>
        /// <param name="nodeId">NodeId (int)</param>
        public static Guid NodeIdToGuid(int nodeId)
        {
            // ExecuteScalar<Guid> yields Guid.Empty when no node has this id.
            return ContextHelper.DataBase.ExecuteScalar<Guid>("SELECT uniqueID FROM umbracoNode where id = @0", nodeId);
        }


        /// <summary>
        /// Get NodeId to Guid
        /// </summary>
        /// <param name="nodeGuid">NodeId as Guid</param>
        public static int NodeGuidToId(Guid nodeGuid)
        {
            // Yields 0 when no node has this Guid, for example for Guid.Empty.
            return ContextHelper.DataBase.ExecuteScalar<int>("Select id from umbracoNode where uniqueID = @0", nodeGuid);
        }
    }
}
