using System.Windows.Controls;

namespace DrataFen.Windows.Controls
{
    /// <summary>
    /// Shows one annotation shape and lets the user move, resize and delete it.
    /// </summary>
    public partial class ShapeWrapper : UserControl
    {
        public ShapeWrapper()
        {
            InitializeComponent();
        }
    }
}
