/*
 * Adds a MediaProtect item to the context menu of media tree nodes. At startup it subscribes to
 * the tree's menu-rendering event. For each media node with a positive id, it builds a
 * MediaProtectMenu that launches a dialog and inserts it just ahead of the delete item. Any
 * failure is logged, and the menu then renders without the item.
 */
using Umbraco.Core;
using Umbraco.Web.Trees;
using MediaProtect.Configuration;
using Mediaprotect.Events.Menu;
using Umbraco.Web.Models.Trees;
using MediaProtect.TypeExtensions;
using MediaProtect.Resources.Helpers;
using MediaProtect.Core.Helpers;

namespace Mediaprotect.Events
{
    public class AddProtectMenu : ApplicationEventHandler
    {
        public AddProtectMenu()
            : base()
        {

        }

        protected override void ApplicationStarted(UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {
            // MenuRendering is a static event, so this one subscription covers every tree
            // controller; the handler then narrows the work to the media tree.
            TreeControllerBase.MenuRendering += TreeControllerBase_MenuRendering;
        }

        /// <summary>
        /// Add menu item to open MediaProtect dialog
        /// </summary>
        void TreeControllerBase_MenuRendering(TreeControllerBase sender, MenuRenderingEventArgs e)
        {
            try
            {
                if (sender is MediaTreeController && !Config.DisableMediaprotectDialog)
                {
                    var nodeId = e.NodeId.AsInt();
                    // Umbraco's media tree uses negative ids for its root and recycle bin, so
                    // those nodes get no protect item.
                    if (nodeId > 0)
                    {
                        // Find index of delete menu item
                        var index = e.Menu.Items.FindIndex(x => x.Alias == "StringDeleteMenuAlias");

                        //Generate menu item
                        MediaProtectMenu item = new MediaProtectMenu(nodeId);
                        item.AdditionalData.Add("StringNodeIdPath", nodeId);
                        item.LaunchDialogView(string.Format("UrlPath", "MediaDialogPath")
                            , ResourceHelper.Current.GetStringResource("StringLabelTextMenu"));

                        // Insert before delete menu
                        e.Menu.Items.Insert(index, item);
                    }
                }
            }
            catch (System.Exception ex){
                LogHelper.LogError<AddProtectMenu>("Error creating menu item", ex);
            } 
        }
    }
}
