/*
 * Lets the user choose an organization, team and channel of the signed-in Teams user, with a
 * message and a file name, and raises SendClicked with a SendData. It does not upload anything
 * itself. The three combo boxes form a chain: selecting an organization fills the teams, and
 * selecting a team fills the channels. Each box preselects the configured default name, or else
 * its first item. If the user data has to be fetched and there is no internet connection, every
 * callout is closed and the main window's Teams button caption is updated.
 */
using DrataFen.Config;
using Solvivia.SiliconCore.TeamsIntegration;
using Solvivia.SiliconCore.TeamsIntegration.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace DrataFen.Windows.Popups
{
    /// <summary>
    /// Shares a capture to a Teams channel.
    /// </summary>
    public partial class TeamsIntegrationPopup : UserControl
    {
        /// <summary>
        /// The payload is a SendData.
        /// </summary>
        public event EventHandler<object> SendClicked;

        public TeamsIntegrationPopup(string filename)
        {
            InitializeComponent();
            FileName = filename;
            // Only the name without its extension can be edited; btnSend_Click adds the original
            // extension back. For example, "C:\x\cap.mp4" shows "cap", and an edit to "bug" is
            // sent as "bug.mp4".
            tbFileName.Text = Path.GetFileNameWithoutExtension(filename);
            LoadTeams();
        }

        public string FileName { get; }

        /// <summary>
        /// Public, because RegionRecordWindow reads it with dynamic.
        /// </summary>
        public class SendData
        {
            public Organization Org { get; set; }
            public Team Team { get; set; }
            public Channel Channel { get; set; }
            public string Message { get; set; }
            public bool IncludeAttachment { get; set; }
            public string FileName { get; set; }
        }

        /// <summary>
        /// App.GetTeamsData loads no channels, and the share needs each channel with its files
        /// folder, so then the user is loaded again with them.
        /// </summary>
        private async void LoadTeams()
        {
            // The user is fetched again when none is cached, or when no team in any organization
            // has a channel.
            if (App.TeamsUser == null || !App.TeamsUser.Organizations.SelectMany(o => o.Teams).Any(t => t.Channels.Count > 0))
            {
                try
                {
                    App.TeamsUser = await App.TeamsClient.GetUser(true);
                }
                catch (NoInternetException e)
                {
                    MessageBox.Show(e.Message, "Error", MessageBoxButton.OK);
                    CalloutPopupService.CloseAll();
                    App.MainScreen.SetTeamsStatus();
                    return;
                }
            }
            header.Text = "Share to Teams";
            // The fields stay disabled until the user data is present.
            fields.IsEnabled = true;
            // Setting ItemsSource and SelectedItem raises cbOrg_SelectionChanged, which starts the
            // chain down to the channel box.
            Select(cbOrg, App.TeamsUser.Organizations, AppConfig.defaultOrgName, o => o.DisplayName);
        }

        /// <summary>
        /// Fills box and selects the item named name, else the first.
        /// </summary>
        private static void Select<T>(ComboBox box, List<T> items, string name, Func<T, string> displayName) where T : class
        {
            box.ItemsSource = items;
            // A name that matches nothing falls back to the first item. An empty list gives null,
            // and the next handler's type check then skips refilling its box.
            box.SelectedItem = items.FirstOrDefault(i => displayName(i) == name) ?? items.FirstOrDefault();
        }

        private void cbOrg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbOrg.SelectedItem is Organization org)
            {
                Select(cbTeam, org.Teams, AppConfig.defaultTeamName, t => t.DisplayName);
            }
        }

        private void cbTeam_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbTeam.SelectedItem is Team team)
            {
                Select(cbChannel, team.Channels, AppConfig.defaultChannelName, c => c.DisplayName);
            }
        }

        private void cbChannel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Send is enabled only while a channel is selected.
            btnSend.IsEnabled = cbChannel.SelectedItem != null;
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            SendClicked?.Invoke(this, new SendData
            {
                Org = (Organization)cbOrg.SelectedItem,
                Team = (Team)cbTeam.SelectedItem,
                Channel = (Channel)cbChannel.SelectedItem,
                Message = tbMessage.Text,
                IncludeAttachment = checkIncludeAttachment.IsChecked == true,
                FileName = tbFileName.Text + Path.GetExtension(FileName)
            });
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // This closes this popup together with every other open callout.
            CalloutPopupService.CloseAll();
        }
    }
}
