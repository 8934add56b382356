using System.Windows.Controls;

namespace DrataFen.Windows.Controls
{
    /// <summary>
    /// Edits the hotkeys of the recording window.
    /// </summary>
    public partial class RecordingHotKeys : UserControl
    {
        public RecordingHotKeys()
        {
            InitializeComponent();
        }
    }
}
