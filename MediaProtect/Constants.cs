namespace MediaProtect
{
    public class Constants
    {
        /// <summary>
        /// Plain version label for the package; nothing in these files reads it.
        /// </summary>
        public const string CurrentVersion = "2.1";

        public const string MigrationsProductName = "MediaProtect";

        /// <summary>
        /// Path to the MediaProtect plugin folder
        /// </summary>
        public const string MediaProtectPluginFolder = "~/App_Plugins/mediaprotect";

        /// <summary>
        /// Path to the MediaProtect config folder
        /// </summary>
        public const string MediaProtectConfigFolder = "~/App_Plugins/mediaprotect/config";

        /// <summary>
        /// Unlike the other folder constants, this path is root-relative with no "~", and it ends
        /// with a slash.
        /// </summary>
        public const string MediaProtectDialogFolder = @"/App_Plugins/mediaprotect/Backoffice/dialogs/";
    }
}
