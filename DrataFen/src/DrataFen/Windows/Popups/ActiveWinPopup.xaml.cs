/*
 * A preview window for a captured image, with close, edit, save, email and copy actions. Each
 * button handler ends by disposing the image and closing the window, so at most one action runs on
 * the image. If always_clipboard is set, the image goes to the clipboard as soon as the popup is
 * built. Closing trims process memory.
 */
using DrataFen.Capture;
using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Native;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Cursors = System.Windows.Input.Cursors;
using FlowDirection = System.Windows.FlowDirection;
using Pen = System.Windows.Media.Pen;

namespace DrataFen.Windows.Popups
{
    /// <summary>
    /// Interaction logic for ActiveWinPopup.xaml
    /// </summary>
    public partial class ActiveWinPopup : Window
    {
        public ActiveWinPopup(System.Drawing.Image image)
        {
            InitializeComponent();
            if (AppConfig.always_clipboard)
            {
                // Uses the Windows Forms clipboard, which accepts the System.Drawing image
                // directly.
                System.Windows.Forms.Clipboard.SetImage(image);
            }

            this.MouseDown += Window_MouseDown;
            // The WPF Image control needs an ImageSource, so the System.Drawing image is converted
            // first.
            this.imgPreview.Source = CapUtil.ToImageSource(image);
            this.btnClose.Click += (a, b) => { image.Dispose(); Close(); };
            this.btnCloseBot.Click += (a, b) => { image.Dispose(); Close(); };
            this.btnEdit.Click += (a, b) => {
                EditorWindow editor = new EditorWindow(image);
                editor.Show();
                editor.Activate();
                // del is declared as null first so the lambda can refer to itself. After the main
                // screen's first activation, the handler brings the editor back in front and then
                // removes itself, so this happens only once.
                EventHandler del = null;
                del = (s, e1) =>
                {
                    editor.Activate();
                    App.MainScreen.Activated -= del;
                }; 
                App.MainScreen.Activated += del;
                image.Dispose();
                Close();
            };
            this.btnSave.Click += (a, b) => {
                // The path is computed once and stored in App.SavedImagePath before the image is
                // written to it.
                string filepath = CaptureTasks.GetFilePath(ImageType.Static);
                App.SavedImagePath = filepath;
                CaptureTasks.SaveLocal(image, filepath, ImageType.Static);
                // PostActionPreClose runs while the image is still live, before the dispose below.
                CaptureTasks.PostActionPreClose(image, UserActionType.SavedToLocal, ImageType.Static);
                image.Dispose();
                Close();
            };
            this.btnEmail.Click += (a, b) => {
                string filepath = CaptureTasks.GetFilePath(ImageType.Static);
                CaptureTasks.SendEmail(image);
                image.Dispose();
                Close();
            };
            this.btnCopy.Click += (a, b) => {
                string filepath = CaptureTasks.GetFilePath(ImageType.Static);
                CaptureTasks.ToClipboard(image);
                // As with saving, the post-action runs on the live image before it is disposed.
                CaptureTasks.PostActionPreClose(image, UserActionType.ClipboardCopy, ImageType.Static);
                image.Dispose();
                Close();
            };
            this.Closing += ActiveWinPopup_Closing;
        }

        private void ActiveWinPopup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            NativeMethods.TrimMemoryUse();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e) { if (e.ChangedButton == MouseButton.Left) this.DragMove(); }
    }
}
