/*
 * A draggable window that shows a URL in a text box. One button copies the URL and closes the
 * window, another only closes it, and closing trims process memory.
 */
using DrataFen.Native;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace DrataFen.Windows.Popup
{
    /// <summary>
    /// Interaction logic for URLPopup.xaml
    /// </summary>
    public partial class URLPopup : Window
    {
        public URLPopup(string url)
        {
            InitializeComponent();
            this.tbEntry.Text = url;
            this.MouseDown += Window_MouseDown;
            this.btnClose.Click += (a, b) => { Close(); };
            // Copies the url passed to the constructor, not the text box contents, so edits made
            // in the box are not copied.
            this.btnCpy.Click += (a, b) => { Clipboard.SetText(url); Close(); };
            Closing += URLPopup_Closing;
        }

        private void URLPopup_Closing(object sender, CancelEventArgs e)
        {
            NativeMethods.TrimMemoryUse();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e) { if (e.ChangedButton == MouseButton.Left) this.DragMove(); }
    }
}
