// Stand-in for MahApps.Metro.SimpleChildWindow: a ChildWindow is shown in a plain window over its owner window.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/simplechildwindow", "MahApps.Metro.SimpleChildWindow")]

namespace MahApps.Metro.SimpleChildWindow
{
    public class ChildWindow : ContentControl
    {
        internal Window Host;

        public bool IsModal { get; set; }

        public string Title { get; set; }

        public void Close() => Host?.Close();
    }

    public static class ChildWindowManager
    {
        /// <summary>Shows the child over the window (modally if IsModal); the task completes when it closes.</summary>
        public static Task ShowChildWindowAsync(this Window window, ChildWindow dialog)
        {
            var closed = new TaskCompletionSource<object>();
            var host = new Window
            {
                Owner = window,
                Title = dialog.Title,
                Content = dialog,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            dialog.Host = host;
            host.Closed += (s, e) =>
            {
                host.Content = null;
                dialog.Host = null;
                closed.SetResult(null);
            };
            if (dialog.IsModal)
            {
                host.ShowDialog();
            }
            else
            {
                host.Show();
            }
            return closed.Task;
        }
    }
}
