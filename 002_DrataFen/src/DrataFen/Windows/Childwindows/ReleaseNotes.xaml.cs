using MahApps.Metro.SimpleChildWindow;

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
        }
    }
}
