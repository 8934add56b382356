namespace DrataFen.Warnings
{
    /// <summary>
    /// Kind of a warning shown in the main window.
    /// </summary>
    public enum WarningType
    {
        NoHotKeysConfigured = 0,
        Issues = 1
    }
}
