using DrataFen.Config;
using DrataFen.Warnings;
using MahApps.Metro.Controls;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DrataFen.Windows
{
    /// <summary>
    /// The main window.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Set before Close when the application really ends; otherwise closing hides to the tray.
        /// </summary>
        public bool shouldClose;

        public ObservableCollection<WarningModel> Warnings { get; } = new ObservableCollection<WarningModel>();

        public MainWindow()
        {
            InitializeComponent();
        }

        public void RestartApplication()
        {
            throw new NotImplementedException();
        }

        public void ShowMinimized()
        {
            throw new NotImplementedException();
        }

        public void ShowAfterBeingMinimized(bool showPendingUpdate = true)
        {
            throw new NotImplementedException();
        }

        public void SetTeamsStatus()
        {
            throw new NotImplementedException();
        }

        public void SetIssues()
        {
            throw new NotImplementedException();
        }

        public void PreventFocus()
        {
            throw new NotImplementedException();
        }

        public void GiveBackFocus()
        {
            throw new NotImplementedException();
        }

        public void UpdateNotifications(WarningModel warning)
        {
            Warnings.Add(warning);
        }

        public void ResetNotifications()
        {
            Warnings.Clear();
        }

        private void Warning_Click(object sender, RoutedEventArgs e)
        {
            if (((WarningModel)((Button)sender).DataContext).Type == WarningType.NoHotKeysConfigured)
            {
                HotkeyConfig.RestoreDefaults();
                ResetNotifications();
            }
        }
    }
}
