// Stand-in for the DesktopNotificationManagerCompat helper of Microsoft.Toolkit.Uwp.Notifications, in the global
// namespace where App.xaml.cs and ToastHelper.cs find it. There is no COM server or Windows notification service
// here: the registrations are kept in memory, every caller gets the one ToastNotifier, and Activate stands for a
// click on a toast.
using System;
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
    public const string ToastActivatedLaunchArg = "-ToastActivated";

    internal static readonly ToastNotifier Notifier = new ToastNotifier();
    private static string aumid;
    private static Func<NotificationActivator> createActivator;

    public static DesktopNotificationHistoryCompat History { get; } = new DesktopNotificationHistoryCompat();

    public static void RegisterAumidAndComServer<T>(string aumid) where T : NotificationActivator
    {
        DesktopNotificationManagerCompat.aumid = aumid;
    }

    public static void RegisterActivator<T>() where T : NotificationActivator, new()
    {
        createActivator = () => new T();
    }

    public static ToastNotifier CreateToastNotifier() => Notifier;

    public static void Activate(string arguments)
    {
        createActivator().OnActivated(arguments, new NotificationUserInput(), aumid);
    }
}
