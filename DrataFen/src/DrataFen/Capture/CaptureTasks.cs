using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Helpers;
using DrataFen.Hotkey;
using DrataFen.Windows.Popups;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DrataFen.Capture
{
    /// <summary>
    /// Screenshot and recording tasks started from the tiles, menus and hotkeys.
    /// </summary>
    public static partial class CaptureTasks
    {
        /// <summary>
        /// The default folder becomes the backup the main page offers when the chosen folder has
        /// gone; the main page opens the parent of ImageBackupFolder, hence the trailing separator.
        /// </summary>
        public static void resetLocalSavePath(bool force, string root)
        {
            App.ImageBackupFolder = resetSavePath(force, root, false) + Path.DirectorySeparatorChar;
        }

        public static void resetLocalRecordingSavePath(bool force, string root)
        {
            App.RecordingBackupFolder = resetSavePath(force, root, true);
        }

        /// <summary>
        /// The default folder: root\Images (root\Recordings), or without a root the user's Pictures
        /// (Videos). It replaces the image (recordings) folder when force is set or that folder is
        /// unset or missing, and is created then. Returns the default folder.
        /// </summary>
        internal static string resetSavePath(bool force, string root, bool recordings)
        {
            string folder = root != null ? Path.Combine(root, recordings ? "Recordings" : "Images")
                : Environment.GetFolderPath(recordings ? Environment.SpecialFolder.MyVideos : Environment.SpecialFolder.MyPictures);
            string current = recordings ? AppConfig.localRecordingsSavePath : AppConfig.localSavePath;
            if (force || string.IsNullOrEmpty(current) || !Directory.Exists(current))
            {
                Directory.CreateDirectory(folder);
                if (recordings)
                {
                    AppConfig.localRecordingsSavePath = folder;
                }
                else
                {
                    AppConfig.localSavePath = folder;
                }
            }
            return folder;
        }

        public static string getLocalRecordingSavePath()
        {
            return AppConfig.localRecordingsSavePath;
        }

        public static string getCaptureNameStamp()
        {
            return "Capture_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff");
        }

        /// <summary>
        /// Stills go to the image folder with the extension of img_fmt, animations to the recordings
        /// folder as .gif.
        /// </summary>
        public static string GetFilePath(ImageType type)
        {
            if (type == ImageType.Animated)
            {
                return Path.Combine(getLocalRecordingSavePath(), getCaptureNameStamp() + ".gif");
            }
            return Path.Combine(AppConfig.localSavePath, getCaptureNameStamp() + "." + AppConfig.img_fmt.ToString().ToLowerInvariant());
        }

        /// <summary>
        /// All screens.
        /// </summary>
        public static async Task CaptureFullScreenAsync()
        {
            await Task.Delay(TimeSpan.FromSeconds(AppConfig.cap_delay));
            ShowOrSave(CapUtil.Capture(System.Windows.Forms.SystemInformation.VirtualScreen), false);
        }

        public static async Task CaptureRegionAsync()
        {
            await Task.Delay(TimeSpan.FromSeconds(AppConfig.cap_delay));
            Bitmap region;
            using (Bitmap full = CapUtil.Capture(System.Windows.Forms.SystemInformation.VirtualScreen))
            {
                region = RegionCapture.SelectRegion(full);
            }
            if (region != null)
            {
                ShowOrSave(region, AppConfig.autosave_region_capture);
            }
        }

        /// <summary>
        /// The screen under the cursor.
        /// </summary>
        public static async void CaptureScreen()
        {
            await Task.Delay(TimeSpan.FromSeconds(AppConfig.cap_delay));
            ShowOrSave(CapUtil.Capture(System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Control.MousePosition).Bounds), false);
        }

        /// <summary>
        /// The foreground window once cap_window_delay has passed, so the user can bring up another.
        /// </summary>
        public static async void CaptureCurrent()
        {
            await Task.Delay(TimeSpan.FromSeconds(AppConfig.cap_window_delay));
            ShowOrSave(CapUtil.Capture(CapUtil.GetWindowBounds(CapUtil.GetForegroundWindow())), false);
        }

        /// <summary>
        /// The window chosen in the window list, brought to the front first.
        /// </summary>
        public static async Task CaptureWindowAsync(IntPtr handle)
        {
            CapUtil.BringToFront(handle);
            // Time for the list to vanish and the window to be drawn in front.
            await Task.Delay(TimeSpan.FromSeconds(AppConfig.cap_window_delay + 0.3));
            ShowOrSave(CapUtil.Capture(CapUtil.GetWindowBounds(handle)), false);
        }

        /// <summary>
        /// Pages the foreground window down until it shows nothing new and joins the pages into one
        /// image; the page limit ends windows that never stop changing.
        /// </summary>
        public static async void CaptureScrolling()
        {
            await Task.Delay(TimeSpan.FromSeconds(AppConfig.cap_window_delay));
            Rectangle bounds = CapUtil.GetWindowBounds(CapUtil.GetForegroundWindow());
            Bitmap page = CapUtil.Grab(bounds);
            Bitmap whole = new Bitmap(page);
            for (int i = 0; i < 50; i++)
            {
                System.Windows.Forms.SendKeys.SendWait("{PGDN}");
                await Task.Delay(500);
                Bitmap next = CapUtil.Grab(bounds);
                Bitmap joined = CapUtil.AppendScrolled(whole, page, next);
                page.Dispose();
                page = next;
                if (joined == null)
                {
                    break;
                }
                whole.Dispose();
                whole = joined;
            }
            page.Dispose();
            ShowOrSave(whole, false);
        }

        /// <summary>
        /// Opens the preview with the capture, or, when save is set or show_preview_on_save is off,
        /// saves it at once (copying it too with always_clipboard). The preview disposes the image.
        /// </summary>
        private static void ShowOrSave(Image img, bool save)
        {
            if (!save && AppConfig.show_preview_on_save)
            {
                new ActiveWinPopup(img) { Width = 480, Height = 360, Topmost = true, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen }.Show();
                return;
            }
            if (AppConfig.always_clipboard)
            {
                ToClipboard(img);
            }
            App.SavedImagePath = GetFilePath(ImageType.Static);
            SaveLocal(img, App.SavedImagePath, ImageType.Static);
            PostActionPreClose(img, UserActionType.SavedToLocal, ImageType.Static);
            img.Dispose();
        }

        /// <summary>
        /// The format follows the extension of path: JPEG at jpeg_qual, GIF, BMP, otherwise PNG.
        /// </summary>
        public static void SaveLocal(Image img, string path, ImageType type)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    using (var parameters = new EncoderParameters(1))
                    {
                        parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)AppConfig.jpeg_qual);
                        img.Save(path, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
                    }
                    break;
                case ".gif":
                    img.Save(path, ImageFormat.Gif);
                    break;
                case ".bmp":
                    img.Save(path, ImageFormat.Bmp);
                    break;
                default:
                    img.Save(path, ImageFormat.Png);
                    break;
            }
        }

        /// <summary>
        /// Tells the user what became of the capture; a saved one is opened with open_after_saving.
        /// </summary>
        public static void PostActionPreClose(Image img, UserActionType action, ImageType type)
        {
            bool saved = action == UserActionType.SavedToLocal;
            App.Tag = new Tuple<Image, ImageType, UserActionType, string>(img, type, action, saved ? App.SavedImagePath : null);
            ToastHelper.CreateToastWithImage(saved ? "Saved to " + App.SavedImagePath : "Copied to the clipboard", img, type, App.Tag);
            if (saved && AppConfig.open_after_saving)
            {
                Process.Start(App.SavedImagePath);
            }
        }

        /// <summary>
        /// A new Outlook mail with the image attached. Without Outlook (outlookdisabled, or an
        /// email_mode other than 1) the image goes to the clipboard and the default mail program
        /// opens, to paste it there.
        /// </summary>
        public static void SendEmail(Image img)
        {
            if (AppConfig.outlookdisabled || AppConfig.email_mode != 1)
            {
                ToClipboard(img);
                Process.Start("mailto:");
                return;
            }
            string path = Path.Combine(Path.GetTempPath(), getCaptureNameStamp() + ".png");
            SaveLocal(img, path, ImageType.Static);
            var mail = (Outlook.MailItem)new Outlook.Application().CreateItem(Outlook.OlItemType.olMailItem);
            mail.Attachments.Add(path);
            mail.Display(false);
        }

        public static void ToClipboard(Image img)
        {
            System.Windows.Forms.Clipboard.SetImage(img);
        }
    }
}
