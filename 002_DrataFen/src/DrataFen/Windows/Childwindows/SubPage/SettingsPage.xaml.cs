using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Windows.Pages.SubPage;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DrataFen.Windows.Childwindows.SubPage
{
    /// <summary>
    /// The settings. Each control is filled from its AppConfig setting and writes it back when it
    /// changes.
    /// </summary>
    public partial class SettingsPage : Page
    {
        /// <summary>
        /// The flags choose the tab that opens: recording wins, then teams or zalsavex (the
        /// accounts), then section alone (the hotkeys); with none set the general tab opens. No
        /// caller sets the fourth flag.
        /// </summary>
        public SettingsPage(bool section, bool teams, bool zalsavex, bool fourth, bool recording)
        {
            InitializeComponent();
            if (recording)
            {
                tabs.SelectedItem = tabRecording;
            }
            else if (teams || zalsavex)
            {
                tabs.SelectedItem = tabAccounts;
            }
            else if (section)
            {
                tabs.SelectedItem = tabHotkeys;
            }

            tbImageFolder.Text = AppConfig.localSavePath;
            tbRecordingFolder.Text = AppConfig.localRecordingsSavePath;
            Join(checkStartup, () => AppConfig.startup_withwindows, SetStartWithWindows);
            Join(cbUpdateFreq, () => AppConfig.update_freq, v => AppConfig.update_freq = v);
            // The exclamation mark on Settings tells of a found update; it is applied from here.
            btnUpdate.Visibility = App.RequiresUpdate ? Visibility.Visible : Visibility.Collapsed;

            panelHotkeys.DataContext = new CaptureButtonsViewModel(HotkeyConfig.Hotkeys);

            Join(checkShowCursor, () => AppConfig.show_cursor, v => AppConfig.show_cursor = v);
            Join(checkShowClicks, () => AppConfig.enableBubbleOnClick, v => AppConfig.enableBubbleOnClick = v);
            Join(checkDrawingOptions, () => AppConfig.show_drawing_options_for_recording, v => AppConfig.show_drawing_options_for_recording = v);
            Join(checkStopStart, () => AppConfig.allow_stop_start_recording, v => AppConfig.allow_stop_start_recording = v);
            Join(checkAutoRecord, () => AppConfig.auto_record, v => AppConfig.auto_record = v);
            Join(cbQuality, () => (int)AppConfig.recording_quality, v => AppConfig.recording_quality = (RecordingQualityOption)v);
            sliderDelay.Value = AppConfig.rec_delay;
            sliderDelay.ValueChanged += (s, e) => AppConfig.rec_delay = (float)e.NewValue;
            Join(checkScale, () => AppConfig.scale_recordings, v => AppConfig.scale_recordings = v);
            Join(tbScaleX, () => AppConfig.recording_scalex, v => AppConfig.recording_scalex = v);
            Join(tbScaleY, () => AppConfig.recording_scaley, v => AppConfig.recording_scaley = v);
        }

        private static void Join(CheckBox box, Func<bool> get, Action<bool> set)
        {
            box.IsChecked = get();
            box.Checked += (s, e) => set(true);
            box.Unchecked += (s, e) => set(false);
        }

        private static void Join(ComboBox box, Func<int> get, Action<int> set)
        {
            box.SelectedIndex = get();
            box.SelectionChanged += (s, e) => set(box.SelectedIndex);
        }

        /// <summary>
        /// Only whole numbers are written; other text is left unsaved.
        /// </summary>
        private static void Join(TextBox box, Func<int> get, Action<int> set)
        {
            box.Text = get().ToString();
            box.TextChanged += (s, e) =>
            {
                if (int.TryParse(box.Text, out int value))
                {
                    set(value);
                }
            };
        }

        /// <summary>
        /// App.SetStartup lets the start-on-windows-start registry value win over its argument, so
        /// that value is written first.
        /// </summary>
        private static void SetStartWithWindows(bool enable)
        {
            AppConfig.startup_withwindows = enable;
            Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "start-on-windows-start", enable ? "yes" : "no");
            App.SetStartup("Belrono Capture Tool", enable);
        }

        private void btnImageFolder_Click(object sender, RoutedEventArgs e)
        {
            string folder = ChooseFolder(AppConfig.localSavePath);
            if (folder != null)
            {
                AppConfig.localSavePath = folder;
                tbImageFolder.Text = folder;
            }
        }

        private void btnRecordingFolder_Click(object sender, RoutedEventArgs e)
        {
            string folder = ChooseFolder(AppConfig.localRecordingsSavePath);
            if (folder != null)
            {
                AppConfig.localRecordingsSavePath = folder;
                tbRecordingFolder.Text = folder;
            }
        }

        /// <summary>
        /// Null when the dialog is cancelled.
        /// </summary>
        private static string ChooseFolder(string current)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = current })
            {
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            App.MainScreen.Update();
        }

        /// <summary>
        /// Signs in to Teams. The token cache writes the registry value "teams" itself; usedPassword 0
        /// records the interactive sign-in that App.SetupTeamsIntegration checks at the next start.
        /// </summary>
        private async void btnTeams_Click(object sender, RoutedEventArgs e)
        {
            await App.TeamsClientApplication.PromptForAuthentication();
            if (App.TeamsClientApplication.Authenticated)
            {
                Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "usedPassword", 0, Microsoft.Win32.RegistryValueKind.DWord);
                var authProvider = new Microsoft.Graph.Auth.InteractiveAuthenticationProvider(App.TeamsClientApplication.PublicClientApp, App.TeamsClientApplication.Scopes);
                App.TeamsClientApplication.GraphServiceClient = new Microsoft.Graph.GraphServiceClient(authProvider);
                App.TeamsClient = new Solvivia.SiliconCore.TeamsIntegration.Models.TeamsClient(App.TeamsClientApplication);
                App.GetTeamsData();
            }
            App.MainScreen.SetTeamsStatus();
        }

        private async void btnZalsavex_Click(object sender, RoutedEventArgs e)
        {
            var login = await MahApps.Metro.Controls.Dialogs.DialogManager.ShowLoginAsync(App.MainScreen, "Meldingensysteem", "Log in with your Meldingensysteem account.", new MahApps.Metro.Controls.Dialogs.LoginDialogSettings { NegativeButtonVisibility = Visibility.Visible });
            if (login == null)
            {
                return;
            }
            App.SetRememberMe(login);
            await System.Threading.Tasks.Task.Run(() => App.SetZalsavexIntegration());
            App.MainPage.SetZalsavexStatus();
            if (!App.ConnectedToZalsavex)
            {
                await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(App.MainScreen, "Meldingensysteem", "Could not log in. Please check your user name, password and internet connection.");
            }
        }
    }
}
