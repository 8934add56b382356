using DrataFen.Hotkey;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace DrataFen.Config
{
    /// <summary>
    /// Stores, loads and registers the global hotkeys.
    /// </summary>
    public static class HotkeyConfig
    {
        /// <summary>
        /// The one shared collection. Pages keep a reference to it, so it is changed in place and
        /// never replaced.
        /// </summary>
        public static ObservableCollection<HotkeyConf> Hotkeys { get; } = new ObservableCollection<HotkeyConf>();

        /// <summary>
        /// The hotkey file, beside the per-user Ext.config.
        /// </summary>
        public static readonly string ConfigPoint = Path.Combine(Path.GetDirectoryName(AppConfig.ExtConfigPoint), "Hotkeys.json");

        public static void Load()
        {
            throw new NotImplementedException();
        }

        public static void Save()
        {
            throw new NotImplementedException();
        }

        public static void ApplyAllHotkeys()
        {
            throw new NotImplementedException();
        }

        public static void UpdateHotkeys()
        {
            throw new NotImplementedException();
        }

        public static void Suspend(bool suspend)
        {
            throw new NotImplementedException();
        }

        public static bool IsKeyComboFree(uint mods, uint vkc, HotkeyConf self)
        {
            throw new NotImplementedException();
        }

        public static bool IsDefault(uint mods, uint vkc, HotkeyType type)
        {
            throw new NotImplementedException();
        }

        public static void RestoreDefaults()
        {
            throw new NotImplementedException();
        }

        public static HotkeyConf RestoreDefaults(HotkeyType type, bool apply)
        {
            throw new NotImplementedException();
        }
    }
}
