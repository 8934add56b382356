// Stand-in for the DesktopNotificationManagerCompat helper of Microsoft.Toolkit.Uwp.Notifications, in the global
// namespace where App.xaml.cs and ToastHelper.cs find it. There is no COM server or Windows notification service
// here: nothing is registered, and every caller gets the one ToastNotifier.
using Windows.UI.Notifications;

public abstract class NotificationActivator
{
    public abstract void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId);
}

public sealed class NotificationUserInput
{
}

public sealed class DesktopNotificationHistoryCompat
{
    public void Remove(string tag) => DesktopNotificationManagerCompat.Notifier.Shown.RemoveAll(t => t.Tag == tag);
}

public static class DesktopNotificationManagerCompat
{
    internal static readonly ToastNotifier Notifier = new ToastNotifier();

    public static DesktopNotificationHistoryCompat History { get; } = new DesktopNotificationHistoryCompat();

    public static void RegisterAumidAndComServer<T>(string aumid) where T : NotificationActivator
    {
    }

    public static void RegisterActivator<T>() where T : NotificationActivator, new()
    {
    }

    public static ToastNotifier CreateToastNotifier() => Notifier;
}
