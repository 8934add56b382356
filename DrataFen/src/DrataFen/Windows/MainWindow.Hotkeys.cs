/*
 * Registers the global hotkeys with the Win32 RegisterHotKey on the main window's handle and hooks
 * that window's message loop so WM_HOTKEY reaches HotkeyHook. Each conf's HotkeyType value is its
 * registration id. The hook maps that id back to an action: a capture task, the window-list
 * dialog, or a call on the active record window. Presses are dropped until EnableCaptureControls
 * sets the flag, so registration and enabling are separate steps.
 */
using DrataFen.Capture;
using DrataFen.Config;
using DrataFen.Hotkey;
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace DrataFen.Windows
{
    /// <summary>
    /// The main window's part in the global hotkeys: WM_HOTKEY is dispatched to the capture tasks.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Windows posts this message to the window that registered the hotkey, with the
        /// registration id in wParam.
        /// </summary>
        private const int WM_HOTKEY = 0x0312;

        /// <summary>
        /// Set on the first RegisterHotkeys call only; the null check keeps repeated calls from
        /// adding HotkeyHook twice.
        /// </summary>
        private HwndSource hotkeySource;

        /// <summary>
        /// WM_HOTKEY is acted on only between log-in and log-out.
        /// </summary>
        private bool captureControlsEnabled;

        public void EnableCaptureControls()
        {
            captureControlsEnabled = true;
        }

        public void DisableCaptureControls()
        {
            captureControlsEnabled = false;
        }

        public void UnregAllHKs()
        {
            foreach (var conf in HotkeyConfig.Hotkeys)
            {
                // The ids match those RegisterHotkeys uses. Unregistering an id that was never
                // registered returns false, and that result is ignored.
                UnregisterHotKey(new WindowInteropHelper(this).Handle, (int)conf.Type);
            }
        }

        /// <summary>
        /// Registers every stored hotkey on this window, its HotkeyType as the id, and records each
        /// result in the conf's Registration.
        /// </summary>
        internal void RegisterHotkeys()
        {
            // EnsureHandle creates the handle if none exists yet, so a window that has not been
            // shown can still register.
            var handle = new WindowInteropHelper(this).EnsureHandle();
            if (hotkeySource == null)
            {
                hotkeySource = HwndSource.FromHwnd(handle);
                hotkeySource.AddHook(HotkeyHook);
            }

            // RegisterHotKey keeps an earlier key for the same window and id alongside a new one,
            // so the old combination is removed first.
            UnregAllHKs();
            foreach (var conf in HotkeyConfig.Hotkeys)
            {
                // A failure, such as a combination already held by another process, is recorded as
                // Error rather than thrown.
                conf.Registration = RegisterHotKey(handle, (int)conf.Type, conf.Mods, conf.Vkc) ? Registration.Registered : Registration.Error;
            }
        }

        /// <summary>
        /// Runs the action of a pressed hotkey, as the home-page tiles do.
        /// </summary>
        private IntPtr HotkeyHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Leaving handled false lets other hooks and default processing see the message.
            if (msg != WM_HOTKEY || !captureControlsEnabled)
            {
                return IntPtr.Zero;
            }

            handled = true;
            // wParam carries the id given to RegisterHotKey, which is the HotkeyType value.
            var type = (HotkeyType)wParam.ToInt32();
            switch (type)
            {
                case HotkeyType.Fullscreen: CaptureTasks.CaptureFullScreenAsync(); break;
                case HotkeyType.Region: CaptureTasks.CaptureRegionAsync(); break;
                // The visibility check stops a second press from calling ShowDialog on a dialog
                // that is already open.
                case HotkeyType.SelectWindow: if (!App.ActiveWindowListWindow.IsVisible) App.ActiveWindowListWindow.ShowDialog(); break;
                case HotkeyType.ActiveScreen: CaptureTasks.CaptureScreen(); break;
                case HotkeyType.ActiveWindow: CaptureTasks.CaptureCurrent(); break;
                case HotkeyType.RegionRecording:
                case HotkeyType.FullscreenRecording:
                // All three recording types share one call; type tells CaptureRecord which region
                // to record.
                case HotkeyType.ActiveScreenRecording: CaptureTasks.CaptureRecord(null, type); break;
                case HotkeyType.Show: ShowAfterBeingMinimized(); break;
                case HotkeyType.RecordingHotKeyType: App.ActiveRecordWindow?.StartRecording(); break;
                case HotkeyType.StopRecordingHotKeyType: App.ActiveRecordWindow?.StopRecording(); break;
                case HotkeyType.PauseRecordingHotKeyType: App.ActiveRecordWindow?.PauseRecording(); break;
                case HotkeyType.ShowHideHotKeyType: App.ActiveRecordWindow?.ToggleTools(); break;
            }
            return IntPtr.Zero;
        }

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
