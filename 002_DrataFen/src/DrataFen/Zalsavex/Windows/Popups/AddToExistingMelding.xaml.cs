using System.Windows.Controls;

namespace DrataFen.Zalsavex.Windows.Popups
{
    /// <summary>
    /// Adds a capture to an existing melding.
    /// </summary>
    public partial class AddToExistingMelding : UserControl
    {
        public AddToExistingMelding()
        {
            InitializeComponent();
        }
    }
}
