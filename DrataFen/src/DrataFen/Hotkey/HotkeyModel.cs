using DrataFen.Extensions;
using System.Collections.Generic;
using System.Windows.Input;

namespace DrataFen.Hotkey
{
    /// <summary>
    /// A hotkey as shown and edited in the hotkey editor.
    /// </summary>
    public class HotkeyModel
    {
        public HotkeyModel(Key key, ModifierKeys modifiers, bool registered, bool isDefault)
        {
            Key = key;
            Modifiers = modifiers;
            Registered = registered;
            IsDefault = isDefault;
        }

        public Key Key { get; }

        public ModifierKeys Modifiers { get; }

        public bool Registered { get; }

        public bool IsDefault { get; }

        /// <summary>
        /// The text shown for the hotkey, e.g. "Ctrl + Shift + R".
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (Modifiers.Has(ModifierKeys.Control))
            {
                parts.Add("Ctrl");
            }
            if (Modifiers.Has(ModifierKeys.Alt))
            {
                parts.Add("Alt");
            }
            if (Modifiers.Has(ModifierKeys.Shift))
            {
                parts.Add("Shift");
            }
            if (Modifiers.Has(ModifierKeys.Windows))
            {
                parts.Add("Win");
            }
            parts.Add(Key.ToString());
            return string.Join(" + ", parts);
        }
    }
}
