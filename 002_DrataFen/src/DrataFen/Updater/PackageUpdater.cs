namespace DrataFen.Updater
{
    /// <summary>
    /// Checks for and installs new versions.
    /// </summary>
    public static class PackageUpdater
    {
    }
}
