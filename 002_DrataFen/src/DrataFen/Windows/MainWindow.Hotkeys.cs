using System;

namespace DrataFen.Windows
{
    /// <summary>
    /// The main window's part in the global hotkeys: WM_HOTKEY is dispatched to the capture tasks.
    /// </summary>
    public partial class MainWindow
    {
        public void EnableCaptureControls()
        {
            throw new NotImplementedException();
        }

        public void DisableCaptureControls()
        {
            throw new NotImplementedException();
        }

        public void UnregAllHKs()
        {
            throw new NotImplementedException();
        }
    }
}
