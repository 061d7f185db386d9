namespace MediaProtect.Install.InstallerActions
{
    using System;
    using System.Xml;
    using MediaProtect.Core.Helpers;
    using MediaProtect.Helpers;

    /// <summary>
    /// Registers an HTTP module in web.config, for the classic (system.web/httpModules) and the
    /// integrated (system.webServer/modules) pipeline. Modules are keyed by name.
    /// </summary>
    public class InstallHttpModule : IInstallerAction
    {
        private static readonly string[] ModuleSections = { "system.web/httpModules", "system.webServer/modules" };

        public string Name { get; set; }

        public string TypeName { get; set; }

        /// <summary>
        /// Adds the module where no module of that name is registered yet
        /// </summary>
        public void Install()
        {
            this.Change(modules =>
            {
                if (modules.SelectSingleNode(string.Format("add[@name='{0}']", this.Name)) != null)
                {
                    return false;
                }
                var module = modules.OwnerDocument.CreateElement("add");
                module.SetAttribute("name", this.Name);
                module.SetAttribute("type", this.TypeName);
                modules.AppendChild(module);
                return true;
            });
        }

        /// <summary>
        /// Removes the module of that name
        /// </summary>
        public void UnInstall()
        {
            this.Change(modules =>
            {
                var module = modules.SelectSingleNode(string.Format("add[@name='{0}']", this.Name));
                if (module == null)
                {
                    return false;
                }
                modules.RemoveChild(module);
                return true;
            });
        }

        /// <summary>
        /// Applies a change to each modules section, creating a missing one, and saves web.config when it changed
        /// </summary>
        private void Change(Func<XmlElement, bool> change)
        {
            try
            {
                var webConfigPath = IOHelper.MapPath("~/web.config");
                var webConfig = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                webConfig.Load(webConfigPath);
                var changed = false;
                foreach (var section in ModuleSections)
                {
                    XmlNode parent = webConfig.DocumentElement;
                    foreach (var name in section.Split('/'))
                    {
                        parent = parent.SelectSingleNode(name) ?? parent.AppendChild(webConfig.CreateElement(name));
                    }
                    changed |= change((XmlElement)parent);
                }
                if (changed)
                {
                    webConfig.Save(webConfigPath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError<InstallHttpModule>("Unable to change the HTTP module " + this.Name + " in web.config", ex);
            }
        }
    }
}
