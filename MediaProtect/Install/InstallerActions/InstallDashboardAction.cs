/*
 * Adds or removes one tab in config/Dashboard.config. Install and UnInstall each pass a change to
 * Change, which loads the file (or starts a document with an empty dashBoard root when the file is
 * missing), applies the change to the root element and saves only when the change returns true. A
 * tab is found by its section alias and its caption, so Area, SectionAlias, TabCaption and
 * TabControl must be set before either call.
 */
namespace MediaProtect.Install.InstallerActions
{
    using System;
    using System.IO;
    using System.Xml;
    using MediaProtect.Core.Helpers;
    using MediaProtect.Helpers;

    /// <summary>
    /// Adds a dashboard tab to a back-office section in config/Dashboard.config. The tab stands in
    /// a dashboard section of its own, named after the area and the section alias.
    /// </summary>
    public class InstallDashboardAction : IInstallerAction
    {
        public string Area { get; set; }

        public string SectionAlias { get; set; }

        public string TabCaption { get; set; }

        public string TabControl { get; set; }

        private string DashboardAlias
        {
            // For example, Area "MediaProtect" and SectionAlias "media" give the section alias
            // "MediaProtect_media".
            get { return this.Area + "_" + this.SectionAlias; }
        }

        /// <summary>
        /// Adds the tab once
        /// </summary>
        public void Install()
        {
            this.Change(dashboard =>
            {
                // A tab of this caption already in the section means there is nothing to do, and
                // returning false leaves the file unsaved, so a repeated install adds no
                // duplicate.
                if (dashboard.SelectSingleNode(string.Format("section[@alias='{0}']/tab[@caption='{1}']", this.DashboardAlias, this.TabCaption)) != null)
                {
                    return false;
                }
                var document = dashboard.OwnerDocument;
                var section = (XmlElement)dashboard.SelectSingleNode(string.Format("section[@alias='{0}']", this.DashboardAlias));
                // A new section lists SectionAlias as its only area, so the tab shows in that
                // back-office section.
                if (section == null)
                {
                    section = document.CreateElement("section");
                    section.SetAttribute("alias", this.DashboardAlias);
                    var areas = section.AppendChild(document.CreateElement("areas"));
                    areas.AppendChild(document.CreateElement("area")).InnerText = this.SectionAlias;
                    dashboard.AppendChild(section);
                }
                var tab = document.CreateElement("tab");
                tab.SetAttribute("caption", this.TabCaption);
                tab.AppendChild(document.CreateElement("control")).InnerText = this.TabControl;
                section.AppendChild(tab);
                return true;
            });
        }

        /// <summary>
        /// Removes the tab, and its section when that is left without tabs
        /// </summary>
        public void UnInstall()
        {
            this.Change(dashboard =>
            {
                var tab = dashboard.SelectSingleNode(string.Format("section[@alias='{0}']/tab[@caption='{1}']", this.DashboardAlias, this.TabCaption));
                if (tab == null)
                {
                    return false;
                }
                var section = tab.ParentNode;
                section.RemoveChild(tab);
                // The section is removed only when no tab is left, so other tabs added to the same
                // section survive.
                if (section.SelectSingleNode("tab") == null)
                {
                    dashboard.RemoveChild(section);
                }
                return true;
            });
        }

        private void Change(Func<XmlElement, bool> change)
        {
            try
            {
                var dashboardPath = IOHelper.MapPath("~/config/Dashboard.config");
                // A null XmlResolver keeps the load from fetching external entities or DTDs.
                var dashboardConfig = new XmlDocument { XmlResolver = null };
                if (File.Exists(dashboardPath))
                {
                    dashboardConfig.Load(dashboardPath);
                }
                else
                {
                    dashboardConfig.AppendChild(dashboardConfig.CreateElement("dashBoard"));
                }
                if (change(dashboardConfig.DocumentElement))
                {
                    // Creates the config folder when it is missing, for the case where the
                    // document was started empty above.
                    Directory.CreateDirectory(Path.GetDirectoryName(dashboardPath));
                    dashboardConfig.Save(dashboardPath);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not thrown, so a failed change does not stop the rest of the
                // installation.
                LogHelper.LogError<InstallDashboardAction>("Unable to change the dashboard " + this.TabCaption + " in Dashboard.config", ex);
            }
        }
    }
}
