/*
 * A topmost window that the user can drag by its body. It exposes a Selected team, which the
 * constructor leaves null, and it trims process memory when it closes.
 */
using DrataFen.Enums;
using DrataFen.Native;
using DrataFen.Users;
using Solvivia.SiliconCore.TeamsIntegration.Models;
using System.Windows;
using System.Windows.Input;

namespace DrataFen.Windows.Popup
{
    /// <summary>
    /// Interaction logic for TeamSelectPopup.xaml
    /// </summary>
    public partial class TeamSelectPopup : Window
    {
        /// <summary>
        /// Because the setter is protected, only this class or a subclass can set the choice. It
        /// stays null until one of them does.
        /// </summary>
        public Team Selected { get; protected set; }

        

        public TeamSelectPopup()
        {
            InitializeComponent();
            Selected = null;
            this.MouseDown += Window_MouseDown;
            Activate();
            this.Focus();
            Topmost = true;
            this.Closing += TeamSelectPopup_Closing;
        }

        private void TeamSelectPopup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            NativeMethods.TrimMemoryUse();
        }

        public void ShowDontShare()
        {
        }

        /// <summary>
        /// Pressing the left button anywhere on the window starts a drag move.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e) { if (e.ChangedButton == MouseButton.Left) this.DragMove(); }
    }
}
