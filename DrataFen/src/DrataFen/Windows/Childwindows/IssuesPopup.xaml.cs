using DrataFen.Capture;
using DrataFen.Enums;
using MahApps.Metro.SimpleChildWindow;
using System.Threading.Tasks;
using System.Windows;

namespace DrataFen.Windows.Childwindows
{
    /// <summary>
    /// Lists the problems found at start-up with their fixes.
    /// </summary>
    public partial class IssuesPopup : ChildWindow
    {
        public IssuesPopup()
        {
            InitializeComponent();
            rowNoFfmpeg.Visibility = App.Issues.Contains(IssueTypes.NoFfmpeg) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// As at start-up, a failed install is swallowed and FFmpeg is checked again afterwards;
        /// the button stays available while it is still missing.
        /// </summary>
        private async void btnInstallFfmpeg_Click(object sender, RoutedEventArgs e)
        {
            btnInstallFfmpeg.IsEnabled = false;
            try
            {
                await Task.Run(() => FFMpegManager.InstallOrUpdate());
            }
            catch
            {

            }
            if (FFMpegManager.FFMpegAvail)
            {
                FFMpegManager.ExecuteHighDpiPropertyFix();
                App.Issues.RemoveAll(x => x == IssueTypes.NoFfmpeg);
                rowNoFfmpeg.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnInstallFfmpeg.IsEnabled = true;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
