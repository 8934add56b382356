using Microsoft.QueryStringDotNET;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace DrataFen
{
    /// <summary>
    /// Performs the actions of clicked toasts. The Guid is the ActivatorId of the toast shortcut
    /// (ToastHelper.CreateShortCutIfNotExist).
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("27d96710-1493-4741-8be9-bda8ccf8acb7")]
    public class MyNotificationActivator : NotificationActivator
    {
        /// <summary>
        /// Runs on a COM thread. In a process started by -ToastActivated, OnStartup has started the
        /// tool in the tray by the time the dispatcher runs the action.
        /// </summary>
        public override void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId)
        {
            (string action, string value) = ReadArguments(arguments);
            Application.Current.Dispatcher.Invoke(() => Perform(action, value));
        }

        /// <summary>
        /// The action and the one value each toast sends with it (imagePath, teamsLink,
        /// zalsavexLink, fromButton or updateArgs); null for what is not there.
        /// </summary>
        internal static (string action, string value) ReadArguments(string arguments)
        {
            QueryString args = QueryString.Parse(arguments);
            return (args.Contains("action") ? args["action"] : null, args.FirstOrDefault(p => p.Key != "action").Value);
        }

        private static void Perform(string action, string value)
        {
            switch (action)
            {
                case "openSettings":
                    App.MainScreen.ShowAfterBeingMinimized(false);
                    App.MainPage.btnSettings.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    break;
                case "updateApplication":
                    App.MainScreen.ShowAfterBeingMinimized(false);
                    App.MainScreen.Update();
                    break;
                case "remindMeLater":
                    App.showUpdateMessageOnNextVisible = true;
                    break;
                case "ignoreUntilStartup":
                    App.IgnoreUntilStartup = true;
                    break;
                // The toast's button restarts; a click on its body only brings the window up.
                case "restartApplication":
                    if (value == "true")
                    {
                        App.MainScreen.RestartApplication();
                    }
                    else
                    {
                        App.MainScreen.ShowAfterBeingMinimized();
                    }
                    break;
                case "viewCopiedImage":
                case "viewSavedImage":
                case "openTeamsLink":
                case "openZalsavexLink":
                    Process.Start(value);
                    break;
                case "openCopiedImageInExplorer":
                case "openSavedImageInExplorer":
                    Process.Start("explorer.exe", "/select,\"" + value + "\"");
                    break;
            }
        }
    }
}
