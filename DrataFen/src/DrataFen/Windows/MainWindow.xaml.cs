using DrataFen.Config;
using DrataFen.Helpers;
using DrataFen.Updater;
using DrataFen.Warnings;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.SimpleChildWindow;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DrataFen.Windows
{
    /// <summary>
    /// The main window.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Set before Close when the application really ends; otherwise closing hides to the tray.
        /// </summary>
        public bool shouldClose;

        public ObservableCollection<WarningModel> Warnings { get; } = new ObservableCollection<WarningModel>();

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The first page: offline, as there is no login at start. It runs once the window has its
        /// handle, which the hotkeys need, and before Loaded, which reads HotKeysConfigReset and
        /// App.MainPage.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            new Pages.LoadingPage().Offline(null);
        }

        /// <summary>
        /// The new instance inherits CAPTURETOOL_RESTART and so starts minimized; it must find the
        /// wake port and the hotkeys free. A further call before the shutdown (a display change
        /// is often reported more than once) finds the restart under way.
        /// </summary>
        public void RestartApplication()
        {
            if (shouldClose)
            {
                return;
            }
            Environment.SetEnvironmentVariable("CAPTURETOOL_RESTART", "1");
            WakeProxy.Release();
            UnregAllHKs();
            shouldClose = true;
            Process.Start(Assembly.GetEntryAssembly().Location);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Loaded is raised only for a window that was shown, so the window is shown before it
        /// goes to the tray.
        /// </summary>
        public void ShowMinimized()
        {
            Show();
            Hide();
        }

        /// <summary>
        /// A reminder asked for from the update toast is shown unless the caller shows its own
        /// dialog next.
        /// </summary>
        public async void ShowAfterBeingMinimized(bool showPendingUpdate = true)
        {
            Show();
            ShowInTaskbar = true;
            WindowState = AppConfig.always_maximized ? WindowState.Maximized : WindowState.Normal;
            Activate();
            if (showPendingUpdate && App.showUpdateMessageOnNextVisible)
            {
                App.showUpdateMessageOnNextVisible = false;
                if (await this.ShowMessageAsync("Update available!", "Do you want to automatically update to the latest version?", MessageDialogStyle.AffirmativeAndNegative) == MessageDialogResult.Affirmative)
                {
                    Update();
                }
            }
        }

        public async void Update()
        {
            ProgressDialogController controller = await this.ShowProgressAsync("Please wait...", "Downloading and applying update. The application will automatically restart after the installation is complete.");
            await Task.Run(() => PackageUpdater.ApplyUpdate(App.UpdateVersion, controller));
        }

        /// <summary>
        /// Writes one of the captions that MainPage.btnTeamsStatus_Click switches on. A client
        /// means connected, whatever the internet check would say.
        /// </summary>
        public void SetTeamsStatus()
        {
            App.MainPage.btnTeams.Content = App.needsPasswordOnNextTry ? "User password needed"
                : App.TeamsClient != null ? "Disconnect from Teams"
                : !Helpers.Helpers.CheckForInternetConnection() ? "No internet detected"
                : "Connect to Teams";
        }

        public void SetIssues()
        {
            UpdateNotifications(new WarningModel(WarningType.Issues, "Some issues have been detected.", "View issues"));
        }

        /// <summary>
        /// The hotkeys are held while a modal child window is open, so no capture takes the focus
        /// from it.
        /// </summary>
        public void PreventFocus()
        {
            HotkeyConfig.Suspend(true);
        }

        public void GiveBackFocus()
        {
            HotkeyConfig.Suspend(false);
            Activate();
        }

        public void UpdateNotifications(WarningModel warning)
        {
            Warnings.Add(warning);
        }

        /// <summary>
        /// Clears the hotkey warnings; the issues warning stays until the issues are fixed.
        /// </summary>
        public void ResetNotifications()
        {
            foreach (var warning in Warnings.Where(x => x.Type == WarningType.NoHotKeysConfigured).ToList())
            {
                Warnings.Remove(warning);
            }
        }

        /// <summary>
        /// Closing keeps the tool in the tray; the first time, a toast says so.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!shouldClose)
            {
                e.Cancel = true;
                Hide();
                if (!App.ShownInTrayMessageShown)
                {
                    App.ShownInTrayMessageShown = true;
                    ToastHelper.CreateClosedToast();
                }
            }
        }

        private void Warning_Click(object sender, RoutedEventArgs e)
        {
            if (((WarningModel)((Button)sender).DataContext).Type == WarningType.NoHotKeysConfigured)
            {
                HotkeyConfig.RestoreDefaults();
                ResetNotifications();
            }
            else if (((WarningModel)((Button)sender).DataContext).Type == WarningType.Issues)
            {
                ShowIssues((WarningModel)((Button)sender).DataContext);
            }
        }

        private async void ShowIssues(WarningModel warning)
        {
            PreventFocus();
            await this.ShowChildWindowAsync(new Childwindows.IssuesPopup() { IsModal = true });
            GiveBackFocus();
            if (App.Issues.Count == 0)
            {
                Warnings.Remove(warning);
            }
        }
    }
}
