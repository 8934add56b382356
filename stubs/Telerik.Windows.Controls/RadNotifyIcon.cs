// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): RadNotifyIcon puts a tray icon (Windows Forms
// NotifyIcon with the program's icon) in the notification area and opens TrayContextMenu on a right click;
// RadContextMenu and RadMenuItem are the WPF context menu and menu item, with a Click that passes RadRoutedEventArgs.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public class RadNotifyIcon : FrameworkElement
    {
        public static readonly DependencyProperty ShowTrayIconProperty = DependencyProperty.Register(nameof(ShowTrayIcon), typeof(bool), typeof(RadNotifyIcon),
            new PropertyMetadata(false, (d, e) => ((RadNotifyIcon)d).UpdateTrayIcon()));

        private System.Windows.Forms.NotifyIcon trayIcon;

        public event MouseButtonEventHandler TrayIconMouseClick;

        public bool ShowTrayIcon
        {
            get => (bool)GetValue(ShowTrayIconProperty);
            set => SetValue(ShowTrayIconProperty, value);
        }

        public RadContextMenu TrayContextMenu { get; set; }

        private void UpdateTrayIcon()
        {
            if (trayIcon == null)
            {
                // This stub always uses the program's own icon; Telerik's RadNotifyIcon takes the
                // tray icon from its TrayIconSource property.
                trayIcon = new System.Windows.Forms.NotifyIcon { Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location) };
                trayIcon.MouseClick += TrayIcon_MouseClick;
                AppDomain.CurrentDomain.ProcessExit += (s, e) => trayIcon.Dispose();
            }
            trayIcon.Visible = ShowTrayIcon;
        }

        private void TrayIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var button = e.Button == System.Windows.Forms.MouseButtons.Right ? MouseButton.Right
                : e.Button == System.Windows.Forms.MouseButtons.Middle ? MouseButton.Middle : MouseButton.Left;
            TrayIconMouseClick?.Invoke(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, button));
            if (button == MouseButton.Right && TrayContextMenu != null)
            {
                TrayContextMenu.Placement = PlacementMode.MousePoint;
                TrayContextMenu.IsOpen = true;
            }
        }
    }

    public class RadContextMenu : ContextMenu
    {
    }

    public class RadMenuItem : MenuItem
    {
        public static new readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public new event RadRoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
        }
    }
}
