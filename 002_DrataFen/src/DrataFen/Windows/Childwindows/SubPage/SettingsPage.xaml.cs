using System.Windows.Controls;

namespace DrataFen.Windows.Childwindows.SubPage
{
    /// <summary>
    /// The settings.
    /// </summary>
    public partial class SettingsPage : Page
    {
        public SettingsPage()
        {
            InitializeComponent();
        }
    }
}
