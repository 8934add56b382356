/*
 * A WPF page with buttons that start screen captures and recordings, plus a control for resetting
 * hotkeys. Its view model is built over Confs, the hotkey list read from HotkeyConfig. While the
 * page is loaded it listens to App.HotKeysReset and rebuilds its view model each time that event
 * fires. The reset button asks the user to confirm before restoring the defaults.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DrataFen.Config;
using DrataFen.Windows.Controls;
using MahApps.Metro.Controls.Dialogs;
using DrataFen.Hotkey;
using DrataFen.Capture;

namespace DrataFen.Windows.Pages.SubPage
{
    /// <summary>
    /// Interaction logic for CaptureButtons.xaml
    /// </summary>
    public partial class CaptureButtons : Page
    {
        /// <summary>
        /// Read once when the page is built; the constructor and the reset handler both pass this
        /// same instance to their view models.
        /// </summary>
        public ObservableCollection<HotkeyConf> Confs { get; } = HotkeyConfig.Hotkeys;

        public CaptureButtons()
        {
            InitializeComponent();
            DataContext = new CaptureButtonsViewModel(Confs);

            // The static event is held only while the page is shown, so the App does not keep
            // pages that were navigated away from alive.
            Loaded += (a, b) => { App.HotKeysReset += App_HotKeysReset; };
            Unloaded += (a, b) => { App.HotKeysReset -= App_HotKeysReset; };
            // None of these handlers awaits or inspects what the capture call returns, so each
            // click returns at once.
            btnFullScreeen.Click += (a, b) => { CaptureTasks.CaptureFullScreenAsync(); };
            btnRegion.Click += (a, b) => { CaptureTasks.CaptureRegionAsync(); };
            // The three recording buttons differ only in the HotkeyType they pass; the first
            // argument is always null here.
            btnRecord.Click += (a, b) => { CaptureTasks.CaptureRecord(null, HotkeyType.RegionRecording); };
            btnFullScreenRecord.Click += (a, b) => { CaptureTasks.CaptureRecord(null, HotkeyType.FullscreenRecording); };
            btnScreenRecording.Click += (a,b) => { CaptureTasks.CaptureRecord(null, HotkeyType.ActiveScreenRecording); };
            btnLastWnd.Click += async (a, b) =>
            {
                // ShowDialog blocks until that window closes.
                App.ActiveWindowListWindow.ShowDialog();
            };
            btnCurrentActiveScreen.Click += (a, b) => { CaptureTasks.CaptureScreen(); };
            btnActiveWindow.Click += (a, b) => { CaptureTasks.CaptureCurrent(); };
        }

        private void App_HotKeysReset(object sender, EventArgs e)
        {
            // Clearing first makes bindings let go of the old view model before a new one is built
            // over Confs.
            DataContext = null;
            DataContext = new CaptureButtonsViewModel(Confs);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private async void btnResetHotKeys_Click(object sender, RoutedEventArgs e)
        {
            var dialogSettings = new MetroDialogSettings();
            dialogSettings.DialogMessageFontSize = 14;
            dialogSettings.DialogTitleFontSize = 18;

            var res = await DialogManager.ShowMessageAsync(App.MainScreen, "Warning", "Are you sure you want to reset your hotkeys?", MessageDialogStyle.AffirmativeAndNegative, dialogSettings);
            // Any result other than Affirmative leaves the hotkeys unchanged and shows no second
            // message.
            if (res == MessageDialogResult.Affirmative)
            {
                HotkeyConfig.RestoreDefaults();
                await DialogManager.ShowMessageAsync(App.MainScreen, "Success", "Your hotkeys have been reset to their default values", MessageDialogStyle.Affirmative, dialogSettings);
            }
        }
    }
}
