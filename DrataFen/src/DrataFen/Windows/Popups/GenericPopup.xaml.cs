/*
 * A draggable window with two close buttons and an optional custom button set up through
 * SetupButton. Closing trims process memory.
 */
using DrataFen.Native;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrataFen.Windows.Popups
{
    /// <summary>
    /// Interaction logic for GenericPopup.xaml
    /// </summary>
    public partial class GenericPopup : Window
    {
        public GenericPopup()
        {
            InitializeComponent();

            this.MouseDown += Window_MouseDown;
            this.btnClose.Click += (a, b) => { Close(); };
            this.btnCloseBot.Click += (a, b) => { Close(); };
            Closing += GenericPopup_Closing;
        }

        private void GenericPopup_Closing(object sender, CancelEventArgs e)
        {
            NativeMethods.TrimMemoryUse();
        }

        /// <summary>
        /// Sets the custom button's label, shows the button, and wires it to run action and then
        /// close. Each call adds another Click handler, so two calls would run both actions on one
        /// click.
        /// </summary>
        public void SetupButton(string lbl, Action action) {
            btnCustom.Content = lbl;
            btnCustom.Click += (a, b) => { action(); Close(); };
            btnCustom.Visibility = Visibility.Visible;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e) { if (e.ChangedButton == MouseButton.Left) this.DragMove(); }
    }
}
