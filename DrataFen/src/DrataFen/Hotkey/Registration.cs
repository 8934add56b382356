namespace DrataFen.Hotkey
{
    /// <summary>
    /// Outcome of registering a hotkey with Windows.
    /// </summary>
    public enum Registration
    {
        Unregistered = 0,
        Registered = 1,
        Error = 2
    }
}
