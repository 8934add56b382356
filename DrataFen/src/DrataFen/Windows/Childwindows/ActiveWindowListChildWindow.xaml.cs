using DrataFen.Capture;
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace DrataFen.Windows.Childwindows
{
    /// <summary>
    /// Lists the open windows and captures the chosen one. One instance serves the whole run, so
    /// closing only hides it.
    /// </summary>
    public partial class ActiveWindowListChildWindow : MetroWindow
    {
        public ActiveWindowListChildWindow()
        {
            InitializeComponent();
            IsVisibleChanged += (s, e) => { if (IsVisible) FillList(); };
            Closing += (s, e) => { e.Cancel = true; Hide(); };
        }

        private void FillList()
        {
            lstWindows.Items.Clear();
            IntPtr own = new WindowInteropHelper(this).Handle;
            foreach (var window in CapUtil.GetWindows())
            {
                if (window.Handle != own)
                {
                    lstWindows.Items.Add(new ListBoxItem { Content = window.Title, Tag = window.Handle });
                }
            }
        }

        private async void btnCapture_Click(object sender, RoutedEventArgs e)
        {
            if (lstWindows.SelectedItem is ListBoxItem item)
            {
                Hide();
                await CaptureTasks.CaptureWindowAsync((IntPtr)item.Tag);
            }
        }
    }
}
