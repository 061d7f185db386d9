/*
 * Deletes every file and subfolder under App_Data/TEMP/ClientDependency on both install and
 * uninstall, leaving the folder itself in place. A missing folder ends the call early, and any
 * failure is logged, not thrown, so a file that cannot be deleted stops the clearing partway
 * without failing the installation.
 */
namespace MediaProtect.Install.InstallerActions
{
    using System;
    using System.IO;
    using MediaProtect.Core.Helpers;
    using MediaProtect.Helpers;

    /// <summary>
    /// Empties the client dependency cache, so the back office loads the plug-in's new files
    /// </summary>
    public class ClearClientDependencyCache : IInstallerAction
    {
        public void Install()
        {
            this.Clear();
        }

        public void UnInstall()
        {
            this.Clear();
        }

        private void Clear()
        {
            try
            {
                var cacheFolder = new DirectoryInfo(IOHelper.MapPath("~/App_Data/TEMP/ClientDependency"));
                if (!cacheFolder.Exists)
                {
                    return;
                }
                foreach (var file in cacheFolder.GetFiles())
                {
                    file.Delete();
                }
                foreach (var folder in cacheFolder.GetDirectories())
                {
                    // true deletes each subfolder with its contents; without it a non-empty folder
                    // would throw.
                    folder.Delete(true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError<ClearClientDependencyCache>("Unable to clear the client dependency cache", ex);
            }
        }
    }
}
