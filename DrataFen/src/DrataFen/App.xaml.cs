/*
 * Starts and runs a single-instance WPF capture tool, keeping its process-wide state in static
 * members of App. OnStartup either wakes a running instance and exits, or reads one-shot registry
 * flags, normalises the config, builds MainScreen and shows it normal or minimised. DoSetup hooks
 * MainScreen_Loaded, which connects Teams and Zalsavex, installs FFmpeg if it is missing and shows
 * the startup dialogs. A timer drives a BackgroundWorker that polls for updates. Display changes
 * against the startup baseline, and unhandled dispatcher exceptions, both end in a restart.
 * Defining Zalsavex here keeps calls to the Conditional("Zalsavex") methods compiled.
 */
#define Zalsavex
using DrataFen.Extensions;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.SimpleChildWindow;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrataFen
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Per-user log folder under LocalApplicationData, ending in a backslash;
        /// OnDispatcherUnhandledException creates it on demand and writes one file per exception
        /// into it.
        /// </summary>
        private static string logPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
            @"\Belrono\Belrono Capture Tool" + @"\logs\";

        /// <summary>
        /// Recording device names filled by SetAudioDevices; CanRecordInput is true only when the
        /// configured input device is one of these names.
        /// </summary>
        public static List<string> AudioDevices { get; set; } = new List<string>();

        public static bool AutoUpdateDisabled { get; set; } = false;

        private static bool ShowHotkeys = false;


        /// <summary>
        /// Problems found at startup; DetectIssues adds to it and opens the issues dialog whenever
        /// it is non-empty.
        /// </summary>
        public static List<Enums.IssueTypes> Issues { get; set; } = new List<Enums.IssueTypes>();

        private static double dpix;
        private static double dpiy;
        private static double olddpix;
        private static double olddpiy;

        public App()
        {
            // Subscribing in the constructor means exceptions raised on the UI dispatcher during
            // OnStartup and later all reach the logging handler below.
            DispatcherUnhandledException += OnDispatcherUnhandledException;
        }

        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF from ending the process, so the handler can
            // write the log and restart in an orderly way instead.
            e.Handled = true;
            // CreateDirectory does nothing if the folder already exists, so this is safe to run on
            // every exception.
            Directory.CreateDirectory(logPath);
            StringBuilder errorFileBuilder = new StringBuilder();
            // ToLongDateString gives the date only, without the time; the exact moment is kept in
            // the file name built below.
            errorFileBuilder.AppendLine("Exception occured at " + DateTime.Now.ToLongDateString());
            errorFileBuilder.AppendLine("Message: " + e.Exception.Message);
            errorFileBuilder.AppendLine("Stacktrace: " + e.Exception.StackTrace);
            if (e.Exception.InnerException != null)
            {
                errorFileBuilder.AppendLine("InnerException (message): " + e.Exception.InnerException.Message);
                errorFileBuilder.AppendLine("InnerException (stacktrace): " + e.Exception.InnerException.StackTrace);
            }
            // ToFileTime counts 100-nanosecond ticks, so two errors a second apart still get
            // distinct names, for example 133000000000000000_error_log.txt and a value larger by
            // ten million.
            string filepath = Path.Combine(logPath, string.Format("{0}_error_log.txt", DateTime.Now.ToFileTime()));
            File.WriteAllText(filepath, errorFileBuilder.ToString());
            MessageBox.Show("An unspecified error has occured. To ensure proper functionality, the application will now be restarted. A log with the error has been written to: " + filepath, "An error has occured!", MessageBoxButton.OK);
            // The restart runs after the log is on disk and the message box is closed, so the path
            // shown to the user already exists.
            MainScreen.RestartApplication();
        }

        /// <summary>
        /// Act on AppConfig's corrupt
        /// </summary>
        private void SetConfig()
        {
            // Only a flag is set here; MainScreen_Loaded reads AppConfigReset and tells the user
            // once the window can host a dialog.
            if(Config.AppConfig.CheckIfValidConfig() == false)
            {
                AppConfigReset = true;
            }
        }
        /// <summary>
        /// Both events are raised with null sender and null arguments, so handlers must not rely on
        /// either.
        /// </summary>
        public static event EventHandler HotKeysReset;
        public static event EventHandler AudioDevicesUpdated;
        public static bool ConnectedToZalsavex { get; set; } = false;
        public static void CallResetEventHandler()
        {
            HotKeysReset?.Invoke(null, null);
        }

        public static void CallAudioDevicesUpdatedEventHandler()
        {
            // The default input device is stored before the event fires, so every handler already
            // sees the new value in the config.
            Config.AppConfig.audio_input_device = NativeAudio.GetDefaultInputDevice();
            AudioDevicesUpdated?.Invoke(null, null);
        }

        public static void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            if (App.StartListeningForDpiChanges)
            {
                // activemonitors and the DPI list are the baseline saved in
                // InitializeHiddenWindows. Going from two monitors to one, or a scale change on
                // one of them, leads to a restart that rebuilds all windows for the new layout.
                if ((GetActiveMonitors() != activemonitors) || CheckIfDpiChanged())
                {
                    MainScreen.RestartApplication();
                }
            }
        }



        /// <summary>
        /// Static wrapper so code without an App reference can end the application through Current.
        /// </summary>
        public static void ShutDown()
        {
            Current.Shutdown();
        }
        /// <summary>
        /// Logs out the application
        /// </summary>
        public static void Logout()
        {
            // Disable all listeners and clear user variables
            MainScreen.DisableCaptureControls();
            // The user is cleared before the page is disposed; the capture controls were disabled
            // first, so no hotkey or listener can act on a half-torn-down session.
            User = null;
            // Reset main page: drop all data and unbind all events
            MainPage.Dispose();
            MainPage = null;
            // Make changes inside mainscreen
            MainScreen.UnregAllHKs();
            // Hotkeys are unregistered before the login page replaces the content, so no global
            // shortcut stays bound while logged out.
            MainScreen.Content = new Windows.Pages.LoginPage();
        }

        /// <summary>
        /// Creates the main page and the active-window list together; Logout sets MainPage to null,
        /// so this must run again before code that reads MainPage.
        /// </summary>
        public static void CreateMainPageAndWindowList()
        {
            MainPage = new Windows.Pages.MainPage();
            ActiveWindowListWindow = new Windows.Childwindows.ActiveWindowListChildWindow();
        }

        /// <summary>
        /// Counts all monitors Windows Forms currently reports; this count is compared with
        /// activemonitors on display changes.
        /// </summary>
        public static int GetActiveMonitors()
        {
            return System.Windows.Forms.Screen.AllScreens.Length;
        }

        public static string VersionString
        {
            get
            {
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";

            }
        }
        public static bool RequiresUpdate
        {
            get
            {
                return requiresUpdate;


            }

            set
            {
                requiresUpdate = value;
                // Null-conditional because the setter can run before the main page exists or after
                // Logout has set it to null; when a page is present it refreshes its update
                // indicator.
                MainPage?.UpdateExlamation();


            }
        }
        private static bool requiresUpdate;

        /// <summary>
        /// Holding the timer in a static field keeps it referenced for the life of the process, so
        /// it keeps firing update checks.
        /// </summary>
        public static System.Threading.Timer updateTimer;
        public static bool CanRecordAudio { get; set; }
        public static bool CanRecordInput { get; set; }
        public static string InputAudioDevice { get; set; }
        public static Native.NativeAudio NativeAudio { get; set; }
        public static bool CanSaveImage { get; set; }
        public static bool CanSaveRecording { get; set; }
        public static string TempMsiPath { get; set; }
        public static Windows.MainWindow MainScreen { get; set; }
        public static bool Restarted { get; set; }
        public static string TempMsiPath2 { get; set; }

        public static bool CanSaveImages { get; set; }
        public static bool canSaveRecordings { get; set; }
        public static Users.User User { get; set; }
        public static bool IsFirstRun { get; set; }
        public static bool AppConfigReset { get; set; }

        public static bool HotKeysConfigReset { get; set; }
        public static bool IsUpgraded { get; set; }

        public static bool captureWindowOpen { get; set; }
        public static bool captureFullScreenOpen { get; set; }
        public static bool selectWindowOpen { get; set; }
        public static bool captureRecordOpen { get; set; }
        public static bool captureCurrentOpen { get; set; }

        public static bool StartListeningForDpiChanges { get; set; }
        public static string SavedImagePath { get; set; }

        public static Version UpdateVersion { get; set; }

        public static string ImageBackupFolder { get; set; }
        public static string RecordingBackupFolder { get; set; }
        public static Windows.Childwindows.ActiveWindowListChildWindow ActiveWindowListWindow { get; set; }

        public static bool needsPasswordOnNextTry { get; set; }
        public static bool TeamsChanged { get; set; }
        public static string Mp4GifLink { get; internal set; }
        public static global::Windows.UI.Notifications.ToastNotification CurrentToast { get; internal set; }
        public static bool SaveCancelled { get; internal set; }
        public static double OldTop { get; internal set; }
        public static Windows.RegionRecordWindow ActiveRecordWindow { get; internal set; }
        public static bool ShownInTrayMessageShown { get; set; }
        public static bool IgnoreUntilStartup { get; set; }


        #region Zalsavex

        /// <summary>
        /// This is the target name of the stored Windows credential. SetRememberMe writes under it
        /// and SetZalsavexIntegration reads from it, so both depend on this one value.
        /// </summary>
        private const string CredentialRef = "DrataFentureToolZalsavexMeldingenSysteem";

        public static global::Zalsavex.CallApplication.OutlookAddin.Models.CallAddViewModel CallAddViewModel { get; set; }
        public static Zalsavex.ViewModels.CreateNewMeldingViewModel CreateNewMeldingSavedViewModel { get; set; }


        #endregion
        public static Tuple<System.Drawing.Image, Capture.ImageType, Enums.UserActionType, string> Tag { get; set; }


        public static global::Zalsavex.CallApplication.OutlookAddin.Classes.HttpHelper HttpHelper = null;

        #region SiliconCore
        #region IntegrateMethods


        public static bool IsRetrievingTeams { get; set; }

        #endregion



        public static Solvivia.SiliconCore.TeamsIntegration.Models.ClientApplication TeamsClientApplication = default;
        public static Solvivia.SiliconCore.TeamsIntegration.Models.TeamsClient TeamsClient = default;
        public static Solvivia.SiliconCore.TeamsIntegration.Models.TeamsUser TeamsUser = default;



        public static string CLIENTID = "00000000-0000-0000-0000-000000000000";
        public static DateTime? lastShownUpdateMessage = null;


        /// <summary>
        /// A single worker is shared by all timer ticks; CheckForUpdate only starts it when IsBusy
        /// is false, so at most one update check runs at a time.
        /// </summary>
        private static BackgroundWorker updateWorker = new BackgroundWorker();
        private static bool shortcutalreadychecked = false;
        public static bool showUpdateMessageOnNextVisible = false;
        /// <summary>
        /// Counts timer callbacks; CheckForUpdate skips the first one, which the timer fires
        /// immediately because its due time is zero.
        /// </summary>
        private static int updatePass = 0;
        /// <summary>
        /// Monitor count saved by InitializeHiddenWindows and compared in
        /// SystemEvents_DisplaySettingsChanged.
        /// </summary>
        public static int activemonitors = 0;
        /// <summary>
        /// Guards InitializeHiddenWindows so the static SystemEvents handler is attached only once,
        /// however often that method is called.
        /// </summary>
        public static bool displaySettingsChangedEventSubscribed = false;
        #endregion

        #region Actions
        /// <summary>
        /// Empties the saved default organisation, team and channel names in the config.
        /// </summary>
        public static void ClearSavedTeamsDefaults()
        {
            Config.AppConfig.defaultChannelName = string.Empty;
            Config.AppConfig.defaultOrgName = string.Empty;
            Config.AppConfig.defaultTeamName = string.Empty;
        }

        /// <summary>
        /// async void, so the caller cannot await it. IsRetrievingTeams turns true at once, but
        /// TeamsUser is assigned only after GetUser completes.
        /// </summary>
        public static async void GetTeamsData()
        {
            IsRetrievingTeams = true;
            TeamsUser = await TeamsClient.GetUser(false);
        }

        /// <summary>
        /// Builds the Teams client application and tries a silent sign-in. Every unauthenticated
        /// path returns NotConnected, and only the authenticated path assigns TeamsClient, which is
        /// why MainScreen_Loaded checks TeamsClient for null rather than the returned status.
        /// </summary>
        private static async Task<Enums.TeamsStatus> SetupTeamsIntegration()
        {
            System.Security.SecureString secureSecret = null;

            if (secureSecret != null)
            {
                App.TeamsClientApplication = new Solvivia.SiliconCore.TeamsIntegration.Models.ClientApplication(App.CLIENTID, "HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "teams", secureSecret);
            }
            else
            {
                App.TeamsClientApplication = new Solvivia.SiliconCore.TeamsIntegration.Models.ClientApplication(App.CLIENTID, "HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "teams", null);
            }

            // Check if we can try to connect
            if (!Helpers.Helpers.CheckForInternetConnection())
            {
                // With no internet, the application is marked unauthenticated before any token
                // request is made, and TeamsClient is left unassigned.
                TeamsClientApplication.Authenticated = false;
                return Enums.TeamsStatus.NotConnected;
            }

            // Try silently, if that fails, try interactively or use password if possible
            await TeamsClientApplication.TryGetSilentToken();
            // TryGetSilentToken sets Authenticated on the client application; the remaining steps
            // branch on that flag rather than on a return value.
            if (!TeamsClientApplication.Authenticated)
            {
                // Still not connected because of internet issues or unable to give silent access
                if (!Helpers.Helpers.CheckForInternetConnection())
                {
                    return Enums.TeamsStatus.NotConnected;
                }
                // We are not silently connected to the graph. Check if we were previously connected to teams. If so, set preference to interactive
                object tmp = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "teams",
               null);
                // Both values are read from the same key the client application was given. The
                // casts below expect DWORD values, so a value of any other registry type would
                // throw.
                object tmp2 = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "usedPassword",
            null);


                // A prior Teams login made with a password (usedPassword = 1) is signed out, so
                // the next attempt starts fresh.
                if (tmp != null && tmp2 != null)
                {
                    if ((int)tmp2 == 1)
                    {
                        TeamsClientApplication.SignOut();
                        return Enums.TeamsStatus.NotConnected; // use password next time
                    }
                }
                // A prior login without the password flag, or with it set to 0, is also signed out
                // before returning.
                if (tmp != null && (tmp2 == null || (int)tmp2 == 0))
                {
                    TeamsClientApplication.SignOut();
                    return Enums.TeamsStatus.NotConnected; // reset login if previously used interactive elevation
                }
                // Reached when no earlier Teams login is recorded; nothing is signed out.
                return Enums.TeamsStatus.NotConnected;
            }
            else
            {
                // Now that we know we are ready to go, continue creating the graph client 
                var authProvider = new Microsoft.Graph.Auth.InteractiveAuthenticationProvider(TeamsClientApplication.PublicClientApp, TeamsClientApplication.Scopes);

                // Also, immediately create the team client
                TeamsClientApplication.GraphServiceClient = new Microsoft.Graph.GraphServiceClient(authProvider);
                // The Graph client and TeamsClient share TeamsClientApplication, so both use the
                // token cache and scopes it was built with.
                TeamsClient = new Solvivia.SiliconCore.TeamsIntegration.Models.TeamsClient(TeamsClientApplication);
            }

            // setup is done. Return result
            return Enums.TeamsStatus.Connected;
        }


        #endregion


        #region Getters / Setters

        public static Windows.Pages.MainPage MainPage { get; set; }

        public static int FreehandZIndex { get; internal set; }


        #endregion
        #region Setup checks

        /// <summary>
        /// Calls to this method are compiled only where the Zalsavex symbol is defined, as at the
        /// top of this file. Elsewhere the call and the evaluation of its argument are dropped.
        /// </summary>
        [Conditional("Zalsavex")]

        public static void SetRememberMe(MahApps.Metro.Controls.Dialogs.LoginDialogData loginResult)
        {
            // Removing before writing keeps exactly one stored credential under CredentialRef,
            // holding the latest user name and password.
            Capture.CredentialUtil.RemoveCredentials(CredentialRef);
            Capture.CredentialUtil.SetCredentials(CredentialRef, loginResult.Username, loginResult.Password, CredentialManagement.PersistanceType.Enterprise);
        }

        /// <summary>
        /// Prepares events for possible hidden windows
        /// </summary>
        public static void InitializeHiddenWindows()
        {
            // First call only: attach the display handler, then save the monitor count and
            // per-screen DPI as the baseline for later comparisons.
            if (!displaySettingsChangedEventSubscribed)
            {
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged += App.SystemEvents_DisplaySettingsChanged;
                displaySettingsChangedEventSubscribed = true;
                // The baseline is taken when the handler is attached, so changes made before this
                // point do not trigger a restart.
                activemonitors = GetActiveMonitors();
                SetDpiPerScreen();
            }
        }
        /// <summary>
        /// Baseline pairs of each screen with its effective horizontal DPI, rebuilt by
        /// SetDpiPerScreen and read by CheckIfDpiChanged.
        /// </summary>
        public static List<Tuple<System.Windows.Forms.Screen, uint>> screenWithDpi = new List<Tuple<System.Windows.Forms.Screen, uint>>();

        public static void SetDpiPerScreen()
        {
            // Clearing first means the list holds exactly one entry per screen present at this
            // moment.
            App.screenWithDpi.Clear();
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                //Get dpi values per monitor
                uint dpiX;
                uint dpiY;
                // Only dpiX is stored; the vertical value is read but not kept.
                screen.GetDpi(Extensions.DpiType.Effective, out dpiX, out dpiY);
                screenWithDpi.Add(new Tuple<System.Windows.Forms.Screen, uint>(screen, dpiX));
            }
        }

        /// <summary>
        /// Returns true as soon as any current screen is either missing from the baseline or has a
        /// different effective horizontal DPI. For example, 96 stored and 144 read returns true.
        /// Screens that have been removed are caught by the monitor count check instead.
        /// </summary>
        private static bool CheckIfDpiChanged()
        {
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                //Get dpi values per monitor
                uint dpiX;
                uint dpiY;
                screen.GetDpi(Extensions.DpiType.Effective, out dpiX, out dpiY);
                // Screens are matched by DeviceName, so a monitor that reconnects under a new
                // device name counts as new.
                var screenres = screenWithDpi.Where(x => x.Item1.DeviceName == screen.DeviceName).FirstOrDefault();
                if (screenres == null)
                {
                    return true;
                }
                else
                {
                    if (screenres.Item2 != dpiX)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
        #region Auto updating

        private void SetIsAutoUpdatingDisabled()
        {
            object tmp = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "disable-auto-update",
            null);
            // Any value under disable-auto-update turns updates off, whatever its content: a
            // stored 0 disables them just as a 1 does.
            if (tmp != null)
            {
                AutoUpdateDisabled = true;
            }
            else
            {
                AutoUpdateDisabled = false;
            }
        }

        #endregion
        #region startup stuff

        /// <summary>
        /// async void override, so WPF does not wait on it; everything before MainScreen.Show runs
        /// synchronously, because no await appears in this method.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            // Get the toast activator instance from the App class
            // Then, register the app to the specified name
            DesktopNotificationManagerCompat.RegisterAumidAndComServer<MyNotificationActivator>("TalleVia");
            // The toast COM server and activator are registered before the single-instance check,
            // so a toast click can still reach this process.
            DesktopNotificationManagerCompat.RegisterActivator<MyNotificationActivator>();

            // A second start wakes the running instance and ends. A start by a toast
            // (-ToastActivated) is a start in the tray, after which the activator acts.
            if (!DrataFen.Windows.WakeProxy.WakeRunningInstance())
            {
                // This only records whether the config was invalid; the message is shown later in
                // MainScreen_Loaded, once the window exists. It runs before the first write, which
                // throws on a corrupt per-user config.
                SetConfig();

                // Forced to true on every start; ConfigureBackgroundUpdating, which runs later,
                // requires it.
                Config.AppConfig.background_updating = true;

                // Check if auto updates should be disabled
                SetIsAutoUpdatingDisabled();

                bool startMinimized = false;

                // SetIsFirstRun must come before CheckUpgrade, because an upgrade clears
                // IsFirstRun. CheckIfCaptureToolShouldStartMinimized reads the value that results
                // from both.
                SetIsFirstRun();
                SetAudioDevices();
                CheckUpgrade();
                DisableDefaultMicrosoftSnippingToolPrintScreen();
                SetOutlookStatus();
                ConfigureBackgroundUpdating();
                // The base startup runs after the config and registry checks and before the window
                // is built.
                base.OnStartup(e);
                startMinimized = CheckIfCaptureToolShouldStartMinimized(e, startMinimized);

                // Defaults applied only on the first run.
                if (IsFirstRun)
                {
                    Config.AppConfig.default_text_size = 12;
                    Config.AppConfig.save_last_saved_folder = true;
                    Config.AppConfig.recording_quality = Enums.RecordingQualityOption.High;
                }
                
                if (IsFirstRun)
                {
                    Config.AppConfig.rec_fps = 30;
                }

                // The running version is stored on every start; UpdateVersion and the upgrade
                // dialog both read it.
                Config.AppConfig.last_version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                Config.AppConfig.default_text_size = 12;

                // Any value other than 30, or GIF output, sets the rate back to 30.
                if (Config.AppConfig.rec_fps > 30 || Config.AppConfig.rec_fps < 30 || Config.AppConfig.output_type == Enums.OutputType.Gif)
                {
                    Config.AppConfig.rec_fps = 30;
                }

                // The registry preference in start-on-windows-start, when it is present, overrides
                // the config value passed here.
                SetStartup("Belrono Capture Tool", Config.AppConfig.startup_withwindows);

                // Whatever the steps above left, every start ends with MP4 output at 30 frames per
                // second.
                Config.AppConfig.output_type = Enums.OutputType.MP4;
                Config.AppConfig.rec_fps = 30;

                // Reads and consumes the isrestarted flag before the window is built.
                CheckIsRestarted();

                // Cleared at startup, so UpdateWorker_DoWork performs real checks until an update
                // is found.
                RequiresUpdate = false;
                UpdateVersion = Config.AppConfig.last_version;
                // MainScreen must exist before DoSetup, which attaches its Loaded handler, and
                // before InitializeHiddenWindows.
                MainScreen = new Windows.MainWindow();
                DoSetup();
                InitializeHiddenWindows();
                // Set only after the baseline exists, so display changes before this point do not
                // cause a restart.
                StartListeningForDpiChanges = true;

                if (startMinimized)
                {
                    // Hidden from the taskbar while minimised; the process keeps running in the
                    // tray.
                    MainScreen.ShowInTaskbar = false;
                    MainScreen.WindowState = WindowState.Minimized;
                    MainScreen.ShowMinimized();
                }
                else
                {
                    MainScreen.Show();

                }
            }
            else
            {
                // Another instance was woken, so this one ends before any config or registry work
                // is done.
                Shutdown();
            }
        }
        /// <summary>
        /// Runs once the main window has loaded and does the startup work that needs a window for
        /// dialogs, in this order: config warnings, progress dialog, toast shortcut, Teams,
        /// Zalsavex, FFmpeg, welcome or upgrade dialog, status refresh and issue detection.
        /// </summary>
        private async static void MainScreen_Loaded(object sender, RoutedEventArgs e)
        {
            // A window that started minimised is shown first, because the message dialog needs a
            // visible host.
            if (AppConfigReset)
            {
                if (MainScreen.Visibility != Visibility.Visible)
                {
                    MainScreen.ShowAfterBeingMinimized(false);

                }
                await MainScreen.ShowMessageAsync("Corrupt configuration detected!", "A corrupt configuration has been detected. And has been reset to default.");
            }

            if (HotKeysConfigReset)
            {
                if (MainScreen.Visibility != Visibility.Visible)
                {
                    MainScreen.ShowAfterBeingMinimized(false);

                }
                await MainScreen.ShowMessageAsync("Corrupt hotkey configuration detected!", "A corrupt hotkey configuration has been detected. And has been reset to default.");
            }


            // FFmpeg that is already installed gets the high-DPI fix on every load; a fresh
            // install gets it further down.
            if (Capture.FFMpegManager.FFMpegAvail)
            {
                Capture.FFMpegManager.ExecuteHighDpiPropertyFix();
            }


            // A progress dialog is opened only when the window is visible; the FFmpeg branch may
            // create one later.
            MahApps.Metro.Controls.Dialogs.ProgressDialogController controller = null;
            if (MainScreen.Visibility == Visibility.Visible)
            {
                controller = await MainScreen.ShowProgressAsync("Please wait...", "Getting everything ready...");
                controller.SetIndeterminate();
            }

            await Helpers.ToastHelper.CreateShortCutIfNotExist();


            // The returned status is not used; TeamsClient being assigned is what decides whether
            // Teams data is fetched.
            await SetupTeamsIntegration();
            if (TeamsClient != null)
            {
                GetTeamsData();
            }
            // Run on the thread pool because it fetches an access token and checks the connection;
            // the await returns to the UI thread before FFmpeg is handled.
            await System.Threading.Tasks.Task.Run(() => SetZalsavexIntegration());
            // Missing FFmpeg forces the window into view, so the user sees the download progress
            // even after a minimised start.
            if (!Capture.FFMpegManager.FFMpegAvail)
            {
                if (MainScreen.Visibility != Visibility.Visible)
                {
                    // Show the update screen if it is running in the background
                    MainScreen.ShowAfterBeingMinimized(false);

                }
                if (controller != null)
                {
                    controller.SetMessage("Detected missing FFmpeg, downloading and installing FFMPEG first.");
                }
                else
                {
                    controller = await MainScreen.ShowProgressAsync("Please wait...", "Detected missing FFmpeg, downloading and installing FFMPEG first.");
                    controller.SetIndeterminate();
                }
                // A failed install is swallowed; FFmpegAvail stays false, and DetectIssues below
                // then records NoFfmpeg.
                try
                {
                    await System.Threading.Tasks.Task.Run(() => Capture.FFMpegManager.InstallOrUpdate());
                }
                catch
                {

                }
                if (Capture.FFMpegManager.FFMpegAvail)
                {
                    Capture.FFMpegManager.ExecuteHighDpiPropertyFix();
                }
            }
            // Closes whichever progress dialog was opened, the initial one or the FFmpeg one.
            if (controller != null)
            {
                await controller.CloseAsync();
            }


            // IsFirstRun comes from the first-run registry flag and is false after an upgrade, so
            // an upgrade never shows the welcome text.
            if (IsFirstRun)
            {

                MahApps.Metro.Controls.Dialogs.MetroDialogSettings dialogsettings = new MahApps.Metro.Controls.Dialogs.MetroDialogSettings()
                {
                    AffirmativeButtonText = "Understood",
                    DialogMessageFontSize = 14,
                    DialogTitleFontSize = 18,
                    DefaultButtonFocus = MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative,
                };
                await MainScreen.ShowMessageAsync("Welcome", "To take screenshots, you can click on the tiles from the dashboard or use the hotkeys specified below the tiles. You can also choose your own hotkeys by clicking on the edit icon below each tile." + Environment.NewLine + "If you close the Belrono Capture Tool, it will stay open in the system tray. You can then use the hotkeys from anywhere within windows. If you want to fully close the application, you can do this from the system tray by right clicking the icon and clicking close." + Environment.NewLine + "By default, the application automatically starts with Windows. If you want to change this behaviour, you can do this from the settings menu." + Environment.NewLine + Environment.NewLine + "Enjoy!", MahApps.Metro.Controls.Dialogs.MessageDialogStyle.Affirmative, dialogsettings);
                // Set only after the user has closed the welcome dialog.
                Config.AppConfig.background_updating = true;
                Config.AppConfig.first_boot = true;

            }
            // The upgrade notice appears only when the window is visible; after a minimised start
            // it is skipped for this launch.
            if (IsUpgraded && MainScreen.Visibility == Visibility.Visible)
            {
                MahApps.Metro.Controls.Dialogs.MetroDialogSettings DialogMetroSettings = new MahApps.Metro.Controls.Dialogs.MetroDialogSettings()
                {
                    NegativeButtonText = "Alright!",
                    AffirmativeButtonText = "What's new?"
                };
                // Choosing "What's new?" raises a Click on the main page's release notes button,
                // opening the notes through that button's own handler.
                if (await MainScreen.ShowMessageAsync("Upgrade successful!", $"The capture tool has been upgraded to version {Config.AppConfig.last_version.Major}.{Config.AppConfig.last_version.Minor}.{Config.AppConfig.last_version.Build}.{Config.AppConfig.last_version.Revision}.", MahApps.Metro.Controls.Dialogs.MessageDialogStyle.AffirmativeAndNegative, DialogMetroSettings) == MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative)
                {
                    // true -> what's new is acccepted
                    MainPage.btnReleaseNotes.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }

            }

            // Status displays are refreshed after both integrations have been attempted, so they
            // show the results.
            MainScreen.SetTeamsStatus();
            MainPage.SetZalsavexStatus();
            DetectIssues();
        }

        /// <summary>
        /// One-shot flag: a stored 1 sets Restarted and is written back as 0, so only the first
        /// start after it was set sees it.
        /// </summary>
        private static void CheckIsRestarted()
        {
            object tmp = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "isrestarted",
                null);
            if (tmp != null)
            {
                if ((int)tmp == 1)
                {
                    Restarted = true;
                    Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "isrestarted", 0);


                }
            }

        }

        /// <summary>
        /// Check if email client (outlook) is present
        /// </summary>
        private static void SetOutlookStatus()
        {
            try
            {
                // A CurVer key under Outlook.Application means an Outlook COM server is
                // registered. Without the key, or when reading it throws, Outlook is marked
                // disabled.
                var s = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"Outlook.Application\CurVer");

                // email_mode is set to 1 only when Outlook is found; otherwise its stored value is
                // kept.
                if (s != null)
                {
                    Config.AppConfig.email_mode = 1;
                    Config.AppConfig.outlookdisabled = false;
                }
                else
                {
                    Config.AppConfig.outlookdisabled = true;
                }
            }
            catch (Exception ex)
            {

                Config.AppConfig.outlookdisabled = true;
            }
        }

        /// <summary>
        /// Get a list of audio devices that are useable 
        /// Check if they can record audio
        /// Get all things that you can record from
        /// </summary>
        public static void SetAudioDevices()
        {
            // Devices whose names contain "virtual-audio-capturer" are left out of the selectable
            // list.
            AudioDevices = Helpers.DirectShowHelper.GetAudioDevices().Where(x => !x.Contains("virtual-audio-capturer")).ToList();
            CanRecordAudio = Helpers.DirectShowHelper.CheckIfCanRecordAudio();
            if (!CanRecordAudio)
            {
                Config.AppConfig.record_audio = false;
            }
            // Requires a configured device name that appears in the filtered list; an empty name
            // or an empty list gives false.
            CanRecordInput = !string.IsNullOrEmpty(Config.AppConfig.audio_input_device) && AudioDevices.Any() && AudioDevices.Contains(Config.AppConfig.audio_input_device);
            NativeAudio = new Native.NativeAudio();

            // Turns input recording off in the config when the saved device can no longer be used.
            if (!CanRecordInput)
            {
                Config.AppConfig.record_input_audio = false;
            }
            // On return record_audio and CanRecordAudio are false, and audio_input_device holds
            // the system default input device rather than the name checked above.
            Config.AppConfig.record_audio = false;
            CanRecordAudio = false;
            Config.AppConfig.audio_input_device = NativeAudio.GetDefaultInputDevice();
        }
        /// <summary>
        /// Compares the version stored in the config with the entry assembly's version and sets
        /// IsUpgraded. With no stored version both sides are equal, so the flags keep their values;
        /// in every case the stored version is then updated.
        /// </summary>
        public static void CheckUpgrade()
        {

            string compString = Config.AppConfig.current_version;
            Version curver = null;
            Version entryVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            // Version.Parse throws on text that is not a valid version, such as "abc"; nothing
            // here catches that.
            if (!string.IsNullOrEmpty(compString))
            {
                curver = Version.Parse(compString);
            }
            else { curver = entryVersion; }

            int result = curver.CompareTo(entryVersion);
            if (result > 0) //If current > new
            {

                IsUpgraded = false;
            }
            else if (result < 0) //If new > current
            {
                IsUpgraded = true;
                IsFirstRun = false;
            }


            // Written last, so the next start compares against this version.
            Config.AppConfig.current_version = entryVersion.ToString();
        }

        /// <summary>
        /// Uses the first-run DWORD as a one-shot flag: a stored 1 means first run and is reset to
        /// 0; a missing value means the key is new, so it is created with 0 and the run counts as
        /// first.
        /// </summary>
        public static void SetIsFirstRun()
        {
            object tmp = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "first-run",
             null);
            if (tmp != null)
            {
                if ((int)tmp == 1)
                {
                    // Written back before the flag is set, so a crash later in startup still does
                    // not repeat the first-run path.
                    Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "first-run", 0);
                    IsFirstRun = true;
                }
                else
                {

                    IsFirstRun = false;
                }
            }
            else
            {
                // Builds Software\Belrono\Belrono Capture Tool one level at a time. CreateSubKey
                // leaves existing keys as they are, so a partly present path is also handled.
                Microsoft.Win32.RegistryKey s = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
                s.CreateSubKey("Belrono");
                Microsoft.Win32.RegistryKey s2 = s.OpenSubKey("Belrono", true);
                s2.CreateSubKey("Belrono Capture Tool");
                Microsoft.Win32.RegistryKey s3 = s2.OpenSubKey("Belrono Capture Tool", true);
                s3.SetValue("first-run", 0);
                s3.Dispose();
                s2.Dispose();
                s.Dispose();

                // Every later start finds the value 0 and takes the not-first-run branch.
                IsFirstRun = true;
            }


        }

        /// <summary>
        /// If the app must startup minimized, this function checks the run configuration
        /// </summary>
        /// <param name="e"></param>
        /// <param name="startMinimized"></param>
        /// <returns></returns>
        private static bool CheckIfCaptureToolShouldStartMinimized(StartupEventArgs e, bool startMinimized)
        {
            // The order of precedence is: first run shows the window, then a restart marked by
            // CAPTURETOOL_RESTART, then the open_minimized setting, then the /StartMinimized
            // argument written by SetStartup or a toast's -ToastActivated. The registry flag below
            // can still minimize in every case, first run included.
            if (IsFirstRun)
            {
                // The value passed in is overwritten in the first three branches; the argument
                // loop can only set it to true.
                startMinimized = false;
            }
            else if (Environment.GetEnvironmentVariable("CAPTURETOOL_RESTART") == "1")
            {
                // Reset to "0" in this process's environment, so the restart marker is honoured
                // once.
                Environment.SetEnvironmentVariable("CAPTURETOOL_RESTART", "0", EnvironmentVariableTarget.Process);
                startMinimized = true;
            }
            else if (Config.AppConfig.open_minimized == true)
            {

                startMinimized = true;
            }
            else
            {
                // Example: a Run entry that launches with "/StartMinimized" matches here and
                // starts the tool minimised.
                for (int i = 0; i != e.Args.Length; ++i)
                {
                    if (e.Args[i] == "/StartMinimized" || e.Args[i] == "-ToastActivated")
                        startMinimized = true;
                }
            }

            // The restart-minimized DWORD is checked only when nothing above chose to minimise,
            // and it is reset to 0 only when it was 1.
            if (!startMinimized)
            {
                object tmp = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "restart-minimized",
             null);
                if (tmp != null)
                {
                    if ((int)tmp == 1)
                    {
                        Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "restart-minimized", 0);
                        startMinimized = true;

                    }
                    else
                    {
                        startMinimized = false;
                    }
                }
            }

            // True means OnStartup hides the window from the taskbar and shows it minimised.
            return startMinimized;
        }
        /// <summary>
        /// Do setup
        /// Restyle app
        /// 
        /// </summary>
        public static void DoSetup()
        {
            // Must be attached before MainScreen is shown; OnStartup calls Show only after
            // DoSetup, so the Loaded event is not missed.
            MainScreen.Loaded += MainScreen_Loaded;

            // assign style to the application
            Telerik.Windows.Controls.StyleManager.ApplicationTheme = new Telerik.Windows.Controls.FluentTheme();

            // Accent and main colours are set to one colour, and pressed states to a second, so
            // all Telerik controls share these colours.
            Telerik.Windows.Controls.FluentPalette.Palette.AccentColor = (Color)ColorConverter.ConvertFromString("#00adef");
            Telerik.Windows.Controls.FluentPalette.Palette.MainColor = (Color)ColorConverter.ConvertFromString("#00adef");
            Telerik.Windows.Controls.FluentPalette.Palette.AccentPressedColor = (Color)ColorConverter.ConvertFromString("#e6e6e6");
            Telerik.Windows.Controls.FluentPalette.Palette.PressedColor = (Color)ColorConverter.ConvertFromString("#e6e6e6");



            // A root-save-directory value applies the same base path to both the image and the
            // recording save paths; without it both are reset with null.
            object tmp = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "root-save-directory",
            null);
            if (tmp != null)
            {
                Capture.CaptureTasks.resetLocalSavePath(false, (string)tmp);
                Capture.CaptureTasks.resetLocalRecordingSavePath(false, (string)tmp);

            }
            else
            {
                Capture.CaptureTasks.resetLocalSavePath(false, null);
                Capture.CaptureTasks.resetLocalRecordingSavePath(false, null);
            }


            // Ensures the directory named by the hotkey config path exists before that config is
            // read or written.
            Helpers.Helpers.CreateDirectoryFromDirectoryPath(System.IO.Path.GetFullPath(Config.HotkeyConfig.ConfigPoint));
        }



        /// <summary>
        /// Applies the Windows autostart choice. A stored "yes" or "no" in start-on-windows-start
        /// overrides the enable argument and updates the config; a missing value is created from
        /// the argument. The current user's Run key is then rewritten to match.
        /// </summary>
        public static void SetStartup(string AppName, bool enable)
        {
            // Save in registry
            object tmp = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "start-on-windows-start",
             null);
            if (tmp != null)
            {
                // The cast expects a string value; a stored string other than "yes" or "no" keeps
                // the passed-in enable and writes nothing back.
                string value = (string)tmp;
                if (value == "yes")
                {
                    Config.AppConfig.startup_withwindows = true;
                    enable = true;
                }
                else if (value == "no")
                {
                    Config.AppConfig.startup_withwindows = false;
                    enable = false;
                }

            }
            else if (enable)
            {
                Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "start-on-windows-start", "yes");
            }
            else
            {
                Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Software\\Belrono\\Belrono Capture Tool", "start-on-windows-start", "no");
            }
            string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

            // HKCU Run key: each value there is a command line that Windows starts at user
            // sign-in.
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key, true);
            // Check if the registry still has an old reference and remove it regardless of its name. While only one instance could be open, this may have weird results. 
            foreach (string s in rk.GetValueNames())
            {
                // Removes every entry whose name starts with Solvivia or Belrono, so only the
                // entry written below, if any, remains.
                if (s.StartsWith("Solvivia") || s.StartsWith("Belrono"))
                {
                    try
                    {
                        rk.DeleteValue(s, false);
                    }
                    catch
                    {


                    }
                }
            }
            // Actually check the enable variable
            if (enable)
            {
                try
                {
                    // DeleteValue with false does not throw when the name is absent; removing
                    // first and then writing leaves a single entry under the assembly name.
                    rk.DeleteValue(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, false);
                }
                catch { }
                try
                {
                    // The appended /StartMinimized is the argument
                    // CheckIfCaptureToolShouldStartMinimized looks for, so starts at sign-in go to
                    // the tray.
                    rk.SetValue(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, System.Reflection.Assembly.GetExecutingAssembly().Location + " /StartMinimized");
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    rk.DeleteValue(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, false);
                }
                catch
                { }
            }
            rk.Dispose();
        }

        /// <summary>
        /// Writes 0 to the Windows PrintScreenKeyForSnippingEnabled setting when it is missing or
        /// 1, so the Print Screen key does not open the Windows screen snip; any other existing
        /// value is left as it is.
        /// </summary>
        private static void DisableDefaultMicrosoftSnippingToolPrintScreen()
        {
            object tmp = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Control Panel\\Keyboard", "PrintScreenKeyForSnippingEnabled",
             null);
            if (tmp == null || (int)tmp == 1)
            {
                Microsoft.Win32.Registry.SetValue("HKEY_CURRENT_USER\\Control Panel\\Keyboard", "PrintScreenKeyForSnippingEnabled", 0);
            }
        }

        #endregion

        #region Detect

        #region Zalsavex
        /// <summary>
        /// Follows the same Conditional rule as SetRememberMe, and MainScreen_Loaded runs it on a
        /// thread-pool thread. When neither user name nor password is stored under CredentialRef,
        /// HttpHelper is cleared and ConnectedToZalsavex keeps its previous value.
        /// </summary>
        [Conditional("Zalsavex")]
        public static void SetZalsavexIntegration()
        {
            (string UserName, string Password) = Capture.CredentialUtil.GetCredentialWithUserNameAndPass(CredentialRef);
            // Either a stored user name or a stored password is enough to try a connection.
            if (UserName != null || Password != null)
            {
                // The access token is requested once, here; HttpHelper keeps it, and
                // SetCanConnect's result becomes ConnectedToZalsavex.
                App.HttpHelper = new global::Zalsavex.CallApplication.OutlookAddin.Classes.HttpHelper(global::Zalsavex.CallApplication.Model.Helper.AuthorisationHelper.GetAccessToken(UserName, Password));
                App.ConnectedToZalsavex = App.HttpHelper.SetCanConnect();
            }
            else
            {
                App.HttpHelper = null;
            }
        }
        #endregion
        /// <summary>
        /// async void, called last from MainScreen_Loaded without await; any dialog it opens is
        /// left to finish on its own.
        /// </summary>
        public static async void DetectIssues()
        {
            if (!Capture.FFMpegManager.FFMpegAvail)
            {
                Issues.Add(Enums.IssueTypes.NoFfmpeg);
            }

            // SetIssues runs whenever issues exist, even while the window is hidden; the prompt is
            // shown only when the window is visible.
            if (Issues.Count != 0)
            {
                MainScreen.SetIssues();
                if (MainScreen.Visibility == Visibility.Visible)
                {
                    MahApps.Metro.Controls.Dialogs.MetroDialogSettings metrosettings = new MahApps.Metro.Controls.Dialogs.MetroDialogSettings()
                    {
                        AffirmativeButtonText = "View issues",
                        NegativeButtonText = "Ignore issues",
                        DialogMessageFontSize = 14,
                        DialogTitleFontSize = 18,
                        DefaultButtonFocus = MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative,
                    };
                    if (await MainScreen.ShowMessageAsync("Issues detected!", "Some issues have been detected. Please choose one of the options below.",
                        MahApps.Metro.Controls.Dialogs.MessageDialogStyle.AffirmativeAndNegative,
                            metrosettings) == MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative)
                    {
                        // Focus is taken away for the modal issues window and handed back after it
                        // closes.
                        MainScreen.PreventFocus();
                        await MainScreen.ShowChildWindowAsync(new Windows.Childwindows.IssuesPopup()
                        {
                            IsModal = true
                        });
                        MainScreen.GiveBackFocus();
                    }


                }

            }
        }

        #endregion

        #region background updates

        /// <summary>
        /// Starts periodic update checks when background updating is on and the registry does not
        /// disable it. update_freq picks the period; any value other than 0 to 3 creates no timer,
        /// though the worker handlers are still attached.
        /// </summary>
        private static void ConfigureBackgroundUpdating()
        {
            if (Config.AppConfig.background_updating == true
                && AutoUpdateDisabled == false)
            {
                // Periods in milliseconds: 86400000 is 24 hours, 3600000 is one hour, 1800000 is
                // 30 minutes and 300000 is 5 minutes.
                switch (Config.AppConfig.update_freq)
                {
                    case 0:
                        // Due time 0 fires the first callback at once; CheckForUpdate skips that
                        // one.
                        updateTimer = new System.Threading.Timer(CheckForUpdate, null, 0, 86400000); //One day
                        break;
                    case 1:
                        updateTimer = new System.Threading.Timer(CheckForUpdate, null, 0, 3600000); //One hour
                        break;
                    case 2:
                        updateTimer = new System.Threading.Timer(CheckForUpdate, null, 0, 1800000); //30 minutes
                        break;
                    case 3:
                        updateTimer = new System.Threading.Timer(CheckForUpdate, null, 0, 300000); //5 minutes

                        break;
                }


                // OnStartup calls this method once, so each handler is attached a single time.
                updateWorker.DoWork += UpdateWorker_DoWork;
                updateWorker.RunWorkerCompleted += UpdateWorker_RunWorkerCompleted;
            }
        }
        /// <summary>
        /// Timer callback on a thread-pool thread. Example with update_freq 3: the immediate tick
        /// is pass 1 and is skipped, and the first real check runs 5 minutes later on pass 2.
        /// </summary>
        public static void CheckForUpdate(object state)
        {
            if (Config.AppConfig.background_updating == true)
            {
                // ignore first try. Does not function on windows to check for update in the first 2 seconds of opening 
                updatePass++;
                if (updatePass == 1)
                    return;
                // Do not start if already busy
                if (!updateWorker.IsBusy)
                {
                    // The IsBusy check above means a check that overruns the period is not started
                    // a second time.
                    updateWorker.RunWorkerAsync();

                }
            }
        }

        /// <summary>
        /// RunWorkerAsync is called from the timer's thread-pool callback, which has no
        /// synchronization context. This handler therefore does not run on the UI thread, and the
        /// window's visibility is read and the dialog below is posted through the dispatcher.
        /// </summary>
        private static async void UpdateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // If update available, notify user
            if (e.Result == null)
            {
                // A null result means no check ran: an update is already pending, or DoWork threw
                // before setting a result.
                return;
            }
            // If app is in background do not bother the user, but stay silent and notify later.
            try
            {
                (Enums.UpdateState state, Version latest) = ((Enums.UpdateState, Version))e.Result;
                // Once IgnoreUntilStartup is set, found updates are dropped without touching
                // RequiresUpdate, until the app starts again.
                if (IgnoreUntilStartup)
                {
                    return;
                }
                // Visibility is read through the dispatcher because this handler is not on the UI
                // thread; a hidden window gets a toast instead of a dialog.
                if (state == Enums.UpdateState.Available && MainScreen.Dispatcher.Invoke(() => MainScreen.Visibility) != Visibility.Visible)
                {
                    RequiresUpdate = true;
                    UpdateVersion = latest;
                    // With no earlier toast, one is shown and its time recorded; later toasts
                    // depend on that recorded time.
                    if (lastShownUpdateMessage.HasValue)
                    {

                        if (lastShownUpdateMessage.Value.AddMinutes(30) > DateTime.Now)
                        {
                            Helpers.ToastHelper.CreateNewUpdateToast();
                            lastShownUpdateMessage = DateTime.Now;
                        }
                    }
                    else
                    {
                        Helpers.ToastHelper.CreateNewUpdateToast();
                        lastShownUpdateMessage = DateTime.Now;
                    }

                }
                else if (state == Enums.UpdateState.Available) // If app is in foreground ask directly
                {
                    // Setting RequiresUpdate stops later DoWork passes from checking again.
                    RequiresUpdate = true;
                    UpdateVersion = latest;

                    // Posted to the UI thread, since the dialog and progress controller must be
                    // created there.
                    Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                    {
                        MahApps.Metro.Controls.Dialogs.MetroDialogSettings metrosettings = new MahApps.Metro.Controls.Dialogs.MetroDialogSettings()
                        {
                            AffirmativeButtonText = "Yes, update the application",
                            DialogMessageFontSize = 14,
                            DialogTitleFontSize = 18,
                            DefaultButtonFocus = MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative,
                        };
                        MahApps.Metro.Controls.Dialogs.MessageDialogResult result = await MainScreen.ShowMessageAsync("Update available!", "Do you want to automatically update to the latest version?",
                            MahApps.Metro.Controls.Dialogs.MessageDialogStyle.AffirmativeAndNegative, metrosettings);

                        if (result == MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative)
                        {
                            MahApps.Metro.Controls.Dialogs.ProgressDialogController updateController = await MainScreen.ShowProgressAsync("Please wait...", "Downloading and applying update. The application will automatically restart after the installation is complete.");
                            // The update is applied on the thread pool with the progress
                            // controller, which the dialog text says leads to an automatic
                            // restart.
                            await System.Threading.Tasks.Task.Run(() => Updater.PackageUpdater.ApplyUpdate(latest, updateController));


                        }
                    }));
                }
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Runs on the worker thread and blocks on the async check's Result. It returns null once
        /// RequiresUpdate is true, and an exception leaves the result unset, which the completion
        /// handler treats as no result.
        /// </summary>
        private static void UpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (!RequiresUpdate)
                {
                    e.Result = Updater.PackageUpdater.CheckForUpdateZalsavex().Result;
                }
                else
                {
                    e.Result = null;
                }
            }
            catch (Exception)
            {

            }

        }
        #endregion

    }
}
