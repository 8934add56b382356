/*
 * A text entry dialog that closes on the OK button, on Alt+O from the window or the text box, or
 * on Escape. Escape also blanks the text and sets wasEscClosed, so a caller can tell a cancel from
 * a confirm. Closing trims process memory.
 */
using DrataFen.Native;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace DrataFen.Windows.Popup
{
    /// <summary>
    /// Interaction logic for TextEntryPopup.xaml
    /// </summary>
    public partial class TextEntryPopup : MetroWindow
    {
        public TextEntryPopup()
        {
            InitializeComponent();
            btnOk.Click += (a, b) => { Close(); };
            Activate();
            tbEntry.Focus();
            // Starts false, so only an Escape close reports true.
            wasEscClosed = false;
            Closing += TextEntryPopup_Closing;
        }

        private void TextEntryPopup_Closing(object sender, CancelEventArgs e)
        {
            NativeMethods.TrimMemoryUse();
        }

        private void focusText() {
            tbEntry.Focus();
        }

        public bool wasEscClosed {get; private set; }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // While Alt is held, WPF reports e.Key as Key.System. The code therefore reads O from
            // the keyboard state instead of from e.Key.
            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && Keyboard.IsKeyDown(Key.O))
            {
                e.Handled = true;
                Close();
            }


            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                wasEscClosed = true;
                // Blanks the text so that a caller reading tbEntry after an Escape close sees an
                // empty entry.
                tbEntry.Text = "";
                Close();
            }
        }

        private void tbEntry_KeyDown(object sender, KeyEventArgs e)
        {
            // Uses the same Alt+O check as the window handler, applied to key presses in the text
            // box.
            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && Keyboard.IsKeyDown(Key.O))
            {
                e.Handled = true;
                Close();
            }

            
        }
    }
}
