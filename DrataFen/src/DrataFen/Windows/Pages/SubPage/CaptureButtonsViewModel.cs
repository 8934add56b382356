/*
 * Turns a collection of hotkey configuration records into HotkeyModel values for display, keeping
 * each source record next to its model. The constructor walks the collection once and switches on
 * each record's Type to fill the matching group of properties. For four of the groups it also
 * builds a bracketed, upper-cased text form. Each conversion goes through
 * ConvertHotKeyConfToHotKey, which combines ConvertVkcToKey for the key code,
 * ConvertModsToModifierKeys for the modifier bits and HotkeyConfig.IsDefault for the default flag.
 * Groups whose type never appears in the collection stay null, and if a type appears twice the
 * later record wins.
 */
using DrataFen.Config;
using DrataFen.Hotkey;
using DrataFen.Native;
using DrataFen.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace DrataFen.Windows.Pages.SubPage
{
    /// <summary>
    /// Properties come in groups, one group per HotkeyType handled in the constructor. Each group
    /// has the converted HotkeyModel, the HotkeyConf it was built from, and a getter that returns
    /// that group's fixed HotkeyType. The recording-control and show/hide groups also carry a
    /// display string.
    /// </summary>
    public class CaptureButtonsViewModel
    {
        #region RecordingHotKey
        /// <summary>
        /// Null until the constructor meets a record of type HotkeyType.RecordingHotKeyType in the
        /// collection. This group is separate from RecordHotKey below, which is filled from
        /// HotkeyType.Recording.
        /// </summary>
        public HotkeyModel RecordingHotKey { get; set; }
        /// <summary>
        /// Set only in the constructor, as the model's ToString upper-cased and wrapped in square
        /// brackets, so a ToString of "ab" becomes "[AB]". It stays null when no matching record
        /// exists.
        /// </summary>
        public string RecordingHotKeyString { get; set; }
        /// <summary>
        /// Returns a constant rather than reading RecordingHotKeyConf.Type, so it has a value even
        /// when no record of this type was supplied.
        /// </summary>
        public HotkeyType RecordingHotKeyType { get { return HotkeyType.RecordingHotKeyType; } }
        /// <summary>
        /// The record that RecordingHotKey was converted from. Read it for the raw Mods and Vkc
        /// values, which the converted model may not preserve exactly.
        /// </summary>
        public HotkeyConf RecordingHotKeyConf { get; set; }
        #endregion

        #region StopRecordingHotKey
        public HotkeyModel StopRecordingHotKey { get; set; }
        public string StopRecordingHotKeyString { get; set; }
        /// <summary>
        /// The enum member name here is StopRecordingHotKeyType, matching the case label the
        /// constructor uses for this group.
        /// </summary>
        public HotkeyType StopRecordingHotKeyType { get { return HotkeyType.StopRecordingHotKeyType; } }
        public HotkeyConf StopRecordingHotKeyConf { get; set; }
        #endregion

        #region PauseRecordingHotKey
        public HotkeyModel PauseRecordingHotKey { get; set; }
        public string PauseRecordingHotKeyString { get; set; }
        /// <summary>
        /// Tied to HotkeyType.PauseRecordingHotKeyType; the constructor fills
        /// PauseRecordingHotKeyString from the same record.
        /// </summary>
        public HotkeyType PauseRecordingHotKeyType { get { return HotkeyType.PauseRecordingHotKeyType; } }
        public HotkeyConf PauseRecordingHotKeyConf { get; set; }
        #endregion
        #region ShowHideToolsHotKey
        public HotkeyModel ShowHideToolsHotKey { get; set; }
        public string ShowHideToolsHotKeyString { get; set; }
        /// <summary>
        /// The property carries "Tools" in its name, but the enum member it returns is
        /// HotkeyType.ShowHideHotKeyType, which is also the case label used to fill this group.
        /// </summary>
        public HotkeyType ShowHideToolsHotKeyType { get { return HotkeyType.ShowHideHotKeyType; } }
        public HotkeyConf ShowHideToolsHotKeyConf { get; set; }
        #endregion

        #region FullScreenHotKey
        /// <summary>
        /// From this group on, there is no display string, and the type and conf property names
        /// drop the "HotKey" suffix, as in FullScreenType and FullScreenConf.
        /// </summary>
        public HotkeyModel FullScreenHotKey { get; set; }
        public HotkeyType FullScreenType { get { return HotkeyType.Fullscreen; } }
        public HotkeyConf FullScreenConf { get; set; }
        #endregion

        #region FullScreenRecordingHotKey
        public HotkeyModel FullScreenRecordingHotKey { get; set; }
        /// <summary>
        /// HotkeyType.FullscreenRecording is a different type from HotkeyType.Fullscreen, so the
        /// two groups are filled from different records.
        /// </summary>
        public HotkeyType FullScreenRecordingType { get { return HotkeyType.FullscreenRecording; } }
        public HotkeyConf FullScreenRecordingConf { get; set; }
        #endregion

        #region RegionRecordingHotKey
        public HotkeyModel RegionRecordingHotKey { get; set; }
        public HotkeyType RegionRecordingType { get { return HotkeyType.RegionRecording; } }
        public HotkeyConf RegionRecordingConf { get; set; }
        #endregion

        #region ActiveScreenRecordingHotKey
        public HotkeyModel ActiveScreenRecordingHotKey { get; set; }
        /// <summary>
        /// Filled from records of HotkeyType.ActiveScreenRecording, as distinct from
        /// ActiveScreenHotKey, which uses HotkeyType.ActiveScreen.
        /// </summary>
        public HotkeyType ActiveScreenRecordingType { get { return HotkeyType.ActiveScreenRecording; } }
        public HotkeyConf ActiveScreenRecordingConf { get; set; }
        #endregion

        #region RegionHotKey
        public HotkeyModel RegionHotKey { get; set; }
        public HotkeyType RegionType { get { return HotkeyType.Region; } }
        public HotkeyConf RegionConf { get; set; }
        #endregion

        #region SelectWindowHotKey
        public HotkeyModel SelectWindowHotKey { get; set; }
        public HotkeyType SelectWindowType { get { return HotkeyType.SelectWindow; } }
        public HotkeyConf SelectWindowConf { get; set; }
        #endregion

        #region ActiveWindowHotKey
        public HotkeyModel ActiveWindowHotKey { get; set; }
        public HotkeyType ActiveWindowType { get { return HotkeyType.ActiveWindow; } }
        public HotkeyConf ActiveWindowConf { get; set; }
        #endregion

        #region ActiveScreenHotKey
        public HotkeyModel ActiveScreenHotKey { get; set; }
        public HotkeyType ActiveScreenType { get { return HotkeyType.ActiveScreen; } }
        public HotkeyConf ActiveScreenConf { get; set; }
        #endregion

        #region RecordHotKey
        public HotkeyModel RecordHotKey { get; set; }
        /// <summary>
        /// Uses HotkeyType.Recording, not RecordingHotKeyType, so this group and the
        /// RecordingHotKey group can hold different key combinations.
        /// </summary>
        public HotkeyType RecordType { get { return HotkeyType.Recording; } }
        public HotkeyConf RecordConf { get; set; }
        #endregion

        #region ShowHotkey
        public HotkeyModel ShowHotkey { get; set; }
        /// <summary>
        /// Tied to HotkeyType.Show; ShowConf below is set from the same record.
        /// </summary>
        public HotkeyType ShowHotkeyType { get { return HotkeyType.Show; } }
        public HotkeyConf ShowConf { get; set; }
        #endregion

        /// <summary>
        /// Assigns properties only for records whose Type has a case below. An empty collection
        /// leaves every model, conf and string null. A null collection throws when the foreach
        /// starts.
        /// </summary>
        public CaptureButtonsViewModel(ObservableCollection<HotkeyConf> hotkeyConfs)
        {
            // Records are taken in collection order. A later record of a type already seen
            // replaces both the model and the conf of that group.
            foreach (HotkeyConf hotkeyConf in hotkeyConfs)
            {
                switch (hotkeyConf.Type)
                {
                    case HotkeyType.RegionRecording:
                        RegionRecordingHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        RegionRecordingConf = hotkeyConf;
                        break;
                    case HotkeyType.FullscreenRecording:
                        FullScreenRecordingHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        FullScreenRecordingConf = hotkeyConf;
                        break;
                    case HotkeyType.ActiveScreenRecording:
                        ActiveScreenRecordingHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        ActiveScreenRecordingConf = hotkeyConf;
                        break;
                    case HotkeyType.Fullscreen:
                        FullScreenHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        FullScreenConf = hotkeyConf;
                        break;
                    case HotkeyType.ShowHideHotKeyType:
                        ShowHideToolsHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        ShowHideToolsHotKeyConf = hotkeyConf;
                        // The string is built from the model just created, never from an earlier
                        // one. ConvertHotKeyConfToHotKey always returns a new object, so ToString
                        // here has a non-null target.
                        ShowHideToolsHotKeyString = "[" + ShowHideToolsHotKey.ToString().ToUpper() + "]";
                        break;
                    case HotkeyType.RecordingHotKeyType:
                        RecordingHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        RecordingHotKeyConf = hotkeyConf;
                        RecordingHotKeyString = "[" + RecordingHotKey.ToString().ToUpper() + "]";
                        break;
                    case HotkeyType.StopRecordingHotKeyType:
                        StopRecordingHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        StopRecordingHotKeyConf = hotkeyConf;
                        StopRecordingHotKeyString = "[" + StopRecordingHotKey.ToString().ToUpper() + "]";
                        break;
                    case HotkeyType.PauseRecordingHotKeyType:
                        PauseRecordingHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        PauseRecordingHotKeyConf = hotkeyConf;
                        PauseRecordingHotKeyString = "[" + PauseRecordingHotKey.ToString().ToUpper() + "]";
                        break;
                    case HotkeyType.Region:
                        RegionHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        RegionConf = hotkeyConf;
                        break;
                    case HotkeyType.ActiveScreen:
                        ActiveScreenHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        ActiveScreenConf = hotkeyConf;
                        break;
                    case HotkeyType.ActiveWindow:
                        ActiveWindowHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        ActiveWindowConf = hotkeyConf;
                        break;
                    case HotkeyType.SelectWindow:
                        SelectWindowHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        SelectWindowConf = hotkeyConf;
                        break;
                    case HotkeyType.Recording:
                        RecordHotKey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        RecordConf = hotkeyConf;
                        break;
                    case HotkeyType.Show:
                        ShowHotkey = ConvertHotKeyConfToHotKey(hotkeyConf);
                        ShowConf = hotkeyConf;
                        break;
                    // Types not listed above are skipped without error, and no property changes
                    // for them.
                    default: break;
                }
            }
        }


        /// <summary>
        /// Builds a display model from one record. The key and modifiers are converted from their
        /// raw numeric forms, and the registration and default flags are computed from the record.
        /// </summary>
        public HotkeyModel ConvertHotKeyConfToHotKey(HotkeyConf hotkeyConf)
        {
            // Any key code that ConvertVkcToKey does not list comes back as Key.LeftAlt.
            Key Key = ConvertVkcToKey(hotkeyConf.Vkc);

            ModifierKeys ModifierKeys = ConvertModsToModifierKeys(hotkeyConf.Mods);

            // The default check is passed the raw Mods and Vkc from the record, not the converted
            // Key and ModifierKeys. This means the LeftAlt fallback for unknown codes does not
            // change this flag.
            bool IsDefault = HotkeyConfig.IsDefault(hotkeyConf.Mods, hotkeyConf.Vkc, hotkeyConf.Type);

            // The third argument is true only when Registration equals Registration.Registered;
            // every other registration state gives false.
            return new HotkeyModel(Key, ModifierKeys, hotkeyConf.Registration == Registration.Registered, IsDefault);
        }

        /// <summary>
        /// Maps a stored virtual-key code to the matching WPF Key by casting it to VirtualKeyCode
        /// and matching it case by case. The cast accepts any uint, so values the enum does not
        /// name reach the default branch.
        /// </summary>
        public Key ConvertVkcToKey(uint value)
        {
            switch ((VirtualKeyCode)value)
            {
                case VirtualKeyCode.CANCEL: return Key.Cancel;
                case VirtualKeyCode.BACK: return Key.Back;
                case VirtualKeyCode.TAB: return Key.Tab;
                case VirtualKeyCode.CLEAR: return Key.Clear;
                case VirtualKeyCode.RETURN: return Key.Return;
                // The generic SHIFT code and the left-side LSHIFT code both give Key.LeftShift,
                // CONTROL and LCONTROL both give Key.LeftCtrl, and MENU and LMENU Key.LeftAlt. A
                // displayed left modifier therefore cannot tell which stored code it came from.
                case VirtualKeyCode.SHIFT: return Key.LeftShift;
                case VirtualKeyCode.CONTROL: return Key.LeftCtrl;
                case VirtualKeyCode.MENU: return Key.LeftAlt;
                case VirtualKeyCode.PAUSE: return Key.Pause;
                case VirtualKeyCode.CAPITAL: return Key.Capital;
                case VirtualKeyCode.KANA: return Key.KanaMode;
                case VirtualKeyCode.JUNJA: return Key.JunjaMode;
                case VirtualKeyCode.FINAL: return Key.FinalMode;
                case VirtualKeyCode.HANJA: return Key.HanjaMode;
                case VirtualKeyCode.ESCAPE: return Key.Escape;
                case VirtualKeyCode.CONVERT: return Key.ImeConvert;
                case VirtualKeyCode.NONCONVERT: return Key.ImeNonConvert;
                case VirtualKeyCode.ACCEPT: return Key.ImeAccept;
                case VirtualKeyCode.MODECHANGE: return Key.ImeModeChange;
                case VirtualKeyCode.SPACE: return Key.Space;
                case VirtualKeyCode.PRIOR: return Key.Prior;
                case VirtualKeyCode.NEXT: return Key.Next;
                case VirtualKeyCode.END: return Key.End;
                case VirtualKeyCode.HOME: return Key.Home;
                case VirtualKeyCode.LEFT: return Key.Left;
                case VirtualKeyCode.UP: return Key.Up;
                case VirtualKeyCode.RIGHT: return Key.Right;
                case VirtualKeyCode.DOWN: return Key.Down;
                case VirtualKeyCode.SELECT: return Key.Select;
                case VirtualKeyCode.PRINT: return Key.Print;
                case VirtualKeyCode.EXECUTE: return Key.Execute;
                case VirtualKeyCode.SNAPSHOT: return Key.Snapshot;
                case VirtualKeyCode.INSERT: return Key.Insert;
                case VirtualKeyCode.DELETE: return Key.Delete;
                case VirtualKeyCode.HELP: return Key.Help;
                // Top-row digits map to Key.D0 through Key.D9. Numeric-keypad digits are handled
                // separately further down as NumPad0 through NumPad9.
                case VirtualKeyCode.KEY_0: return Key.D0;
                case VirtualKeyCode.KEY_1: return Key.D1;
                case VirtualKeyCode.KEY_2: return Key.D2;
                case VirtualKeyCode.KEY_3: return Key.D3;
                case VirtualKeyCode.KEY_4: return Key.D4;
                case VirtualKeyCode.KEY_5: return Key.D5;
                case VirtualKeyCode.KEY_6: return Key.D6;
                case VirtualKeyCode.KEY_7: return Key.D7;
                case VirtualKeyCode.KEY_8: return Key.D8;
                case VirtualKeyCode.KEY_9: return Key.D9;
                case VirtualKeyCode.KEY_A: return Key.A;
                case VirtualKeyCode.KEY_B: return Key.B;
                case VirtualKeyCode.KEY_C: return Key.C;
                case VirtualKeyCode.KEY_D: return Key.D;
                case VirtualKeyCode.KEY_E: return Key.E;
                case VirtualKeyCode.KEY_F: return Key.F;
                case VirtualKeyCode.KEY_G: return Key.G;
                case VirtualKeyCode.KEY_H: return Key.H;
                case VirtualKeyCode.KEY_I: return Key.I;
                case VirtualKeyCode.KEY_J: return Key.J;
                case VirtualKeyCode.KEY_K: return Key.K;
                case VirtualKeyCode.KEY_L: return Key.L;
                case VirtualKeyCode.KEY_M: return Key.M;
                case VirtualKeyCode.KEY_N: return Key.N;
                case VirtualKeyCode.KEY_O: return Key.O;
                case VirtualKeyCode.KEY_P: return Key.P;
                case VirtualKeyCode.KEY_Q: return Key.Q;
                case VirtualKeyCode.KEY_R: return Key.R;
                case VirtualKeyCode.KEY_S: return Key.S;
                case VirtualKeyCode.KEY_T: return Key.T;
                case VirtualKeyCode.KEY_U: return Key.U;
                case VirtualKeyCode.KEY_V: return Key.V;
                case VirtualKeyCode.KEY_W: return Key.W;
                case VirtualKeyCode.KEY_X: return Key.X;
                case VirtualKeyCode.KEY_Y: return Key.Y;
                case VirtualKeyCode.KEY_Z: return Key.Z;
                case VirtualKeyCode.LWIN: return Key.LWin;
                case VirtualKeyCode.RWIN: return Key.RWin;
                case VirtualKeyCode.APPS: return Key.Apps;
                case VirtualKeyCode.SLEEP: return Key.Sleep;
                case VirtualKeyCode.NUMPAD0: return Key.NumPad0;
                case VirtualKeyCode.NUMPAD1: return Key.NumPad1;
                case VirtualKeyCode.NUMPAD2: return Key.NumPad2;
                case VirtualKeyCode.NUMPAD3: return Key.NumPad3;
                case VirtualKeyCode.NUMPAD4: return Key.NumPad4;
                case VirtualKeyCode.NUMPAD5: return Key.NumPad5;
                case VirtualKeyCode.NUMPAD6: return Key.NumPad6;
                case VirtualKeyCode.NUMPAD7: return Key.NumPad7;
                case VirtualKeyCode.NUMPAD8: return Key.NumPad8;
                case VirtualKeyCode.NUMPAD9: return Key.NumPad9;
                case VirtualKeyCode.MULTIPLY: return Key.Multiply;
                case VirtualKeyCode.ADD: return Key.Add;
                case VirtualKeyCode.SEPARATOR: return Key.Separator;
                case VirtualKeyCode.SUBTRACT: return Key.Subtract;
                case VirtualKeyCode.DECIMAL: return Key.Decimal;
                case VirtualKeyCode.DIVIDE: return Key.Divide;
                case VirtualKeyCode.F1: return Key.F1;
                case VirtualKeyCode.F2: return Key.F2;
                case VirtualKeyCode.F3: return Key.F3;
                case VirtualKeyCode.F4: return Key.F4;
                case VirtualKeyCode.F5: return Key.F5;
                case VirtualKeyCode.F6: return Key.F6;
                case VirtualKeyCode.F7: return Key.F7;
                case VirtualKeyCode.F8: return Key.F8;
                case VirtualKeyCode.F9: return Key.F9;
                case VirtualKeyCode.F10: return Key.F10;
                case VirtualKeyCode.F11: return Key.F11;
                case VirtualKeyCode.F12: return Key.F12;
                case VirtualKeyCode.F13: return Key.F13;
                case VirtualKeyCode.F14: return Key.F14;
                case VirtualKeyCode.F15: return Key.F15;
                case VirtualKeyCode.F16: return Key.F16;
                case VirtualKeyCode.F17: return Key.F17;
                case VirtualKeyCode.F18: return Key.F18;
                case VirtualKeyCode.F19: return Key.F19;
                case VirtualKeyCode.F20: return Key.F20;
                case VirtualKeyCode.F21: return Key.F21;
                case VirtualKeyCode.F22: return Key.F22;
                case VirtualKeyCode.F23: return Key.F23;
                case VirtualKeyCode.F24: return Key.F24;
                case VirtualKeyCode.NUMLOCK: return Key.NumLock;
                case VirtualKeyCode.SCROLL: return Key.Scroll;
                // The side-specific codes follow. Only the right-hand ones map to Key values that
                // the generic SHIFT, CONTROL and MENU codes never produce.
                case VirtualKeyCode.LSHIFT: return Key.LeftShift;
                case VirtualKeyCode.RSHIFT: return Key.RightShift;
                case VirtualKeyCode.LCONTROL: return Key.LeftCtrl;
                case VirtualKeyCode.RCONTROL: return Key.RightCtrl;
                case VirtualKeyCode.LMENU: return Key.LeftAlt;
                case VirtualKeyCode.RMENU: return Key.RightAlt;
                case VirtualKeyCode.BROWSER_BACK: return Key.BrowserBack;
                case VirtualKeyCode.BROWSER_FORWARD: return Key.BrowserForward;
                case VirtualKeyCode.BROWSER_REFRESH: return Key.BrowserRefresh;
                case VirtualKeyCode.BROWSER_STOP: return Key.BrowserStop;
                case VirtualKeyCode.BROWSER_SEARCH: return Key.BrowserSearch;
                case VirtualKeyCode.BROWSER_FAVORITES: return Key.BrowserFavorites;
                case VirtualKeyCode.BROWSER_HOME: return Key.BrowserHome;
                case VirtualKeyCode.VOLUME_MUTE: return Key.VolumeMute;
                case VirtualKeyCode.VOLUME_DOWN: return Key.VolumeDown;
                case VirtualKeyCode.VOLUME_UP: return Key.VolumeUp;
                case VirtualKeyCode.MEDIA_NEXT_TRACK: return Key.MediaNextTrack;
                case VirtualKeyCode.MEDIA_PREV_TRACK: return Key.MediaPreviousTrack;
                case VirtualKeyCode.MEDIA_STOP: return Key.MediaStop;
                case VirtualKeyCode.MEDIA_PLAY_PAUSE: return Key.MediaPlayPause;
                case VirtualKeyCode.LAUNCH_MAIL: return Key.LaunchMail;
                case VirtualKeyCode.LAUNCH_MEDIA_SELECT: return Key.SelectMedia;
                case VirtualKeyCode.LAUNCH_APP1: return Key.LaunchApplication1;
                case VirtualKeyCode.LAUNCH_APP2: return Key.LaunchApplication2;
                // The OEM codes are matched by enum name to WPF's Oem keys. The character each key
                // prints depends on the keyboard layout, not on this mapping.
                case VirtualKeyCode.OEM_1: return Key.Oem1;
                case VirtualKeyCode.OEM_PLUS: return Key.OemPlus;
                case VirtualKeyCode.OEM_COMMA: return Key.OemComma;
                case VirtualKeyCode.OEM_MINUS: return Key.OemMinus;
                case VirtualKeyCode.OEM_PERIOD: return Key.OemPeriod;
                case VirtualKeyCode.OEM_2: return Key.Oem2;
                case VirtualKeyCode.OEM_3: return Key.Oem3;
                case VirtualKeyCode.OEM_4: return Key.Oem4;
                case VirtualKeyCode.OEM_5: return Key.Oem5;
                case VirtualKeyCode.OEM_6: return Key.Oem6;
                case VirtualKeyCode.OEM_7: return Key.Oem7;
                case VirtualKeyCode.OEM_8: return Key.Oem8;
                case VirtualKeyCode.OEM_102: return Key.Oem102;
                // The IME processing code maps to Key.ImeProcessed, not to a key with a visible
                // character.
                case VirtualKeyCode.PROCESSKEY: return Key.ImeProcessed;
                case VirtualKeyCode.ATTN: return Key.Attn;
                case VirtualKeyCode.CRSEL: return Key.CrSel;
                case VirtualKeyCode.EXSEL: return Key.ExSel;
                case VirtualKeyCode.EREOF: return Key.EraseEof;
                case VirtualKeyCode.PLAY: return Key.Play;
                case VirtualKeyCode.ZOOM: return Key.Zoom;
                case VirtualKeyCode.NONAME: return Key.NoName;
                case VirtualKeyCode.PA1: return Key.Pa1;
                case VirtualKeyCode.OEM_CLEAR: return Key.OemClear;
                // Any code not listed above, including a cast value outside the enum, also yields
                // Key.LeftAlt. Such a code cannot be told apart from MENU or LMENU after
                // conversion.
                default: return Key.LeftAlt;
            }
        }
        /// <summary>
        /// Reads modifier bits: 1 means Alt, 2 Control, 4 Shift and 8 Windows, and any other bits
        /// are ignored. It writes the name of each set modifier into a comma-separated string, then
        /// parses the names back and ORs them together. Example: 6 has bits 2 and 4 set, which
        /// builds "Control,Shift,". Dropping the trailing comma gives "Control,Shift", and parsing
        /// and combining gives Control | Shift. An input of 0 or 16 builds an empty string and
        /// returns None.
        /// </summary>
        public ModifierKeys ConvertModsToModifierKeys(uint value)
        {
            var resultString = "";
            if ((value & 2u) == 2u)
            {
                // Appending the enum to a string writes its name, here "Control". That name is
                // what Enum.Parse reads back below.
                resultString += ModifierKeys.Control;
                resultString += ",";
            }
            if ((value & 1u) == 1u)
            {
                resultString += ModifierKeys.Alt;
                resultString += ",";
            }
            if ((value & 4u) == 4u)
            {
                resultString += ModifierKeys.Shift;
                resultString += ",";
            }
            if ((value & 8u) == 8u)
            {
                resultString += ModifierKeys.Windows;
                resultString += ",";
            }

            // The built string has no whitespace, so Trim does not change it. The emptiness test
            // that follows is what detects that no recognised bit was set.
            string resultStr = resultString.Trim();

            if (string.IsNullOrEmpty(resultStr))
            {
                return ModifierKeys.None;
            }

            // Removing the last character drops the trailing comma. Without this, Split would
            // produce a final empty entry, and Enum.Parse would throw on it.
            List<ModifierKeys> modifieKeys = resultStr.Remove(resultStr.Length - 1).Split(',').Select(r => (ModifierKeys)Enum.Parse(typeof(ModifierKeys), r)).ToList();

            ModifierKeys result = ModifierKeys.None;

            foreach (var item in modifieKeys)
            {
                // The first parsed flag replaces None, and each later flag is OR-ed in. For
                // Control and Shift the loop gives Control, then Control | Shift.
                if (result == ModifierKeys.None)
                {
                    result = item;
                }
                else
                {
                    result |= item;
                }
            }

            // Holds only the four modifier flags named above, or None when none of bits 1, 2, 4
            // and 8 was set.
            return result;
        }
    }
}
