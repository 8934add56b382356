// Stand-in for the WinRT toast API (Windows.UI.Notifications, Windows.Data.Xml.Dom, Windows.Foundation).
// The Windows notification service cannot run here: ToastNotifier keeps the toasts it shows, and Hide takes one
// away and raises its Dismissed event.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Microsoft.Toolkit.Uwp.Notifications")]

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        private readonly global::System.Xml.XmlDocument document = new global::System.Xml.XmlDocument();

        public void LoadXml(string xml) => document.LoadXml(xml);
    }
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;
    using Windows.Foundation;

    public sealed class ToastDismissedEventArgs
    {
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
        }

        public string Tag { get; set; }

        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;

        internal void OnDismissed() => Dismissed?.Invoke(this, new ToastDismissedEventArgs());
    }

    public sealed class ToastNotifier
    {
        internal readonly List<ToastNotification> Shown = new List<ToastNotification>();

        public void Show(ToastNotification notification) => Shown.Add(notification);

        public void Hide(ToastNotification notification)
        {
            if (Shown.Remove(notification))
                notification.OnDismissed();
        }
    }
}
