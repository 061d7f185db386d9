// Stand-in for Umbraco 7's back-office trees: the media tree answers a node's child nodes and its
// menu, and raises the tree events that plug-ins handle. Texts come from umbraco.ui.
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Umbraco.Core.Events;
using Umbraco.Web.Models.Trees;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;

namespace Umbraco.Web.Models.Trees
{
    /// <summary>A node of a back-office tree; the back office styles it by its CSS classes.</summary>
    public class TreeNode
    {
        /// <summary>
        /// This stub keeps only the id, name and CSS classes. Umbraco's tree node also carries the
        /// parent id, icon, whether it has children and the urls of its child nodes and menu.
        /// </summary>
        public TreeNode(string nodeId, string name)
        {
            Id = nodeId;
            Name = name;
            CssClasses = new List<string>();
        }

        public object Id { get; private set; }
        public string Name { get; private set; }
        public List<string> CssClasses { get; private set; }
    }

    public class TreeNodeCollection : List<TreeNode>
    {
    }

    public class MenuItem
    {
        public MenuItem(string alias, string name)
        {
            Alias = alias;
            Name = name;
            AdditionalData = new Dictionary<string, object>();
        }

        public string Alias { get; private set; }
        public string Name { get; private set; }
        public string Icon { get; set; }
        public Dictionary<string, object> AdditionalData { get; private set; }

        /// <summary>The item opens a dialog with this view.</summary>
        public void LaunchDialogView(string view, string dialogTitle)
        {
            AdditionalData["actionView"] = view;
            AdditionalData["dialogTitle"] = dialogTitle;
        }
    }

    public class MenuItemCollection
    {
        public MenuItemCollection()
        {
            Items = new List<MenuItem>();
        }

        public List<MenuItem> Items { get; private set; }
    }
}

namespace Umbraco.Web.Trees
{
    public class MenuRenderingEventArgs : System.EventArgs
    {
        public MenuRenderingEventArgs(string nodeId, MenuItemCollection menu)
        {
            NodeId = nodeId;
            Menu = menu;
        }

        public string NodeId { get; private set; }
        public MenuItemCollection Menu { get; private set; }
    }

    public class TreeNodesRenderingEventArgs : System.EventArgs
    {
        public TreeNodesRenderingEventArgs(TreeNodeCollection nodes)
        {
            Nodes = nodes;
        }

        public TreeNodeCollection Nodes { get; private set; }
    }

    public abstract class TreeControllerBase : UmbracoAuthorizedApiController
    {
        public static event TypedEventHandler<TreeControllerBase, MenuRenderingEventArgs> MenuRendering;
        public static event TypedEventHandler<TreeControllerBase, TreeNodesRenderingEventArgs> TreeNodesRendering;

        protected void OnMenuRendering(MenuRenderingEventArgs e)
        {
            MenuRendering?.Invoke(this, e);
        }

        protected void OnTreeNodesRendering(TreeNodesRenderingEventArgs e)
        {
            TreeNodesRendering?.Invoke(this, e);
        }
    }

    /// <summary>Answers at umbraco/backoffice/UmbracoTrees/MediaTree/{GetNodes|GetMenu}?id=...</summary>
    [PluginController("UmbracoTrees")]
    public class MediaTreeController : TreeControllerBase
    {
        /// <summary>The child nodes of a media node (-1 for the root).</summary>
        [HttpGet]
        public TreeNodeCollection GetNodes(string id)
        {
            var mediaService = UmbracoContext.Current.Application.Services.MediaService;
            var parentId = int.Parse(id);
            var children = parentId == -1 ? mediaService.GetRootMedia() : mediaService.GetChildren(parentId);
            var nodes = new TreeNodeCollection();
            nodes.AddRange(children.Select(m => new TreeNode(m.Id.ToString(), m.Name)));
            OnTreeNodesRendering(new TreeNodesRenderingEventArgs(nodes));
            return nodes;
        }

        /// <summary>The menu of a media node: the host's own actions, then what plug-ins add.</summary>
        [HttpGet]
        public MenuItemCollection GetMenu(string id)
        {
            var menu = new MenuItemCollection();
            foreach (var alias in new[] { "create", "move", "delete", "refreshNode" })
            {
                menu.Items.Add(new MenuItem(alias, umbraco.ui.Text("actions", alias)));
            }
            OnMenuRendering(new MenuRenderingEventArgs(id, menu));
            return menu;
        }
    }
}

namespace umbraco
{
    /// <summary>The host's own texts; "[key]" where it has none.</summary>
    public static class ui
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "actions/create", "Create" },
            { "actions/move", "Move" },
            { "actions/delete", "Delete" },
            { "actions/refreshNode", "Reload" },
        };

        /// <summary>
        /// Only four keys have texts here, whereas Umbraco's ui.Text reads the back office's
        /// language files.
        /// </summary>
        public static string Text(string area, string key)
        {
            string text;
            return Texts.TryGetValue(area + "/" + key, out text) ? text : "[" + key + "]";
        }
    }
}
