using DrataFen.Enums;
using DrataFen.Helpers;
using DrataFen.Zalsavex.Classes;
using DrataFen.Zalsavex.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Zalsavex.CallApplication.OutlookAddin.Models;

namespace DrataFen.Capture
{
    public static partial class CaptureTasks
    {
        /// <summary>
        /// Creates the melding of the saved new-melding form (App.CallAddViewModel) with its
        /// captures, clears the form and shows the toast with the melding's link. When the service
        /// does not create it, the form is kept for the next try.
        /// </summary>
        public static async Task SendNewZalsavexMelding()
        {
            var call = await App.HttpHelper.CreateCallAsync(App.CallAddViewModel);
            await FinishZalsavexMelding(call, ZalsavexGlobals.CreateNewMeldingViewModel.ImagesWithFilenames, "created");
        }

        /// <summary>
        /// Adds the captures of the saved add-to-existing form to the chosen melding and updates
        /// its status and log.
        /// </summary>
        public static async Task AddToExistingZalsavexMelding()
        {
            var form = ZalsavexGlobals.AddToExistingMeldingViewModel;
            var call = await App.HttpHelper.UpdateCallAsync(form.SelectedMelding.Id, form.SelectedStatus.Id, form.Log);
            await FinishZalsavexMelding(call, form.ImagesWithFilenames, "updated");
        }

        /// <summary>
        /// Uploads every capture to the melding under its file name and extension, then clears the
        /// saved forms and shows the toast; tells which captures the service did not take.
        /// </summary>
        private static async Task FinishZalsavexMelding(CallAddResultModel call, IList<ImageWithFileName> captures, string done)
        {
            if (call == null)
            {
                MessageBox.Show("The melding could not be sent to the Meldingensysteem. Please try again.", "Error", MessageBoxButton.OK);
                return;
            }
            var failed = new List<string>();
            foreach (var capture in captures)
            {
                string fileName = capture.Filename + (capture.FileType == FileType.Image ? ".png" : capture.FileType == FileType.Gif ? ".gif" : ".mp4");
                if (!await App.HttpHelper.AddDocumentToCallAsync(call.Id, fileName, GetZalsavexBytes(capture)))
                {
                    failed.Add(fileName);
                }
            }
            ZalsavexGlobals.CreateNewMeldingViewModel = null;
            ZalsavexGlobals.AddToExistingMeldingViewModel = null;
            App.CallAddViewModel = null;
            if (failed.Count != 0)
            {
                MessageBox.Show($"Melding #{call.Id} was {done}, but these captures could not be uploaded: {string.Join(", ", failed)}", "Error", MessageBoxButton.OK);
            }
            // The toast shows the melding's first capture: its image, or a GIF of the recording.
            var first = captures.FirstOrDefault();
            string gif = first?.FileType == FileType.Mp4 ? await RenderGif(first.FilePath) : null;
            var type = first?.FileType == FileType.Image ? ImageType.Static : ImageType.Animated;
            using (var img = gif != null ? System.Drawing.Image.FromFile(gif) : first != null && first.FileType != FileType.Mp4 ? System.Drawing.Image.FromStream(new MemoryStream(GetZalsavexBytes(first))) : null)
            {
                ToastHelper.CreateToastWithImage($"Melding #{call.Id} {done} in the Meldingensysteem", img, type, new Tuple<System.Drawing.Image, ImageType, UserActionType, string>(null, type, UserActionType.OpenZalsavexCallLink, call.CallViewLink));
            }
        }

        /// <summary>
        /// A still image as PNG, a GIF from its file, a recording from its stream.
        /// </summary>
        private static byte[] GetZalsavexBytes(ImageWithFileName capture)
        {
            if (capture.FileType == FileType.Gif)
            {
                return File.ReadAllBytes(capture.FilePath);
            }
            if (capture.Mp4Stream != null)
            {
                return capture.Mp4Stream.ToArray();
            }
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)capture.ImageSource));
            using (var png = new MemoryStream())
            {
                encoder.Save(png);
                return png.ToArray();
            }
        }
    }
}
