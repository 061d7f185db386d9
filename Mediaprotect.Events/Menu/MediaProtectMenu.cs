/*
 * Menu item with alias mp-dialogs, a localized mediaProtect viewTitle label and the locked icon.
 */
using Umbraco.Web.Models.Trees;
using Umbraco.Web.WebServices;

namespace Mediaprotect.Events.Menu
{
    public class MediaProtectMenu : MenuItem
    {
        public MediaProtectMenu(int nodeId) :
            base("mp-dialogs", umbraco.ui.Text("mediaProtect", "viewTitle"))
        {
            Icon = "locked";
        }
    }
}
