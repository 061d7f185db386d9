/*
 * Reads MediaProtect settings from the mediaprotect.config XML file in the plugin config folder
 * and exposes each one as a static property with a built-in default. Every getter first asks
 * CachingHelper for its key. Only on a miss does it load the document through GetConfigDocument,
 * select a node by an XPath built from the Xml* names, fall back to a default, and store the
 * result back in the cache. Values read from an existing file are cached with ConfigFile as an
 * extra argument, while the boolean, integer and role-list fallbacks for a missing file are cached
 * without it. Of these members only SetLoggingEnabled writes the file back.
 */
using MediaProtect.Core.Helpers;
using MediaProtect.Core.TypeExtensions;
using MediaProtect.Helpers;
using MediaProtect.TypeExtensions;
using Umbraco.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.XPath;
using SystemDirectories = Umbraco.Core.IO.SystemDirectories;

namespace MediaProtect.Configuration
{
    public partial class Config
    {
        #region Public properties

        public static string ConfigFile
        {
            // Maps "~/App_Plugins/mediaprotect/config/mediaprotect.config" to a physical path,
            // recomputed on every access.
            get { return IOHelper.MapPath(Constants.MediaProtectConfigFolder + "/mediaprotect.config"); }
        }

        /// <summary>
        /// Returns null rather than throwing when the file is absent, so every caller must check
        /// for null and take its default branch; each call opens and parses the file again.
        /// </summary>
        private static System.Xml.XmlDocument GetConfigDocument()
        {
            var configPath = ConfigFile;
            // Existence is checked through the physical file system rooted at the config folder,
            // using the fully mapped path.
            if (IOHelper.GetPhysicalFileSystem(Constants.MediaProtectConfigFolder).FileExists(configPath))
            {
                return XmlHelper.OpenAsXmlDocument(configPath);
            }
            return null;

        }

        /// <summary>
        /// Path to error page.
        /// </summary>
        public static string ErrorPage
        {
            // XmlErrorPagePath is used as a format string, with the App_Plugins directory as its
            // only argument.
            get { return string.Format(XmlErrorPagePath, SystemDirectories.AppPlugins); }
        }

        /// <summary>
        /// Path to MediaFolder folder. Only messing this with the mediaprotect.config updates the value.
        /// </summary>
        public static string MediaFolder
        {
            get
            {
                // A non-blank cached path skips the file read entirely.
                var mediafolderPath = CachingHelper.GetFromCache<string>(XmlMediaPathPath);

                if (string.IsNullOrWhiteSpace(mediafolderPath))
                {
                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        var node = config.SelectSingleNode(XmlMedia);
                        if (node != null)
                        {
                            mediafolderPath = node.InnerText;
                        }
                    }

                    // Blank node text, a missing node and a missing file all end at "/media".
                    if (string.IsNullOrWhiteSpace(mediafolderPath))
                    {
                        mediafolderPath = "/media";
                    }
                    // The fallback "/media" is cached with ConfigFile too, unlike the boolean
                    // settings below.
                    CachingHelper.AddToCache(mediafolderPath, XmlMediaPathPath, ConfigFile);
                }
                // The cache holds the raw configured path and the conversion runs on every read,
                // so "~/files" becomes "/files" at the site root or "/app/files" under a virtual
                // directory "/app"; rooted values such as "/media" pass through unchanged, while a
                // plain relative value such as "files" makes ToAbsolute throw.
                return VirtualPathUtility.ToAbsolute(mediafolderPath);
            }
        }

        /// <summary>
        /// Path to MediaAccess config file.
        /// </summary>
        public static string MediaAccessFile
        {
            get
            {
                // Built from the Umbraco data directory plus "/Config/MediaProtect.config", made
                // absolute and then mapped to a physical path; this is a different file from
                // ConfigFile.
                return IOHelper.MapPath(VirtualPathUtility.ToAbsolute(String.Format("{0}/Config/MediaProtect.config", SystemDirectories.Data)));
            }
        }

