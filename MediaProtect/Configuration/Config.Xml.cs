namespace MediaProtect.Configuration
{
    /// <summary>
    /// The XPaths, XPath prefixes and attribute names of the settings in mediaprotect.config; each
    /// also serves as the cache key of its setting.
    /// </summary>
    public partial class Config
    {
        /// <summary>
        /// Path of the error page, formatted with the App_Plugins folder
        /// </summary>
        private const string XmlErrorPagePath = "{0}/mediaprotect/error.html";

        /// <summary>
        /// The media folder path
        /// </summary>
        private const string XmlMedia = "/mediaProtect/media/path";
        private const string XmlMediaPathPath = XmlMedia;

        /// <summary>
        /// Prefix of the protection and log settings
        /// </summary>
        private const string XmlMediaProtectSettings = "/mediaProtect/settings/";
        private const string XmlIgnoreLoginForLoggedInUsers = "ignoreLoginForLoggedInUsers";
        private const string XmlAllowAccessForUmbracoUsers = "allowAccessForUmbracoUsers";
        private const string XmlExcludeRolesListName = "excludeRoles";
        private const string XmlExcludeRole = "role";
        private const string XmlExcludeRoleName = "name";

        /// <summary>
        /// The log element: its text enables logging, its attributes hold the other log settings
        /// </summary>
        private const string XmlEnableLogList = "log";
        private const string XmlLogPublicMeda = "log/@logPublicMedia";
        private const string XmlLogPublicMedaLog = "logPublicMedia";
        private const string XmlCsvDelimiter = "log/@csvDelimiter";
        private const string XmlCsvDelimiterAttribute = "csvDelimiter";
        private const string XmlCsvStringIndicator = "log/@csvStringIndicator";
        private const string XmlCsvStringIndicatorAttribute = "csvStringIndicator";

        /// <summary>
        /// The type name of the authentication provider
        /// </summary>
        private const string XmlConfiguredAuthenticationProvider = "/mediaProtect/authenticationProvider";
        private const string XmlConfiguredAuthenticationProviderName = "/mediaProtect/authenticationProvider/@name";

        /// <summary>
        /// Prefix of the various settings
        /// </summary>
        private const string XmlVariousSettings = "/mediaProtect/various/";
        private const string XmlDisableMediaprotectReturnUrl = "disableMediaprotectReturnUrl";
        private const string XmlDisableMediaprotectDialog = "disableMediaprotectDialog";
        private const string XmlDisableReturnUrl = "disableReturnUrl";

        /// <summary>
        /// The default login and no-access pages of the dialog
        /// </summary>
        private const string XmlDefaultLoginNode = "/mediaProtect/defaults/loginNode";
        private const string XmlDefaultErrorNode = "/mediaProtect/defaults/errorNode";
    }
}
