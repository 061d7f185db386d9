// Stand-in for Umbraco 7's back-office tree types.
using System.Collections.Generic;

namespace Umbraco.Web.Models.Trees
{
    /// <summary>A node of a back-office tree; the back office styles it by its CSS classes.</summary>
    public class TreeNode
    {
        public TreeNode(string nodeId)
        {
            Id = nodeId;
            CssClasses = new List<string>();
        }

        public object Id { get; private set; }
        public string Name { get; set; }
        public List<string> CssClasses { get; private set; }
    }
}
