namespace MediaProtect.Model
{
    /// <summary>
    /// The kind of protection the dialog edits
    /// </summary>
    public enum DialogState
    {
        UserNameProtection,
        RoleProtection
    }
}
