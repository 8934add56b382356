using System.Windows.Input;

namespace DrataFen.Extensions
{
    public static class ModifierKeysExtensions
    {
        /// <summary>
        /// True when every bit of flag is set in keys.
        /// </summary>
        public static bool Has(this ModifierKeys keys, ModifierKeys flag)
        {
            return (keys & flag) == flag;
        }
    }
}
