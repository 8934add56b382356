namespace DrataFen
{
    /// <summary>
    /// Performs the actions of clicked toasts.
    /// </summary>
    public class MyNotificationActivator : NotificationActivator
    {
    }
}
