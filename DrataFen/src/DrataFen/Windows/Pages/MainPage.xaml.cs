/*
 * Runs the main window's navigation page, where side-menu buttons swap sub-pages into the
 * subPageZone frame and capture buttons and a tray icon context menu start the same screenshot and
 * recording actions. Capture work goes to the static CaptureTasks methods and save paths come from
 * AppConfig, through the static usings. Connection state for the Teams and Zalsavex integrations
 * lives on static App members, which this page reads and clears. Button captions double as state:
 * the Teams and Zalsavex click handlers branch on the exact text shown, so whatever sets those
 * captions must use the same strings. Each navigation sets btnHome, btnLocalPictures and
 * btnSettings IsSelected by hand to keep the menu highlight in step with the frame.
 */
#define Zalsavex
using DrataFen.Capture;
using DrataFen.Helpers;
using static DrataFen.Capture.CaptureTasks;
using static DrataFen.Config.AppConfig;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Imaging;
using DrataFen.Windows.Childwindows;
using Telerik.Windows.Controls;
using MahApps.Metro.SimpleChildWindow;

using System.IO;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using DrataFen.Hotkey;
using DrataFen.Config;
using Clipboard = System.Windows.Clipboard;
using Solvivia.SiliconCore.TeamsIntegration;
using Solvivia.SiliconCore.TeamsIntegration.Models;
using MahApps.Metro.IconPacks;
using MahApps.Metro.Controls.Dialogs;
using System.Diagnostics;
using System.Windows.Threading;
using Newtonsoft.Json.Converters;
using DrataFen.Users;
using DrataFen.Windows.Controls;
using DrataFen.Windows.Childwindows.SubPage;
using System.Windows.Controls.Primitives;

