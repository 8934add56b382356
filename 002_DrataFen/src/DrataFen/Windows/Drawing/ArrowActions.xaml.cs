using System.Windows.Controls;

namespace DrataFen.Windows.Drawing
{
    /// <summary>
    /// Toolbar of an arrow shape.
    /// </summary>
    public partial class ArrowActions : UserControl
    {
        public ArrowActions()
        {
            InitializeComponent();
        }
    }
}
