using MahApps.Metro.Controls;

namespace DrataFen.Windows
{
    /// <summary>
    /// The main window.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
