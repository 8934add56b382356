using Newtonsoft.Json;

namespace DrataFen.Hotkey
{
    /// <summary>
    /// One stored hotkey: its action, modifiers and virtual key.
    /// </summary>
    public class HotkeyConf
    {
        public HotkeyConf(HotkeyType type, uint mods, uint vkc)
        {
            Type = type;
            Mods = mods;
            Vkc = vkc;
        }

        public HotkeyType Type { get; }

        /// <summary>
        /// Win32 MOD_* bits: Alt=1, Control=2, Shift=4, Windows=8.
        /// </summary>
        public uint Mods { get; set; }

        /// <summary>
        /// Win32 virtual-key code.
        /// </summary>
        public uint Vkc { get; set; }

        /// <summary>
        /// Result of the last attempt to register this hotkey with Windows.
        /// </summary>
        [JsonIgnore]
        public Registration Registration { get; set; }
    }
}
