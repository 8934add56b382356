using System;
using System.Windows.Controls;

namespace DrataFen.Windows.Popups
{
    /// <summary>
    /// Shares a capture to a Teams channel.
    /// </summary>
    public partial class TeamsIntegrationPopup : UserControl
    {
        /// <summary>
        /// The payload carries Channel, Org, Team, Message, IncludeAttachment and FileName.
        /// </summary>
        public event EventHandler<object> SendClicked;

        public TeamsIntegrationPopup(string filename)
        {
            InitializeComponent();
            FileName = filename;
        }

        public string FileName { get; }
    }
}
