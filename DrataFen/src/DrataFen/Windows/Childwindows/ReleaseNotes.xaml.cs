using DrataFen.Config;
using MahApps.Metro.SimpleChildWindow;
using System.Windows;

namespace DrataFen.Windows.Childwindows
{
    /// <summary>
    /// Release notes of the running version.
    /// </summary>
    public partial class ReleaseNotes : ChildWindow
    {
        public ReleaseNotes()
        {
            InitializeComponent();
            tbVersion.Text = $"Version {App.VersionString}, released {AppConfig.ReleaseDate}";
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
