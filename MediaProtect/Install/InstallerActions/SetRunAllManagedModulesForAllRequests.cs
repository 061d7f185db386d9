/*
 * Ensures that the system.webServer modules element of the site's web.config has a
 * runAllManagedModulesForAllRequests attribute equal to RunAllManagedModulesForAllRequestsValue.
 * Install loads the file, then adds the attribute or overwrites its value, and saves only when
 * something changed. UnInstall leaves the file as it is. Failures are logged rather than thrown.
 */
namespace MediaProtect.Install.InstallerActions
{
    using MediaProtect.Core.Helpers;
    using MediaProtect.Helpers;
    using System;
    using System.Xml;
    using System.Xml.XPath;
    using global::Umbraco.Core;

    public class SetRunAllManagedModulesForAllRequests : IInstallerAction
    {
        /// <summary>
        /// The value is written with bool.ToString(), so the attribute becomes "True" or "False".
        /// </summary>
        public bool RunAllManagedModulesForAllRequestsValue { get; set; }

        public void Install()
        {
            try
            { 
                var xPath = "/configuration/system.webServer/modules";
                var webConfigPath = GetWebConfigFilePath();

                var webConfig = new XmlDocument();
                // Keeping whitespace lets the saved file keep its existing layout instead of being
                // reformatted.
                webConfig.PreserveWhitespace = true;
                webConfig.XmlResolver = null;
                webConfig.Load(webConfigPath);

                // If the modules element is missing, no attribute is added and the file is not
                // touched.
                var node = webConfig.SelectSingleNode(xPath);

                if (node != null)
                {
                    // The file is only written when the attribute is added or changed.
                    bool saveChanges = false;

                    if (node.Attributes["runAllManagedModulesForAllRequests"] == null)
                    {
                        var xmlAttribute = global::Umbraco.Core.XmlHelper.AddAttribute(webConfig, "runAllManagedModulesForAllRequests", this.RunAllManagedModulesForAllRequestsValue.ToString());
                        node.Attributes.Append(xmlAttribute);
                        saveChanges = true;
                    }
                    else
                    {
                        var attributeValue = node.Attributes["runAllManagedModulesForAllRequests"].Value;
                        // The compare ignores case, so an existing "true" counts as equal to True
                        // and causes no write. An existing "false", when the value is true, is
                        // replaced by "True".
                        if (!attributeValue.Equals(this.RunAllManagedModulesForAllRequestsValue.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            node.Attributes["runAllManagedModulesForAllRequests"].Value = this.RunAllManagedModulesForAllRequestsValue.ToString();
                            saveChanges = true;
                        }
                    }

                    // save it
                    if (saveChanges)
                    {
                        try
                        {
                            webConfig.Save(webConfigPath);
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError<SetRunAllManagedModulesForAllRequests>("Error setting runAllManagedModulesForAllRequests to [false]", e);
                        }
                    }

                    if (saveChanges)
                    {
                        webConfig.Save(webConfigPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures in mapping, loading or parsing web.config, so the caller's
                // installer sequence continues.
                LogHelper.LogError<SetRunAllManagedModulesForAllRequests>("Unable to update the web.config", ex);
            }
        }

        public void UnInstall()
        {
            // Do nothing
        }

        private string GetWebConfigFilePath()
        {
            // Maps the application-relative path to the physical web.config at the site root.
            return IOHelper.MapPath("~/web.config");
        }
    }
}
