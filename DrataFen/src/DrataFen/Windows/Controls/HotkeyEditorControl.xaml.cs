/*
 * Records a keyboard shortcut typed into a text box and writes it into the matching hotkey
 * configuration entry. StartEdit saves the current key and modifier values, zeroes them and
 * suspends hotkeys. The next non-modifier key-up is turned into a virtual-key code and a modifier
 * bitmask and handed to CompleteAquire, which either stores and saves the combination or, if it is
 * taken, restores the saved values. Escape or leaving the box cancels the recording the same way,
 * and StartReset loads the type's default instead. The completing, cancelling and reset paths
 * rebuild the displayed HotkeyModel and call Suspend(false), and the validation rule flags a model
 * whose Registered is false.
 */
using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Extensions;
using DrataFen.Hotkey;
using DrataFen.Warnings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrataFen.Windows.Controls
{

    /// <summary>
    /// Fails validation with a message when the bound HotkeyModel reports Registered as false; a
    /// model with Registered true passes.
    /// </summary>
    public class NotRegisteredValidationError : ValidationRule
    {

        public NotRegisteredValidationError()
        {

        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {

            if ((value as HotkeyModel).Registered == false)
            {
                return new ValidationResult(false, "Could not register this hotkey");
            }

            return ValidationResult.ValidResult;
        }

    }

    /// <summary>
    /// Interaction logic for Hotkeyeditorcontrol.xaml
    /// </summary>
    public partial class HotkeyEditorControl : UserControl
    {

        /// <summary>
        /// Hotkey holds the displayed model. It defaults to null, is set to null while recording or
        /// after Delete or Backspace, and is replaced with a new model when an edit finishes, is
        /// cancelled or is reset; two-way by default so the parent's binding source receives these
        /// changes.
        /// </summary>
        public static readonly DependencyProperty HotkeyProperty = DependencyProperty.Register("Hotkey", typeof(HotkeyModel), typeof(HotkeyEditorControl), new FrameworkPropertyMetadata(default(HotkeyModel), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        //types

        public static readonly DependencyProperty HotkeyTypeProperty = DependencyProperty.Register("HotkeyType", typeof(HotkeyType), typeof(HotkeyEditorControl), new FrameworkPropertyMetadata(HotkeyType.Fullscreen, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Mods is a bitmask built in this file as Alt 1, Control 2, Shift 4, Windows 8, and Vkc is
        /// the virtual-key code from KeyInterop; both are zero while a key is being recorded.
        /// </summary>
        public static readonly DependencyProperty ModsProperty = DependencyProperty.Register("Mods", typeof(uint), typeof(HotkeyEditorControl), new FrameworkPropertyMetadata((uint)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty VkcProperty = DependencyProperty.Register("Vkc", typeof(uint), typeof(HotkeyEditorControl), new FrameworkPropertyMetadata((uint)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        //options
        public static readonly DependencyProperty HideBorderProperty = DependencyProperty.Register("HideBorder", typeof(bool), typeof(HotkeyEditorControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ShowButtonsProperty = DependencyProperty.Register("ShowButtons", typeof(bool), typeof(HotkeyEditorControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public HotkeyModel Hotkey
        {
            get { return (HotkeyModel)GetValue(HotkeyProperty); }
            set { SetValue(HotkeyProperty, value); }
        }

        public bool HideBorder
        {
            get { return (bool)GetValue(HideBorderProperty); }
            set { SetValue(HideBorderProperty, value); }
        }

        public bool ShowButtons
        {
            get { return (bool)GetValue(ShowButtonsProperty); }
            set { SetValue(ShowButtonsProperty, value); }
        }

        public HotkeyType HotkeyType
        {
            get { return (HotkeyType)GetValue(HotkeyTypeProperty); }
            set { SetValue(HotkeyTypeProperty, value); }
        }

        public uint Mods
        {
            get { return (uint)GetValue(ModsProperty); }
            set { SetValue(ModsProperty, value); }
        }

        public uint Vkc
        {
            get { return (uint)GetValue(VkcProperty); }
            set { SetValue(VkcProperty, value); }
        }



        /// <summary> for reverting changes</summary>
        private uint vkcbackup { get; set; }
        /// <summary>
        /// Filled by StartEdit, and read back on Escape, on losing focus and when CompleteAquire
        /// finds the combination taken.
        /// </summary>
        private uint modsbackup { get; set; }
        /// <summary>
        /// Set on each non-repeat key-down while either Windows key is held, and cleared when a
        /// capture completes or is cancelled.
        /// </summary>
        private bool waswindowskeypressed { get; set; }

        /// <summary>
        /// True from StartEdit until a capture completes, is reset or is cancelled; while false,
        /// key-ups are ignored and losing focus does nothing.
        /// </summary>
        private bool listenForKeyPresses { get; set; }

        /// <summary>
        /// Read from HotkeyConfig.Hotkeys when the control is created; each path finds this
        /// control's entry by matching Type against HotkeyType.
        /// </summary>
        public ObservableCollection<HotkeyConf> Confs { get; } = HotkeyConfig.Hotkeys;

        public HotkeyEditorControl()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Marks every key-up handled so the text box does not act on it, and only while recording
        /// turns it into Vkc and Mods.
        /// </summary>
        private void HotkeyTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;

            if (listenForKeyPresses)
            {
                var mods = Keyboard.Modifiers;
                // Windows can already be released by the time this key-up arrives, so
                // Keyboard.Modifiers may lack it. The flag set on key-down adds it back; it is
                // cleared when the capture completes, so a lone Windows key-up does not consume it.
                if (waswindowskeypressed)
                {
                    mods = mods | ModifierKeys.Windows;
                }

                var key = e.Key;
                // WPF reports Key.System when Alt is involved, with the actual key in SystemKey.
                if (key == Key.System)
                {
                    key = e.SystemKey;
                }

                // Vkc is assigned for every key-up while recording, including the modifier-only
                // ones that return below.
                Vkc = (uint)KeyInterop.VirtualKeyFromKey(key);

                // Clear hotkey if escape, backspace or delete is pressed
                if (mods == ModifierKeys.None)
                {
                    if (key == Key.Delete || key == Key.Back || key == Key.Escape)
                    {
                        Hotkey = null;
                        return;
                    }
                }

                // A key-up of a modifier alone, or of Clear, OemClear or Apps, returns with
                // recording still on. For Ctrl+Shift+K with K released first, K's key-up completes
                // the capture while Ctrl and Shift are still in Keyboard.Modifiers.
                if (key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftAlt || key == Key.RightAlt ||
                    key == Key.LeftShift || key == Key.RightShift || key == Key.LWin || key == Key.RWin ||
                    key == Key.Clear || key == Key.OemClear || key == Key.Apps)
                {
                    return;
                }

                // Mods was zeroed by StartEdit and is untouched by the early returns, so these ORs
                // build it from zero: Ctrl+Shift+K gives 2 | 4 = 6.
                if (mods.Has(ModifierKeys.Alt))
                {
                    Mods |= 1u;
                }

                if (mods.Has(ModifierKeys.Control))
                {
                    Mods |= 2u;
                }

                if (mods.Has(ModifierKeys.Shift))
                {
                    Mods |= 4u;
                }

                if (mods.Has(ModifierKeys.Windows))
                {
                    Mods |= 8u;
                }


                waswindowskeypressed = false;
                CompleteAquire();
            }

        }

        /// <summary>
        /// Stops listening before anything else, so the Keyboard.ClearFocus call near the end does
        /// not take the cancel path in the focus-lost handler; then commits or reverts the
        /// combination and rebuilds the warnings.
        /// </summary>
        private void CompleteAquire()
        {

            // Notifications are cleared before the loop below re-adds a warning for each entry
            // still in error or unregistered.
            App.MainScreen.ResetNotifications();

            listenForKeyPresses = false;

            // The first entry whose Type equals this control's HotkeyType; it is also passed to
            // IsKeyComboFree alongside the new values.
            var conf = Confs.Where(x => x.Type == HotkeyType).FirstOrDefault();



            if (HotkeyConfig.IsKeyComboFree(Mods, Vkc, conf))
            {

                var isDefault = HotkeyConfig.IsDefault(Mods, Vkc, HotkeyType);

                // The new values are written into the entry before UpdateHotkeys and Save are
                // called.
                conf.Mods = Mods;
                conf.Vkc = Vkc;

                // UpdateHotkeys runs before conf.Registration is read below, so the model reflects
                // the result of registering the new combination.
                HotkeyConfig.UpdateHotkeys();

                HotkeyConfig.Save();

                // KeyFromVirtualKey turns Vkc back into a WPF Key, and the uint mask is turned
                // back into ModifierKeys for display.
                Hotkey = new HotkeyModel(KeyInterop.KeyFromVirtualKey((int)Vkc), ConvertModsToModifierKeys(Mods), conf.Registration == Registration.Registered, isDefault);
            }
            else
            {

                MessageBox.Show("Hotkey combination already in use!");

                // The taken combination is dropped and the values saved by StartEdit come back;
                // the model uses the entry's existing Registration.
                Vkc = vkcbackup;
                Mods = modsbackup;


                var isDefault = HotkeyConfig.IsDefault(Mods, Vkc, HotkeyType);

                Hotkey = new HotkeyModel(KeyInterop.KeyFromVirtualKey((int)Vkc), ConvertModsToModifierKeys(Mods), conf.Registration == Registration.Registered, isDefault);

            }


            // Runs after either branch and covers every entry, so a failed registration of another
            // action is reported too.
            foreach (var item in Confs.Where(x => x.Registration == Registration.Error || x.Registration == Registration.Unregistered))
            {

                // Invoke runs the lambda synchronously on the main screen's dispatcher thread; the
                // action name is lowercased, so a type named Fullscreen appears as fullscreen.
                App.MainScreen.Dispatcher.Invoke(() => {

                    var error = new WarningModel(WarningType.NoHotKeysConfigured, "Could not load hotkey for the \"" + item.Type.ToString().ToLower() + "\" action. This hotkey may be used by another app.", "Reset all hotkeys"); App.MainScreen.UpdateNotifications(error);

                });
            }

            Keyboard.ClearFocus();

            // Pairs with Suspend(true) in StartEdit.
            HotkeyConfig.Suspend(false);
        }

        private void HotkeyTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the caret at the end whenever the text changes.
            HotkeyTextBox.SelectionStart = HotkeyTextBox.Text.Length;
        }

        /// <summary>
        /// Same mapping as the key-up handler: Control together with Alt gives 2 | 1 = 3.
        /// </summary>
        public uint ConvertModsToUint(ModifierKeys modifierKeys)
        {
            uint realmods = 0;

            if (modifierKeys.Has(ModifierKeys.Alt))
            {
                realmods |= 1u;
            }
            if (modifierKeys.Has(ModifierKeys.Control))
            {
                realmods |= 2u;
            }
            if (modifierKeys.Has(ModifierKeys.Shift))
            {
                realmods |= 4u;
            }
            if (modifierKeys.Has(ModifierKeys.Windows))
            {
                realmods |= 8u;
            }

            return realmods;
        }

        /// <summary>
        /// Returns KeyInterop's virtual-key code for a WPF Key.
        /// </summary>
        public uint ConvertKeyToUint(Key key)
        {
            return (uint)KeyInterop.VirtualKeyFromKey(key);

        }
        /// <summary>
        /// Reverses the bitmask by writing the name of each set flag with a trailing comma, then
        /// parsing the names back and ORing them. For 3, "Control,Alt," loses its last comma,
        /// splits into two names and yields Control | Alt. Bits other than 1, 2, 4 and 8 are not
        /// read, so 0 or 16 returns None.
        /// </summary>
        public ModifierKeys ConvertModsToModifierKeys(uint value)
        {
            var result = new StringBuilder();

            if ((value & 2u) == 2u)
            {
                result.Append(ModifierKeys.Control);
                result.Append(",");
            }

            if ((value & 1u) == 1u)
            {
                result.Append(ModifierKeys.Alt);
                result.Append(",");
            }

            if ((value & 4u) == 4u)
            {
                result.Append(ModifierKeys.Shift);
                result.Append(",");
            }

            if ((value & 8u) == 8u)
            {
                result.Append(ModifierKeys.Windows);
                result.Append(",");
            }

            var modifierKeysInput = result.ToString().Trim();
            if (string.IsNullOrEmpty(modifierKeysInput))
            {
                return ModifierKeys.None;
            }

            // Remove drops the final comma so Split yields no empty entry for Enum.Parse.
            var modifierCharacters = modifierKeysInput.Remove(modifierKeysInput.Length - 1).Split(',');
            var modifiersList = modifierCharacters.Select(r => (ModifierKeys)Enum.Parse(typeof(ModifierKeys), r)).ToList();

            ModifierKeys modifiersValue = ModifierKeys.None;
            foreach (var modifier in modifiersList)
            {
                // None is zero, so assigning the first modifier equals ORing it; the loop amounts
                // to ORing every parsed name.
                if (modifiersValue == ModifierKeys.None)
                {
                    modifiersValue = modifier;
                }
                else
                {
                    modifiersValue |= modifier;
                }
            }

            return modifiersValue;
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            StartEdit();
        }


        /// <summary>
        /// Backs up Vkc and Mods before zeroing them so a cancel can restore them, clears the
        /// model, focuses the text box so its key handlers receive input, and suspends hotkeys
        /// until a later path calls Suspend(false).
        /// </summary>
        public void StartEdit()
        {
            listenForKeyPresses = true;
            vkcbackup = Vkc;
            modsbackup = Mods;
            Vkc = 0;
            Mods = 0;
            Hotkey = null;
            HotkeyTextBox.Focus();

            HotkeyConfig.Suspend(true);
        }

        /// <summary>
        /// Replaces this type's combination with its default: the entry returned by RestoreDefaults
        /// supplies Vkc, Mods and Registration, the config is updated and saved, and the model's
        /// isDefault argument is always true.
        /// </summary>
        public void StartReset()
        {

            App.MainScreen.ResetNotifications();

            // Any recording in progress stops first, so ClearFocus below does not take the cancel
            // path.
            listenForKeyPresses = false;

            var newhotkey = HotkeyConfig.RestoreDefaults(this.HotkeyType, false);
            Vkc = newhotkey.Vkc;
            Mods = newhotkey.Mods;


            HotkeyConfig.UpdateHotkeys();

            HotkeyConfig.Save();

            // Registration is read from the returned entry after UpdateHotkeys has run.
            Hotkey = new HotkeyModel(KeyInterop.KeyFromVirtualKey((int)Vkc), ConvertModsToModifierKeys(Mods), newhotkey.Registration == Registration.Registered, true);

            Keyboard.ClearFocus();

            HotkeyConfig.Suspend(false);


            // Same warning rebuild as in CompleteAquire, here run after hotkeys are resumed.
            foreach (var item in Confs.Where(x => x.Registration == Registration.Error || x.Registration == Registration.Unregistered))
            {

                App.MainScreen.Dispatcher.Invoke(() => {

                    var error = new WarningModel(WarningType.NoHotKeysConfigured, "Could not load hotkey for the \"" + item.Type.ToString().ToLower() + "\" action. This hotkey may be used by another app.", "Reset all hotkeys"); App.MainScreen.UpdateNotifications(error);

                });
            }

        }


        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            StartReset();
        }

        /// <summary>
        /// Escape during recording cancels by restoring the StartEdit backups; any other new
        /// key-down only refreshes the Windows flag.
        /// </summary>
        private void HotkeyTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (listenForKeyPresses && e.Key == Key.Escape)
            {
                // Listening stops before ClearFocus, so the focus-lost handler does not revert a
                // second time and the Escape key-up that follows is ignored.
                listenForKeyPresses = false;
                waswindowskeypressed = false;
                var conf = Confs.Where(x => x.Type == HotkeyType).FirstOrDefault();

                Vkc = vkcbackup;
                Mods = modsbackup;

                var isDefault = HotkeyConfig.IsDefault(Mods, Vkc, HotkeyType);

                Hotkey = new HotkeyModel(KeyInterop.KeyFromVirtualKey((int)Vkc), ConvertModsToModifierKeys(Mods), conf.Registration == Registration.Registered, isDefault);
                Keyboard.ClearFocus();

                HotkeyConfig.Suspend(false);
            }
            else if (!e.IsRepeat)
            {
                // Whether Windows is held is recorded at each new key-down, because it may be
                // released before the key-up handler reads the modifiers.
                waswindowskeypressed = Keyboard.IsKeyDown(Key.LWin) || Keyboard.IsKeyDown(Key.RWin);
            }
        }

        private void HotkeyTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Leaving the box while recording cancels the edit as Escape does, so the hotkeys
            // suspended in StartEdit are registered again.
            if (listenForKeyPresses)
            {
                listenForKeyPresses = false;
                waswindowskeypressed = false;
                // Unlike the Escape path, there is no ClearFocus call, since focus has already
                // left the box.
                var conf = Confs.Where(x => x.Type == HotkeyType).FirstOrDefault();

                Vkc = vkcbackup;
                Mods = modsbackup;

                var isDefault = HotkeyConfig.IsDefault(Mods, Vkc, HotkeyType);

                Hotkey = new HotkeyModel(KeyInterop.KeyFromVirtualKey((int)Vkc), ConvertModsToModifierKeys(Mods), conf.Registration == Registration.Registered, isDefault);

                HotkeyConfig.Suspend(false);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // After loading, forces the text box's Text binding to write its current value to the
            // binding source.
            HotkeyTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

    }

}
