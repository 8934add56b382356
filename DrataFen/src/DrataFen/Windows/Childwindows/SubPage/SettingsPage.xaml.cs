using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Windows.Pages.SubPage;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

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

            Join(cbImageFormat, () => (int)AppConfig.img_fmt, v => AppConfig.img_fmt = (EImageFormat)v);
            sliderJpegQuality.Value = AppConfig.jpeg_qual;
            sliderJpegQuality.ValueChanged += (s, e) => AppConfig.jpeg_qual = (uint)e.NewValue;
            Join(checkPreview, () => AppConfig.show_preview_on_save, v => AppConfig.show_preview_on_save = v);
            Join(checkOpenAfterSaving, () => AppConfig.open_after_saving, v => AppConfig.open_after_saving = v);
            Join(checkAlwaysClipboard, () => AppConfig.always_clipboard, v => AppConfig.always_clipboard = v);
            Join(checkAutosaveRegion, () => AppConfig.autosave_region_capture, v => AppConfig.autosave_region_capture = v);
            sliderCaptureDelay.Value = AppConfig.cap_delay;
            sliderCaptureDelay.ValueChanged += (s, e) => AppConfig.cap_delay = (float)e.NewValue;
            sliderWindowDelay.Value = AppConfig.cap_window_delay;
            sliderWindowDelay.ValueChanged += (s, e) => AppConfig.cap_window_delay = (float)e.NewValue;
            Join(checkWindowHighlight, () => AppConfig.cap_window_highlight, v => AppConfig.cap_window_highlight = v);
            Join(checkBackClose, () => AppConfig.cap_back_close, v => AppConfig.cap_back_close = v);
            Join(checkOpenMinimized, () => AppConfig.open_minimized, v => AppConfig.open_minimized = v);
            Join(checkAlwaysMaximized, () => AppConfig.always_maximized, v => AppConfig.always_maximized = v);

            // The text tools look the font up by its System.Drawing family name.
            string[] fonts = System.Drawing.FontFamily.Families.Select(f => f.Name).ToArray();
            cbFont.ItemsSource = fonts;
            Join(cbFont, () => Array.IndexOf(fonts, AppConfig.defaultFontName), v => AppConfig.defaultFontName = fonts[v]);
            Join(colorDrawing, () => AppConfig.default_drawing_color, v => AppConfig.default_drawing_color = v);
            Join(colorLine, () => AppConfig.default_line_color, v => AppConfig.default_line_color = v);
            Join(tbLineWidth, () => AppConfig.default_line_width, v => AppConfig.default_line_width = v);
            Join(colorPencil, () => AppConfig.default_pencil_color, v => AppConfig.default_pencil_color = v);
            Join(tbPencilWidth, () => AppConfig.default_pencil_width, v => AppConfig.default_pencil_width = v);
            Join(colorText, () => AppConfig.default_text_color, v => AppConfig.default_text_color = v);
            Join(checkTextBackground, () => AppConfig.default_text_background, v => AppConfig.default_text_background = v);
            Join(checkTextBorder, () => AppConfig.default_text_border, v => AppConfig.default_text_border = v);
            Join(colorTextBackground, () => AppConfig.default_textbackground_color, v => AppConfig.default_textbackground_color = v);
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
        /// The colour is written as #RRGGBB, the form the settings hold.
        /// </summary>
        private static void Join(Xceed.Wpf.Toolkit.ColorPicker picker, Func<string> get, Action<string> set)
        {
            picker.SelectedColor = (Color)ColorConverter.ConvertFromString(get());
            picker.SelectedColorChanged += (s, e) =>
            {
                if (e.NewValue is Color color)
                {
                    set($"#{color.R:X2}{color.G:X2}{color.B:X2}");
                }
            };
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
