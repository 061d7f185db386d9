using MediaProtect.Access;
using MediaProtect.DAL.Helpers;

namespace MediaProtect.Helpers
{
    /// <summary>
    /// Reads nodes for the access checks
    /// </summary>
    public static class MediaNodeHelper
    {
        /// <summary>
        /// Gets a node with its path and location
        /// </summary>
        /// <param name="nodeId">The node id</param>
        /// <returns>The node, or null for an unknown node</returns>
        public static MediaNode GetNode(int nodeId)
        {
            var node = NodeHelper.GetNode(nodeId);
            if (node == null)
            {
                return null;
            }
            var location = node.NodeObjectTypeId == global::Umbraco.Core.Constants.ObjectTypes.MediaGuid ? MediaNodeLocation.BelowRoot : MediaNodeLocation.AboveRoot;
            return new MediaNode(node.Id, node.Path, location);
        }
    }
}
