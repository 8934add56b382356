using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Hotkey;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace DrataFen.Capture
{
    /// <summary>
    /// Screenshot and recording tasks started from the tiles, menus and hotkeys.
    /// </summary>
    public static partial class CaptureTasks
    {
        public static void resetLocalSavePath(bool force, string root)
        {
            throw new NotImplementedException();
        }

        public static void resetLocalRecordingSavePath(bool force, string root)
        {
            throw new NotImplementedException();
        }

        public static string getLocalRecordingSavePath()
        {
            return AppConfig.localRecordingsSavePath;
        }

        public static string getCaptureNameStamp()
        {
            throw new NotImplementedException();
        }

        public static string GetFilePath(ImageType type)
        {
            throw new NotImplementedException();
        }

        public static Task CaptureFullScreenAsync()
        {
            throw new NotImplementedException();
        }

        public static Task CaptureRegionAsync()
        {
            throw new NotImplementedException();
        }

        public static void CaptureScreen()
        {
            throw new NotImplementedException();
        }

        public static void CaptureCurrent()
        {
            throw new NotImplementedException();
        }

        public static void CaptureScrolling()
        {
            throw new NotImplementedException();
        }

        public static void SaveLocal(Image img, string path, ImageType type)
        {
            throw new NotImplementedException();
        }

        public static void PostActionPreClose(Image img, UserActionType action, ImageType type)
        {
            throw new NotImplementedException();
        }

        public static void SendEmail(Image img)
        {
            throw new NotImplementedException();
        }

        public static void ToClipboard(Image img)
        {
            System.Windows.Forms.Clipboard.SetImage(img);
        }
    }
}
