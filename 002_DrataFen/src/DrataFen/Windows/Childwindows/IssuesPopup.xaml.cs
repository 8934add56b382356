using MahApps.Metro.SimpleChildWindow;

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
        }
    }
}
