using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.FFmpeg;
using DrataFen.Hotkey;
using DrataFen.Windows;
using Microsoft.Win32;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DrataFen.Capture
{
    public static partial class CaptureTasks
    {
        /// <summary>
        /// Opens the recording window in the mode of hotkey; the callers pass no region (first) beforehand.
        /// </summary>
        public static void CaptureRecord(Rectangle? first = null, HotkeyType hotkey = HotkeyType.RegionRecording)
        {
            if (App.captureRecordOpen)
                return;
            var wnd = new RegionRecordWindow(hotkey, AppConfig.auto_record);
            App.ActiveRecordWindow = wnd;
            App.captureRecordOpen = true;
            wnd.Closed += (s, e) => RecordWindowClosed(wnd);
            wnd.Show();
            wnd.Activate();
        }

        /// <summary>
        /// Does what the window was closed for. The recording is joined and converted off the UI thread.
        /// </summary>
        private static async void RecordWindowClosed(RegionRecordWindow wnd)
        {
            RegionRecordState state = wnd.State;
            string fileName = wnd.filename;
            Tuple<Image, string> capture = null;

            if (state == RegionRecordState.SaveAs)
            {
                var dialog = new SaveFileDialog
                {
                    FileName = fileName,
                    Filter = "Recording|*" + Path.GetExtension(fileName),
                    InitialDirectory = getLocalRecordingSavePath()
                };
                // GetCapture writes straight to a full path; cancelling saves nothing.
                fileName = dialog.ShowDialog() == true ? dialog.FileName : null;
            }

            switch (state)
            {
                case RegionRecordState.Save:
                case RegionRecordState.SaveAs:
                case RegionRecordState.Copied:
                case RegionRecordState.Share:
                case RegionRecordState.TeamsShare:
                    if (fileName != null)
                        capture = await Task.Run(() => wnd.GetCapture(fileName));
                    break;
                case RegionRecordState.CreateNewZalsavexMelding:
                    await SendNewZalsavexMelding();
                    break;
                case RegionRecordState.AddToExistingZalsavexMelding:
                    await AddToExistingZalsavexMelding();
                    break;
            }

            if (capture != null)
            {
                // The toast and the Teams card show an MP4 recording through a GIF rendering of it.
                if (AppConfig.output_type == OutputType.MP4)
                {
                    App.Mp4GifLink = await RenderGif(capture.Item2);
                }
                switch (state)
                {
                    case RegionRecordState.Save:
                    case RegionRecordState.SaveAs:
                        App.SavedImagePath = capture.Item2;
                        PostActionPreClose(capture.Item1, UserActionType.SavedToLocal, ImageType.Animated);
                        break;
                    case RegionRecordState.Copied:
                        System.Windows.Forms.Clipboard.SetFileDropList(new StringCollection { capture.Item2 });
                        PostActionPreClose(capture.Item1, UserActionType.ClipboardCopy, ImageType.Animated);
                        break;
                    case RegionRecordState.Share:
                        ShareRecording(capture.Item2);
                        break;
                    case RegionRecordState.TeamsShare:
                        await ShareToTeams(capture.Item2, wnd.selectedOrg, wnd.selectedTeam, wnd.selectedChannel, wnd.optionalMessage, wnd.includeAttachment);
                        break;
                }
                // The gif image keeps its file open until it is disposed.
                capture.Item1?.Dispose();
            }
            wnd.Dispose();
        }

        /// <summary>
        /// A GIF of the MP4 recording in the temp folder, for the toast and the Teams card; null when ffmpeg fails.
        /// </summary>
        private static async Task<string> RenderGif(string mp4)
        {
            string preview = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(mp4) + ".gif");
            var recorder = new ScreenRecorder(ScreenRecordOutput.FFmpeg, new ScreencastOptions { FFmpeg = FFMpegManager.GetFFmpegOptions() }, new Screenshot(), Rectangle.Empty);
            return await Task.Run(() => recorder.FFmpegEncodeAsGIF(mp4, preview, false)) ? preview : null;
        }

        /// <summary>
        /// Attaches the recording to a new Outlook mail; without Outlook it is shown in Explorer to be passed on.
        /// </summary>
        private static void ShareRecording(string path)
        {
            if (AppConfig.outlookdisabled)
            {
                Process.Start("explorer.exe", "/select,\"" + path + "\"");
                return;
            }
            var mail = (Outlook.MailItem)new Outlook.Application().CreateItem(Outlook.OlItemType.olMailItem);
            mail.Attachments.Add(path);
            mail.Display(false);
        }
    }
}
