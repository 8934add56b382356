using System.Windows.Controls;

namespace DrataFen.Windows.Popups
{
    /// <summary>
    /// Shares a capture to a Teams channel.
    /// </summary>
    public partial class TeamsIntegrationPopup : UserControl
    {
        public TeamsIntegrationPopup()
        {
            InitializeComponent();
        }
    }
}
