using DrataFen.Config;
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace DrataFen.Windows
{
    /// <summary>
    /// Derives from MarshalByRefObject so another application domain or process can call Awake
    /// through a proxy.
    /// </summary>
    class WakeProxy : MarshalByRefObject
    {
        private static IpcChannel channel;

        /// <summary>
        /// Per user, since the port is seen by every session on the machine.
        /// </summary>
        private static readonly string port = "DrataFen-" + Environment.UserName;

        /// <summary>
        /// The first instance takes the port and serves a WakeProxy on it; a later start finds the
        /// port taken, wakes that instance and returns true.
        /// </summary>
        public static bool WakeRunningInstance()
        {
            try
            {
                channel = new IpcChannel(port);
            }
            catch (RemotingException)
            {
                ChannelServices.RegisterChannel(new IpcClientChannel(), false);
                ((WakeProxy)Activator.GetObject(typeof(WakeProxy), "ipc://" + port + "/WakeProxy")).Awake();
                return true;
            }
            ChannelServices.RegisterChannel(channel, false);
            RemotingServices.Marshal(new WakeProxy(), "WakeProxy");
            return false;
        }

        /// <summary>
        /// Frees the port for an instance started in this one's place.
        /// </summary>
        public static void Release()
        {
            ChannelServices.UnregisterChannel(channel);
        }

        /// <summary>
        /// Null keeps the served proxy for the life of the process instead of a lease.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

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
