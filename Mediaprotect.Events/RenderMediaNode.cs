/*
 * Marks protected media in the backoffice tree. At startup it hooks the tree's node-rendering
 * event. For media tree nodes, it checks each node id with MediaAccess and applies the protected
 * style to the ones that are protected. Errors are logged, and the tree then renders without
 * further styling.
 */
using Umbraco.Core;
using Umbraco.Web.Trees;
using Umbraco.Web.Models.Trees;
using MediaProtect.Access;
using Umbraco.Core.Events;
using MediaProtect.TypeExtensions;
using MediaProtect.Core.Helpers;

namespace Mediaprotect.Events
{
    public class RenderMediaNode : ApplicationEventHandler
    {
        protected override void ApplicationStarted(UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {
            TreeControllerBase.TreeNodesRendering += TreeControllerBase_TreeNodesRendering;
        }

        /// <summary>
        /// Set protected style on node if protected
        /// </summary>
        private void TreeControllerBase_TreeNodesRendering(TreeControllerBase sender, TreeNodesRenderingEventArgs e)
        {
            try
            {
                if (sender is MediaTreeController)
                {
                    // A failing check stops the loop, so the nodes after it keep their default
                    // style.
                    foreach (var node in e.Nodes)
                    {
                        if (MediaAccess.IsProtected(node.Id.AsInt()))
                        {
                            node.SetProtectedStyle();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError<RenderMediaNode>("Error set node style", ex);
            }
        }
    }
}
