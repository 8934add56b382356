namespace DrataFen.Config
{
    /// <summary>
    /// Stores, loads and registers the global hotkeys.
    /// </summary>
    public static class HotkeyConfig
    {
    }
}
