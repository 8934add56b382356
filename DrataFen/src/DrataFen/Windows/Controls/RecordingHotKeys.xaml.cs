using DrataFen.Config;
using DrataFen.Hotkey;
using DrataFen.Windows.Pages.SubPage;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace DrataFen.Windows.Controls
{
    /// <summary>
    /// Edits the hotkeys of the recording window; shown in a callout over that window.
    /// </summary>
    public partial class RecordingHotKeys : UserControl
    {
        /// <summary>
        /// Shows the editors of all four recording hotkeys.
        /// </summary>
        public RecordingHotKeys(RegionRecordWindow owner)
        {
            InitializeComponent();
            DataContext = new CaptureButtonsViewModel(HotkeyConfig.Hotkeys);
        }

        /// <summary>
        /// Shows only the editor of the given recording hotkey.
        /// </summary>
        public RecordingHotKeys(HotkeyType type, RegionRecordWindow owner) : this(owner)
        {
            foreach (FrameworkElement row in rows.Children)
            {
                row.Visibility = (HotkeyType)row.Tag == type ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CalloutPopupService.CloseAll();
        }
    }
}
