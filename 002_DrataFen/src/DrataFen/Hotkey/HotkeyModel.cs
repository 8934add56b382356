namespace DrataFen.Hotkey
{
    /// <summary>
    /// A hotkey as shown and edited in the hotkey editor.
    /// </summary>
    public class HotkeyModel
    {
    }
}
