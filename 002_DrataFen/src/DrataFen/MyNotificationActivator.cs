using System;

namespace DrataFen
{
    /// <summary>
    /// Performs the actions of clicked toasts.
    /// </summary>
    public class MyNotificationActivator : NotificationActivator
    {
        public override void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId)
        {
            throw new NotImplementedException();
        }
    }
}