namespace DrataFen.Windows.Pages
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page, IDisposable
    {
        /// <summary>
        /// Declared but never read or assigned in this class.
        /// </summary>
        private TextBlock selectedTB;


        bool firstStartup = true;

        /// <summary>
        /// MainPage initialize
        /// </summary>
        public MainPage()
        {
            // The named controls exist only after InitializeComponent, so it must run before
            // btnHome, subPageZone or btnZalsavex is touched; the page then opens on the capture
            // buttons sub-page with Home highlighted.
            InitializeComponent();
            btnHome.IsSelected = true;
            subPageZone.Navigate(new SubPage.CaptureButtons());
            this.Unloaded += MainPage_Unloaded;
            // The caption is set before the button is made visible, so it already reflects
            // App.ConnectedToZalsavex and, when not connected, the result of an internet check run
            // here on the UI thread.
            SetZalsavexStatus();
            btnZalsavex.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// Forces a full garbage collection as the page leaves the visual tree, so objects it let
        /// go of are collected at that point rather than when the runtime next chooses.
        /// </summary>
        private void MainPage_Unloaded(object sender, RoutedEventArgs e)
        {
            GC.Collect();
        }

        /// <summary>
        /// Dispatcher.Invoke lets any thread call this and blocks the caller until the UI thread
        /// has run the lambda; the badge changed is the one on App.MainPage, and Hidden keeps its
        /// layout space where Collapsed would not.
        /// </summary>
        public void UpdateExlamation()
        {
            Dispatcher.Invoke(() =>
            {
                if (App.RequiresUpdate)
                {
                    App.MainPage.UpdateExclamation.Visibility = Visibility.Visible;
                }
                else
                {
                    App.MainPage.UpdateExclamation.Visibility = Visibility.Hidden;
                }
            });
        }


        private Team selectedTeam;

        /// <summary>
        /// Branches on the caption App.MainPage.btnTeams shows. "User password needed", "Connect to
        /// Teams" and "No internet detected" all open settings with the same five flags and select
        /// Settings; "Disconnect from Teams" clears the sign-in instead. Any other caption,
        /// including non-string Content (which "as string" turns into null), falls to default and
        /// does nothing.
        /// </summary>
        private async void btnTeamsStatus_Click(object sender, RoutedEventArgs e)
        {
            switch (App.MainPage.btnTeams.Content as string)
            {
                case "User password needed":
                    // Clearing Content first drops the current sub-page before the new
                    // SettingsPage is navigated to.
                    subPageZone.Content = null;
                    subPageZone.Navigate(new SettingsPage(true, true, false, false, false));
                    btnHome.IsSelected = false;
                    btnLocalPictures.IsSelected = false;
                    btnSettings.IsSelected = true;
                    break;
                case "Connect to Teams":
                    subPageZone.Content = null;
                    subPageZone.Navigate(new SettingsPage(true, true, false, false, false));
                    btnHome.IsSelected = false;
                    btnLocalPictures.IsSelected = false;
                    btnSettings.IsSelected = true;
                    break;
                case "Disconnect from Teams":
                    // All App fields are reset and the saved defaults cleared before
                    // SetTeamsStatus runs, so the status refresh sees the disconnected state when
                    // it rebuilds the caption.
                    App.TeamsClientApplication.SignOut();
                    App.TeamsChanged = true;
                    App.TeamsClient = null;
                    App.TeamsUser = null;
                    App.needsPasswordOnNextTry = false;
                    App.ClearSavedTeamsDefaults();
                    App.MainScreen.SetTeamsStatus();
                    break;
                case "No internet detected":
                    subPageZone.Content = null;
                    subPageZone.Navigate(new SettingsPage(true, true, false, false, false));
                    btnHome.IsSelected = false;
                    btnLocalPictures.IsSelected = false;
                    btnSettings.IsSelected = true;
                    break;
                default:
                    break;
            }


        }

        /// <summary>
        /// Unlike the other settings routes, this does not clear subPageZone.Content first, and it
        /// passes true only in the first of the five flags.
        /// </summary>
        internal void NavigateToHotkeys()
        {
            btnHome.IsSelected = false;
            btnLocalPictures.IsSelected = false;
            btnSettings.IsSelected = true;
            subPageZone.Navigate(new SettingsPage(true, false, false, false, false));
        }

        /// <summary>
        /// Acts only when a team is cleared while one was selected, replacing the frame's Content
        /// with a fresh CaptureButtons directly, without navigation; a non-null t, or null with
        /// nothing selected, leaves the page as it is, and selectedTeam is not changed here.
        /// </summary>
        public void SetTeam(Team t)
        {

            if (t == null && selectedTeam != null)
            {
                subPageZone.Content = new SubPage.CaptureButtons();
            }
        }


        /// <summary>
        /// Capture full screen
        /// </summary>
        private void BtnFullScreen_Click(object sender, RoutedEventArgs e)
        {
            CaptureFullScreenAsync();
        }

        private void BtnRegion_Click(object sender, RoutedEventArgs e)
        {
            CaptureRegionAsync();
        }

        private void BtnRecord_Click(object sender, RoutedEventArgs e)
        {
            // The three recording buttons share CaptureRecord and differ only in the HotkeyType
            // value they pass; the context menu repeats the same three calls.
            CaptureRecord(hotkey: HotkeyType.RegionRecording);
        }

        private void BtnFullScreenRecord_Click(object sender, RoutedEventArgs e)
        {
            CaptureRecord(hotkey: HotkeyType.FullscreenRecording);
        }
        private void BtnActiveScreenRecord_Click(object sender, RoutedEventArgs e)
        {
            CaptureRecord(hotkey: HotkeyType.ActiveScreenRecording);
        }

        private void BtnScrollingCapture_Click(object sender, RoutedEventArgs e)
        {
            CaptureScrolling();
        }

        private async void BtnLastWindow_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog keeps this handler waiting until App.ActiveWindowListWindow is closed.
            App.ActiveWindowListWindow.ShowDialog();
        }


        /// <summary>
        /// Three outcomes: an existing localSavePath is opened; otherwise, if App.ImageBackupFolder
        /// is set and its parent directory exists, a two-button dialog offers that parent;
        /// otherwise a one-button dialog points to settings. The fallback uses
        /// Path.GetDirectoryName, so a backup value of C:\Shots\Backup checks and opens C:\Shots.
        /// </summary>
        private async void BtnLocal_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(localSavePath))
            {
                // Starting a directory path relies on shell execution to open it in a file browser
                // window.
                Process.Start(localSavePath);
            }
            else if (!string.IsNullOrEmpty(App.ImageBackupFolder) && Directory.Exists(Path.GetDirectoryName(App.ImageBackupFolder)))
            {
                var setting = new MetroDialogSettings();
                setting.AffirmativeButtonText = "Open my last used folder";
                setting.NegativeButtonText = "Close";
                setting.DialogMessageFontSize = 14;
                setting.DialogTitleFontSize = 18;
                setting.DefaultButtonFocus = MessageDialogResult.Affirmative;

                // The dialog is hosted on App.MainScreen and the handler resumes once a button is
                // pressed; only the Affirmative result opens the folder, and Close or dismissal
                // does nothing.
                var result = await DialogManager.ShowMessageAsync(App.MainScreen, "Invalid images path!", $"The chosen images path: {localSavePath} does not exist. What do you want to do?", MessageDialogStyle.AffirmativeAndNegative, setting);

                if (result == MessageDialogResult.Affirmative)
                {
                    Process.Start(Path.GetDirectoryName(App.ImageBackupFolder));
                }
            }
            else
            {
                var setting = new MetroDialogSettings();
                setting.AffirmativeButtonText = "Close";
                setting.DialogMessageFontSize = 14;
                setting.DialogTitleFontSize = 18;
                setting.DefaultButtonFocus = MessageDialogResult.Affirmative;

                await DialogManager.ShowMessageAsync(App.MainScreen, "Invalid images path!", $"The chosen images path: {localSavePath} does not exist. Please go to the settings page to change the default save path for images.", MessageDialogStyle.Affirmative, setting);
            }
        }

        /// <summary>
        /// Same three-way choice as BtnLocal_Click, for localRecordingsSavePath, except that
        /// App.RecordingBackupFolder is itself checked and opened, not its parent directory.
        /// </summary>
        private async void btnLocalRecordings_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(localRecordingsSavePath))
            {
                Process.Start(localRecordingsSavePath);
            }
            else if (!string.IsNullOrEmpty(App.RecordingBackupFolder) && Directory.Exists(App.RecordingBackupFolder))
            {
                var setting = new MetroDialogSettings();
                setting.AffirmativeButtonText = "Open my last used folder";
                setting.NegativeButtonText = "Close";
                setting.DialogMessageFontSize = 14;
                setting.DialogTitleFontSize = 18;
                setting.DefaultButtonFocus = MessageDialogResult.Affirmative;

                var result = await DialogManager.ShowMessageAsync(App.MainScreen, "Invalid recording path!", $"The chosen recording path: {localRecordingsSavePath} does not exist. What do you want to do?", MessageDialogStyle.AffirmativeAndNegative, setting);

                if (result == MessageDialogResult.Affirmative)
                {
                    Process.Start(App.RecordingBackupFolder);
                }
            }
            else
            {
                var setting = new MetroDialogSettings();
                setting.AffirmativeButtonText = "Close";
                setting.DialogMessageFontSize = 14;
                setting.DialogTitleFontSize = 18;
                setting.DefaultButtonFocus = MessageDialogResult.Affirmative;

                await DialogManager.ShowMessageAsync(App.MainScreen, "Invalid recording path!", $"The chosen recording path: {localRecordingsSavePath} does not exist. Please go to the settings page to change the default save path for recordings.", MessageDialogStyle.Affirmative, setting);
            }
        }

        /// <summary>
        /// Only the current sub-page is disposed, and only if it implements IDisposable; the page
        /// itself only hides its tray icon, as the next MainPage brings its own.
        /// </summary>
        public void Dispose()
        {
            icon.ShowTrayIcon = false;
            // Content may be null or a page that does not implement IDisposable; the type test is
            // false for both, so neither is disposed.
            if (subPageZone.Content is IDisposable)
            {
                (subPageZone.Content as IDisposable).Dispose();
            }
        }

        public void GoToSettingsRecordingTab()
        {
            subPageZone.Content = null;
            // True only in the fifth flag position, unlike every other SettingsPage call in this
            // class.
            subPageZone.Navigate(new SettingsPage(false, false, false, false, true));
            btnHome.IsSelected = false;
            btnLocalPictures.IsSelected = false;
            btnSettings.IsSelected = true;
        }

        private void btnSettings_Click_1(object sender, RoutedEventArgs e)
        {
            //Settings
            subPageZone.Content = null;
            subPageZone.Navigate(new SettingsPage(false, false, false, false, false));
            btnHome.IsSelected = false;
            btnLocalPictures.IsSelected = false;
            btnSettings.IsSelected = true;
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            // Navigates without clearing Content first and resets the window height to 555,
            // whereas the Zalsavex settings route sets it to 600.
            subPageZone.Navigate(new SubPage.CaptureButtons());
            btnHome.IsSelected = true;
            btnLocalPictures.IsSelected = false;
            btnSettings.IsSelected = false;
            App.MainScreen.Height = 555;
           
        }

        private void btnCurrentActive_Click(object sender, RoutedEventArgs e)
        {
            // btnCurrentActive uses CaptureScreen and btnCurrentActiveWindow uses CaptureCurrent;
            // the context menu maps its active screen and active window items to the same two
            // calls.
            CaptureScreen();
        }

        private void btnCurrentActiveWindow_Click(object sender, RoutedEventArgs e)
        {
            CaptureCurrent();
        }
        #region ZALSAVEX Integration

        /// <summary>
        /// The branch is chosen by the button caption: the connect and offline captions open
        /// settings with the first and third flags set and grow the window to 600; any other
        /// caption, normally the disconnect one, tears the connection down.
        /// </summary>
        private async void btnZalsaVex_Click(object sender, RoutedEventArgs e)
        {
            if ((string)btnZalsavex.Content == "Connect to Meldingensysteem")
            {
                

                subPageZone.Content = null;
                subPageZone.Navigate(new SettingsPage(true, false, true, false, false));
                btnHome.IsSelected = false;
                btnLocalPictures.IsSelected = false;
                btnSettings.IsSelected = true;
                App.MainScreen.Height = 600;
            }
            else if ((string)btnZalsavex.Content == "No internet detected!")
            {
                subPageZone.Content = null;
                subPageZone.Navigate(new SettingsPage(true, false, true, false, false));
                btnHome.IsSelected = false;
                btnLocalPictures.IsSelected = false;
                btnSettings.IsSelected = true;
                App.MainScreen.Height = 600;
            }
            else
            {
                // Because ConnectedToZalsavex is cleared here and the caption is set directly
                // rather than through SetZalsavexStatus, no internet check runs on disconnect, and
                // a later SetZalsavexStatus will not report connected.
                App.HttpHelper = null;
                App.ConnectedToZalsavex = false;


                // The target name must match the one the credential was stored under, or the
                // stored entry stays behind.
                CredentialUtil.RemoveCredentials("DrataFentureToolZalsavexMeldingenSysteem");
                btnZalsavex.Content = "Connect to Meldingensysteem";
                // These AppConfig defaults are emptied in memory only; nothing in this class
                // writes them out.
                default_zalsavex_description = string.Empty;
                default_zalsavex_category = string.Empty;
                default_zalsavex_enviroment = string.Empty;
                default_zalsavex_application = string.Empty;
            }
        }
        #endregion

        #region Context menu

        private void icon_TrayIconMouseClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a left click restores the window; other buttons do nothing in this handler.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                App.MainScreen.ShowAfterBeingMinimized();
            }
        }

        private void contextShow_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // Each context menu handler closes the menu first, so it does not stay open while the
            // chosen action runs.
            contextMenu.IsOpen = false;
            App.MainScreen.ShowAfterBeingMinimized();
        }

        private void contextRegion_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            contextMenu.IsOpen = false;
            CaptureRegionAsync();
        }

        private void contextRecord_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            contextMenu.IsOpen = false;
            CaptureRecord(hotkey: HotkeyType.RegionRecording);
        }

        private void contextActiveScreenRecord_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            contextMenu.IsOpen = false;
            CaptureRecord(hotkey: HotkeyType.ActiveScreenRecording); 
        }

        private void contextFullScreenRecord_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            contextMenu.IsOpen = false;
            CaptureRecord(hotkey: HotkeyType.FullscreenRecording); 
        }

        private void contextActiveWindow_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            contextMenu.IsOpen = false;
            CaptureCurrent();
        }

        private void contextSelectWindow_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            contextMenu.IsOpen = false;
            App.ActiveWindowListWindow.ShowDialog();
        }

        private void contextActiveScreen_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            contextMenu.IsOpen = false;
            CaptureScreen();
        }

        private void contextFullscreen_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            contextMenu.IsOpen = false;
            CaptureFullScreenAsync();
        }

        private void contextLogout_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            contextMenu.IsOpen = false;
            // The login page replaces this page and its tray icon, so the window is shown.
            App.MainScreen.ShowAfterBeingMinimized();
            App.Logout();
        }

        private void contextRestart_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            contextMenu.IsOpen = false;
            App.MainScreen.RestartApplication();
        }

        private void contextExit_Click(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            contextMenu.IsOpen = false;
            // shouldClose is set before Close, which the main window can read while closing;
            // Environment.Exit(0) then ends the process with exit code 0 regardless of other open
            // windows or foreground threads.
            App.MainScreen.shouldClose = true;
            App.MainScreen.Close();
            Environment.Exit(0);
        }
        #endregion

        private async void btnReleaseNotes_Click(object sender, RoutedEventArgs e)
        {

            // PreventFocus and GiveBackFocus bracket the awaited modal child window, so focus is
            // handed back only after the release notes are closed.
            App.MainScreen.PreventFocus();
            await App.MainScreen.ShowChildWindowAsync(new ReleaseNotes() { IsModal = true });
            App.MainScreen.GiveBackFocus();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// With the Conditional attribute, calls to this method are compiled only where the symbol
        /// "Zalsavex" is defined; the #define at the top of this file keeps the call in the
        /// constructor.
        /// </summary>
        [Conditional("Zalsavex")]
        public  void SetZalsavexStatus()
        {

            // Each caption set below is one that btnZalsaVex_Click compares against, so the text
            // must stay identical in both places; a connected state returns first without any
            // network check.
            if (App.ConnectedToZalsavex)
            {
                btnZalsavex.Content = "Disconnect from Meldingensysteem";
                return;
            }

           
            // The internet check runs only when not connected; if it fails the caption is set to
            // the offline text, which btnZalsaVex_Click sends to settings.
            if (!App.ConnectedToZalsavex && !DrataFen.Helpers.Helpers.CheckForInternetConnection())
            {
                btnZalsavex.Content = "No internet detected!";
                return;
            }

            if (!App.ConnectedToZalsavex)
            {
                btnZalsavex.Content = "Connect to Meldingensysteem";
                return;
            }
            
        }
    }
}
