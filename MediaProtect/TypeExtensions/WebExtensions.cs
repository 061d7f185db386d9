using System.Web;
using Umbraco.Web.Models.Trees;

namespace MediaProtect.TypeExtensions
{
    /// <summary>
    /// Extension methods for requests and back-office tree nodes
    /// </summary>
    public static class WebExtensions
    {
        /// <summary>
        /// Gets the path of the raw url, without its query string
        /// </summary>
        public static string RawPath(this HttpRequest request)
        {
            return request.RawUrl.Split('?')[0];
        }

        /// <summary>
        /// Marks a tree node as protected for the back office
        /// </summary>
        public static void SetProtectedStyle(this TreeNode node)
        {
            node.CssClasses.Add("protected");
        }
    }
}
