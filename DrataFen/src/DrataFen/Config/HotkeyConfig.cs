using DrataFen.Hotkey;
using DrataFen.Warnings;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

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

        /// <summary>
        /// Default Mods and Vkc of every action. Print Screen (0x2C) is freed for the tool at start.
        /// </summary>
        private static readonly Dictionary<HotkeyType, (uint Mods, uint Vkc)> Defaults = new Dictionary<HotkeyType, (uint Mods, uint Vkc)>
        {
            { HotkeyType.Fullscreen, (2, 0x2C) },
            { HotkeyType.Region, (0, 0x2C) },
            { HotkeyType.SelectWindow, (6, 0x57) },
            { HotkeyType.ActiveWindow, (1, 0x2C) },
            { HotkeyType.ActiveScreen, (4, 0x2C) },
            { HotkeyType.RegionRecording, (6, 0x52) },
            { HotkeyType.FullscreenRecording, (6, 0x46) },
            { HotkeyType.ActiveScreenRecording, (6, 0x41) },
            { HotkeyType.Show, (2, 0x26) },
            { HotkeyType.RecordingHotKeyType, (5, 0x52) },
            { HotkeyType.StopRecordingHotKeyType, (5, 0x53) },
            { HotkeyType.PauseRecordingHotKeyType, (5, 0x50) },
            { HotkeyType.ShowHideHotKeyType, (5, 0x54) }
        };

        public static void Load()
        {
            if (!Load(ConfigPoint))
            {
                App.HotKeysConfigReset = true;
            }
        }

        /// <summary>
        /// Fills Hotkeys from path, or with the defaults when there is no file. False when the file
        /// was corrupt; it is then overwritten with the defaults.
        /// </summary>
        internal static bool Load(string path)
        {
            List<HotkeyConf> confs = null;
            if (File.Exists(path))
            {
                try
                {
                    confs = JsonConvert.DeserializeObject<List<HotkeyConf>>(File.ReadAllText(path));
                }
                catch (JsonException)
                {
                }
            }
            var corrupt = confs == null && File.Exists(path);

            Hotkeys.Clear();
            foreach (var conf in confs ?? Defaults.Select(x => new HotkeyConf(x.Key, x.Value.Mods, x.Value.Vkc)).ToList())
            {
                Hotkeys.Add(conf);
            }

            if (corrupt)
            {
                Save(path);
            }
            return !corrupt;
        }

        public static void Save()
        {
            Save(ConfigPoint);
        }

        internal static void Save(string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(Hotkeys, Formatting.Indented));
        }

        /// <summary>
        /// Registers every hotkey (called off the UI thread at log-in) and warns of each that failed.
        /// </summary>
        public static void ApplyAllHotkeys()
        {
            UpdateHotkeys();
            App.MainScreen.Dispatcher.Invoke(() =>
            {
                App.MainScreen.ResetNotifications();
                foreach (var conf in Hotkeys.Where(x => x.Registration != Registration.Registered))
                {
                    App.MainScreen.UpdateNotifications(new WarningModel(WarningType.NoHotKeysConfigured, "Could not load hotkey for the \"" + conf.Type.ToString().ToLower() + "\" action. This hotkey may be used by another app.", "Reset all hotkeys"));
                }
            });
        }

        /// <summary>
        /// Re-registers every hotkey on the main window and sets each one's Registration.
        /// </summary>
        public static void UpdateHotkeys()
        {
            App.MainScreen.Dispatcher.Invoke(App.MainScreen.RegisterHotkeys);
        }

        /// <summary>
        /// Unregisters every hotkey while a new combination is typed (true), registers them again (false).
        /// </summary>
        public static void Suspend(bool suspend)
        {
            if (suspend)
            {
                App.MainScreen.Dispatcher.Invoke(App.MainScreen.UnregAllHKs);
            }
            else
            {
                UpdateHotkeys();
            }
        }

        /// <summary>
        /// True when no action other than self holds the combination.
        /// </summary>
        public static bool IsKeyComboFree(uint mods, uint vkc, HotkeyConf self)
        {
            return !Hotkeys.Any(x => x != self && x.Mods == mods && x.Vkc == vkc);
        }

        public static bool IsDefault(uint mods, uint vkc, HotkeyType type)
        {
            return Defaults[type] == (mods, vkc);
        }

        /// <summary>
        /// Restores, saves and registers every default, then lets the pages refresh their editors.
        /// </summary>
        public static void RestoreDefaults()
        {
            foreach (var conf in Hotkeys)
            {
                RestoreDefaults(conf.Type, false);
            }
            Save();
            UpdateHotkeys();
            App.CallResetEventHandler();
        }

        /// <summary>
        /// Restores the default of one action in place; apply also registers and saves it.
        /// </summary>
        public static HotkeyConf RestoreDefaults(HotkeyType type, bool apply)
        {
            var conf = Hotkeys.First(x => x.Type == type);
            conf.Mods = Defaults[type].Mods;
            conf.Vkc = Defaults[type].Vkc;
            if (apply)
            {
                UpdateHotkeys();
                Save();
            }
            return conf;
        }
    }
}
