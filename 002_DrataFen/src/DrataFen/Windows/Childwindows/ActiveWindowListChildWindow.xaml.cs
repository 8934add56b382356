using MahApps.Metro.Controls;

namespace DrataFen.Windows.Childwindows
{
    /// <summary>
    /// Lists the open windows and captures the chosen one.
    /// </summary>
    public partial class ActiveWindowListChildWindow : MetroWindow
    {
        public ActiveWindowListChildWindow()
        {
            InitializeComponent();
        }
    }
}
