/*
 * Reads a legacy media access XML file at install time and copies each of its protected-media
 * entries into MediaAccessHelper's stored access configurations. LoadMediaAccessXml returns the
 * parsed document, or null when there is no file. Install then turns each ProtectedMedia element
 * into an AccessConfiguration and stores the entries one at a time. UnInstall does nothing.
 */
namespace MediaProtect.Install.InstallerActions
{
    using System;
    using MediaProtect.Configuration;
    using MediaProtect.Core;
    using MediaProtect.Core.Helpers;
    using MediaProtect.Core.Model;
    using MediaProtect.Core.TypeExtensions;
    using MediaProtect.DAL.Helpers;
    using MediaProtect.Helpers;
    using MediaProtect.TypeExtensions;
    using SystemDirectories = global::Umbraco.Core.IO.SystemDirectories;

    public class MigrateAccessXml : IInstallerAction
    {
        public void Install()
        {
            try
            {
                var xmlDoc = LoadMediaAccessXml();
                if (xmlDoc != null)
                {
                    // Only ProtectedMedia elements directly under a MediaAccess root are read, so
                    // a document with any other root yields no entries and stores nothing.
                    foreach (System.Xml.XmlNode n in xmlDoc.SelectNodes("/MediaAccess/ProtectedMedia"))
                    {
                        var accessConfiguration = new AccessConfiguration()
                        {
                            NodeId = n.GetAttributeValueAsInt("nodeId"),
                            LoginNodeId = n.GetAttributeValueAsInt("loginPageId"),
                            NoRightsNodeId = n.GetAttributeValueAsInt("errorPageId"),
                            SimpleProtection = n.GetAttributeValueAsBool("protectChildNodes"),
                            Roles = n.GetAttributeValue("group").ToList(),
                            Username = n.GetAttributeValue("user"),
                        };
                        SingleTon<MediaAccessHelper>.Instance.StoreAccessConfiguration(accessConfiguration);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in loading or storing ends the loop and is only logged, and entries
                // stored before the failure stay stored.
                LogHelper.LogError<MigrateAccessXml>("Error migrating media access xml", ex);
            }
        }

        public void UnInstall()
        {
        }

        private System.Xml.XmlDocument LoadMediaAccessXml()
        {
            var xmldoc = new System.Xml.XmlDocument();
            // A null resolver keeps the loader from fetching external DTDs or entities named in
            // the file.
            xmldoc.XmlResolver = null;
            // When the file is absent, null is returned and Install skips the import without
            // logging anything.
            if (IOHelper.GetPhysicalFileSystem(SystemDirectories.Data).FileExists(Config.MediaAccessFile))
            {
                xmldoc.Load(Config.MediaAccessFile);
                return xmldoc;
            }
            return null;
        }
    }
}