        /// <summary>
        /// Always give acess to any umbraco user
        /// defaults to false
        /// </summary>
        public static bool AllowAccessForUmbracoUsers
        {
            get
            {
                const string cacheKey = XmlMediaProtectSettings + XmlIgnoreLoginForLoggedInUsers;

                // When the cached entry gives no value through ToBoolean, the file is read.
                var ignoreUmbracousers = CachingHelper.GetFromCache<string>(cacheKey).ToBoolean();
                if (!ignoreUmbracousers.HasValue)
                {
                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        // The XmlIgnoreLoginForLoggedInUsers node takes precedence: when it is
                        // present, its text alone decides, even if the
                        // XmlAllowAccessForUmbracoUsers node says True.
                        var node = config.SelectSingleNode(XmlMediaProtectSettings + XmlIgnoreLoginForLoggedInUsers);
                        if (node != null)
                        {
                            // The comparison ignores case, so "true" and "TRUE" both count, while
                            // any other text, such as "1" or "yes", gives false.
                            ignoreUmbracousers = node.InnerText.Equals("True", StringComparison.CurrentCultureIgnoreCase);
                        }
                        else
                        {
                            var accessNode = config.SelectSingleNode(XmlMediaProtectSettings + XmlAllowAccessForUmbracoUsers);
                            // With neither node present the result is false.
                            ignoreUmbracousers = (accessNode != null && accessNode.InnerText.Equals("True", StringComparison.CurrentCultureIgnoreCase));
                        }
                        CachingHelper.AddToCache(ignoreUmbracousers, cacheKey, ConfigFile);

                    }
                    else
                    {
                        LogHelper.LogInfo<Config>("MediaProtect config file not found");
                        ignoreUmbracousers = false;
                        // A missing file yields false, cached without the ConfigFile argument.
                        CachingHelper.AddToCache(ignoreUmbracousers, cacheKey);
                    }
                }

                return ignoreUmbracousers ?? false;
            }
        }

        /// <summary>
        /// Exclude roles from protection
        /// </summary>
        public static List<string> ExcludeRoles
        {
            get
            {
                var roles = CachingHelper.GetFromCache<List<string>>(XmlMediaProtectSettings + XmlExcludeRolesListName);
                if (roles == null)
                {
                    roles = new List<string>();

                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        // Selects each role element under the exclude list and reads its name
                        // attribute.
                        var items = config.SelectNodes(XmlMediaProtectSettings + XmlExcludeRolesListName + "/" + XmlExcludeRole);
                        foreach (System.Xml.XmlNode role in items)
                        {
                            var attName = role.Attributes[XmlExcludeRoleName];
                            // Duplicates are dropped and first-seen order is kept, so names A, B,
                            // A give [A, B]; the check is case-sensitive, so "Admin" and "admin"
                            // are both kept.
                            if (!roles.Contains(attName.InnerText))
                            {
                                roles.Add(attName.InnerText);
                            }
                        }
                        CachingHelper.AddToCache(roles, XmlMediaProtectSettings + XmlExcludeRolesListName, ConfigFile);

                    }
                    else
                    {
                        LogHelper.LogInfo<Config>("MediaProtect config file not found");
                        // A missing file caches and returns an empty list, not null.
                        CachingHelper.AddToCache(roles, XmlMediaProtectSettings + XmlExcludeRolesListName);
                    }
                }
                return roles;
            }
        }


        /// <summary>
        /// Sets the enable-log node's text to "True" and saves the document; nothing happens when
        /// the file is missing. The document is saved even when the node is absent. The cache is
        /// not touched here.
        /// </summary>
        public static void SetLoggingEnabled()
        {
            var config = GetConfigDocument();
            if (config != null)
            {
                var logEnabled = config.SelectSingleNode(XmlMediaProtectSettings + XmlEnableLogList);
                if (logEnabled != null)
                {
                    logEnabled.InnerText = "True";
                }
                config.Save(ConfigFile);
            }
        }

        public static bool EnableLogging
        {
            get
            {
                // Same cache-then-file pattern: the file is read only when the cached entry gives
                // no value through ToBoolean.
                var enableLogging = CachingHelper.GetFromCache<string>(XmlMediaProtectSettings + XmlEnableLogList).ToBoolean();
                if (!enableLogging.HasValue)
                {
                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        var logEnabled = config.SelectSingleNode(XmlMediaProtectSettings + XmlEnableLogList);
                        if (logEnabled != null)
                        {
                            enableLogging = logEnabled.InnerText.Equals("True", StringComparison.CurrentCultureIgnoreCase);
                        }
                        else
                        {
                            // A file without the enable-log node gives false, which is logged and
                            // cached with ConfigFile.
                            LogHelper.LogInfo<Config>("MediaProtect config file does not contain log enable setting.");
                            enableLogging = false;
                        }
                        CachingHelper.AddToCache(enableLogging, XmlMediaProtectSettings + XmlEnableLogList, ConfigFile);
                    }
                    else
                    {
                        LogHelper.LogInfo<Config>("MediaProtect config file not found");
                        enableLogging = false;
                        CachingHelper.AddToCache(enableLogging, XmlMediaProtectSettings + XmlEnableLogList);
                    }

                }
                return enableLogging ?? false;
            }
        }
        /// <summary>
        /// The setting comes from an attribute on the enable-log element, not from a separate
        /// element.
        /// </summary>
        public static bool LogPublicMedia
        {
            get
            {
                var logPublic = CachingHelper.GetFromCache<string>(XmlMediaProtectSettings + XmlLogPublicMeda).ToBoolean();
                if (!logPublic.HasValue)
                {
                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        var logEnabled = config.SelectSingleNode(XmlMediaProtectSettings + XmlEnableLogList);
                        if (logEnabled != null)
                        {
                            var attribute = logEnabled.Attributes[XmlLogPublicMedaLog];
                            // When the element exists but has no such attribute, logPublic keeps
                            // no value; that is cached, and the getter returns false.
                            if (attribute != null)
                            {
                                logPublic = attribute.InnerText.Equals("True", StringComparison.CurrentCultureIgnoreCase);
                            }
                        }
                        else
                        {
                            LogHelper.LogInfo<Config>("MediaProtect config file does not contain log enable setting.");
                            logPublic = false;
                        }
                        CachingHelper.AddToCache(logPublic, XmlMediaProtectSettings + XmlLogPublicMeda, ConfigFile);
                    }
                    else
                    {
                        LogHelper.LogInfo<Config>("MediaProtect config file not found");
                        logPublic = false;
                        CachingHelper.AddToCache(logPublic, XmlMediaProtectSettings + XmlLogPublicMeda);
                    }

                }
                return logPublic ?? false;
            }
        }

        /// <summary>
        /// The character used as a column delimiter in the .csv export.
        /// </summary>
        public static string CsvDelimiter
        {
            get
            {
                // Formatting with "{0}" turns a null cache result into "", so a single
                // IsNullOrEmpty check covers both a cache miss and an empty entry.
                string delimiter = String.Format("{0}", CachingHelper.GetFromCache<string>(XmlMediaProtectSettings + XmlCsvDelimiter));
                if (string.IsNullOrEmpty(delimiter))
                {
                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        // The delimiter is read from an attribute on the enable-log element.
                        var setting = config.SelectSingleNode(XmlMediaProtectSettings + XmlEnableLogList);
                        if (setting != null)
                        {
                            var attribute = setting.Attributes[XmlCsvDelimiterAttribute];
                            if (attribute != null)
                            {
                                delimiter = attribute.InnerText;
                            }
                        }
                    }
                    // An empty attribute also falls back to CsvExport.DefaultDelimiter, so an
                    // empty delimiter cannot be configured.
                    if (string.IsNullOrEmpty(delimiter))
                    {
                        delimiter = CsvExport.DefaultDelimiter;
                    }
                    // The resolved value, including the default, is cached with ConfigFile even
                    // when the file is missing.
                    CachingHelper.AddToCache(delimiter, XmlMediaProtectSettings + XmlCsvDelimiter, ConfigFile);
                }
                return delimiter;
            }
        }

        /// <summary>
        /// The string used to indicate the start and end of a string in a .csv file.
        /// </summary>
        public static string CsvStringIndicator
        {
            get
            {
                // Works like CsvDelimiter: the value is read from another attribute on the
                // enable-log element and falls back to CsvExport.DefaultStringIndicator when
                // empty.
                string indicator = String.Format("{0}", CachingHelper.GetFromCache<string>(XmlMediaProtectSettings + XmlCsvStringIndicator));
                if (string.IsNullOrEmpty(indicator))
                {
                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        var setting = config.SelectSingleNode(XmlMediaProtectSettings + XmlEnableLogList);
                        if (setting != null)
                        {
                            var attribute = setting.Attributes[XmlCsvStringIndicatorAttribute];
                            if (attribute != null)
                            {
                                indicator = attribute.InnerText;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(indicator))
                    {
                        indicator = CsvExport.DefaultStringIndicator;
                    }
                    CachingHelper.AddToCache(indicator, XmlMediaProtectSettings + XmlCsvStringIndicator, ConfigFile);
                }
                return indicator;
            }
        }

        #endregion

        #region Miscelaneous

        /// <summary>
        /// Returns a provider type name as a string.
        /// </summary>
        public static string ConfiguredAuthenticationProvider
        {
            get
            {
                string provider = String.Format("{0}", CachingHelper.GetFromCache<string>(XmlConfiguredAuthenticationProvider));
                if (string.IsNullOrEmpty(provider))
                {
                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        var setting = config.SelectSingleNode(XmlConfiguredAuthenticationProviderName);
                        if (setting != null)
                        {
                            provider = setting.InnerText;
                        }
                    }
                    
                    if (string.IsNullOrEmpty(provider))
                    {
                        // Default used when the file, the node or its text is missing.
                        provider = "MediaProtect.Providers.AuthenticationProvider.UmbracoAuthenticationProvider";
                    }
                    CachingHelper.AddToCache(provider, XmlConfiguredAuthenticationProvider, ConfigFile);
                }
                return provider;
            }
        }

        /// <summary>
        /// Missing node or missing file gives false; unlike DisableReturnUrl, a missing file is not
        /// logged here.
        /// </summary>
        public static bool DisableMediaprotectReturnUrl
        {
            get
            {
                var disabled = CachingHelper.GetFromCache<string>(XmlVariousSettings + XmlDisableMediaprotectReturnUrl).ToBoolean();
                if (!disabled.HasValue)
                {
                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        var setting = config.SelectSingleNode(XmlVariousSettings + XmlDisableMediaprotectReturnUrl);
                        if (setting != null)
                        {
                            disabled = setting.InnerText.Equals("True", StringComparison.CurrentCultureIgnoreCase);
                        }
                        else
                        {
                            disabled = false;
                        }
                        CachingHelper.AddToCache(disabled, XmlVariousSettings + XmlDisableMediaprotectReturnUrl, ConfigFile);

                    }
                    else
                    {
                        disabled = false;
                        CachingHelper.AddToCache(disabled, XmlVariousSettings + XmlDisableMediaprotectReturnUrl);
                    }
                }

                return disabled ?? false;
            }
        }

        /// <summary>
        /// Same resolution as DisableMediaprotectReturnUrl: "True" in any case gives true, and
        /// anything else or a missing file gives false, with no log entry.
        /// </summary>
        public static bool DisableMediaprotectDialog
        {
            get
            {
                var disabled = CachingHelper.GetFromCache<string>(XmlVariousSettings + XmlDisableMediaprotectDialog).ToBoolean();
                if (!disabled.HasValue)
                {
                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        var setting = config.SelectSingleNode(XmlVariousSettings + XmlDisableMediaprotectDialog);
                        if (setting != null)
                        {
                            disabled = setting.InnerText.Equals("True", StringComparison.CurrentCultureIgnoreCase);
                        }
                        else
                        {
                            disabled = false;
                        }
                        CachingHelper.AddToCache(disabled, XmlVariousSettings + XmlDisableMediaprotectDialog, ConfigFile);

                    }
                    else
                    {
                        disabled = false;
                        CachingHelper.AddToCache(disabled, XmlVariousSettings + XmlDisableMediaprotectDialog);
                    }
                }

                return disabled ?? false;
            }
        }

        /// <summary>
        /// Same resolution as the two settings above, but a missing file is also logged.
        /// </summary>
        public static bool DisableReturnUrl
        {
            get
            {
                var disabled = CachingHelper.GetFromCache<string>(XmlVariousSettings + XmlDisableReturnUrl).ToBoolean();
                if (!disabled.HasValue)
                {
                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        var setting = config.SelectSingleNode(XmlVariousSettings + XmlDisableReturnUrl);
                        if (setting != null)
                        {
                            disabled = setting.InnerText.Equals("True", StringComparison.CurrentCultureIgnoreCase);
                        }
                        else
                        {
                            disabled = false;
                        }
                        CachingHelper.AddToCache(disabled, XmlVariousSettings + XmlDisableReturnUrl, ConfigFile);

                    }
                    else
                    {
                        LogHelper.LogInfo<Config>("MediaProtect config file not found");
                        disabled = false;
                        CachingHelper.AddToCache(disabled, XmlVariousSettings + XmlDisableReturnUrl);
                    }
                }

                return disabled ?? false;
            }
        }


        public static int DefaultLoginNode
        {
            get
            {
                // The cached text is parsed with ToNullableInt; the file is read only when that
                // gives no value.
                var returnNodeId = CachingHelper.GetFromCache<string>(XmlDefaultLoginNode).ToNullableInt();
                if (!returnNodeId.HasValue)
                {
                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        var defaultNode = config.SelectSingleNode(XmlDefaultLoginNode);
                        if (defaultNode != null)
                        {
                            // A missing node leaves returnNodeId null, which is cached and
                            // returned as 0; MediaProtectDialogApiController.Validate rejects ids
                            // below 1, so 0 shows up there as a missing login page.
                            returnNodeId = defaultNode.InnerText.AsInt();
                        }
                        CachingHelper.AddToCache(returnNodeId, XmlDefaultLoginNode, ConfigFile);
                    }
                    else
                    {
                        LogHelper.LogInfo<Config>("MediaProtect config file not found");
                        CachingHelper.AddToCache(returnNodeId, XmlDefaultLoginNode);
                    }
                }
                return returnNodeId ?? 0;
            }
        }

        public static int DefaultErrorNode
        {
            get
            {
                // Mirrors DefaultLoginNode for the no-rights page; 0 means none is configured and
                // fails the dialog's NoRightsNodeId check.
                var returnNodeId = CachingHelper.GetFromCache<string>(XmlDefaultErrorNode).ToNullableInt();
                if (!returnNodeId.HasValue)
                {
                    var config = GetConfigDocument();
                    if (config != null)
                    {
                        var defaultNode = config.SelectSingleNode(XmlDefaultErrorNode);
                        if (defaultNode != null)
                        {
                            returnNodeId = defaultNode.InnerText.AsInt();
                        }
                        CachingHelper.AddToCache(returnNodeId, XmlDefaultErrorNode, ConfigFile);
                    }
                    else
                    {
                        LogHelper.LogInfo<Config>("MediaProtect config file not found");
                        CachingHelper.AddToCache(returnNodeId, XmlDefaultErrorNode);
                    }
                }
                return returnNodeId ?? 0;
            }
        }

        #endregion
    }

}
