namespace MediaProtect.Install.InstallerActions
{
    /// <summary>
    /// A step of the installation that can be undone
    /// </summary>
    public interface IInstallerAction
    {
        void Install();

        void UnInstall();
    }
}
