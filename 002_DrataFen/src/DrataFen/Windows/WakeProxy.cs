using DrataFen.Config;
using System;

namespace DrataFen.Windows
{
    /// <summary>
    /// Derives from MarshalByRefObject so another application domain or process can call Awake
    /// through a proxy.
    /// </summary>
    class WakeProxy : MarshalByRefObject
    {
        public void Awake()
        {
            // Invoke marshals onto the main window's UI thread, since a remoting call arrives on
            // another thread.
            App.MainScreen.Dispatcher.Invoke(() =>
            {
                App.MainScreen.ShowAfterBeingMinimized(false);
            });
        }
    }
}
