namespace DrataFen.Hotkey
{
    /// <summary>
    /// One stored hotkey: its action, modifiers and virtual key.
    /// </summary>
    public class HotkeyConf
    {
    }
}
