/*
 * Sends a recorded region to the remote notification service as a new item or as an addition to an
 * existing one, and switches on the drawing tools (freehand pencil, freehand merge layer, box,
 * numbered step) that place shapes on cvsMain. Both send handlers first check connectivity and, on
 * failure, log the user out locally. Otherwise they reuse lastCapture or record a new file through
 * GetCapture, wrap it in a popup control, subscribe to its events and show it in a RadCallout
 * centred on rect. The tool handlers share ShapeProvider, FreeHandShapeProvider, PlacedFreeHand
 * and highlightBrush, which marks the active tool, and each calls CleanShapeProv before installing
 * a new provider.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using DrataFen.Capture;
using DrataFen.FFmpeg;
using DrataFen.Windows.Controls;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Zalsavex.CallApplication.OutlookAddin.Models;
using System.Windows.Ink;
using Rect = System.Windows.Rect;
using DrataFen.Zalsavex.Windows.Popups;

namespace DrataFen.Windows
{
    /// <summary>
    /// Logica di interazione per RegionRecordWindow.xaml
    /// </summary>
    public partial class RegionRecordWindow : Window
    {
        #region Initialization

        /// <summary>
        /// Opens the add-to-existing popup for the current recording. The || short-circuits, so
        /// SetCanConnect runs only once CheckForInternetConnection has passed. On failure, both
        /// send buttons are hidden, HttpHelper is set to null, the stored credentials are removed,
        /// the main page status is refreshed and the four default field values are blanked, so the
        /// next attempt needs a new login. The user is told and no popup opens.
        /// </summary>
        private async void btnAddToExistingZalsavexNotification_Click(object sender, RoutedEventArgs e)
        {

            if (!Helpers.Helpers.CheckForInternetConnection() || !App.HttpHelper.SetCanConnect())
            {
                btnCreateNewZalsavexNotification.Visibility =
                    btnAddToExistingZalsavexNotification.Visibility = Visibility.Collapsed;
                App.HttpHelper = null;
                App.ConnectedToZalsavex = false;
                CredentialUtil.RemoveCredentials("DrataFentureToolZalsavexMeldingenSysteem");
                App.MainPage.SetZalsavexStatus();

                Config.AppConfig.default_zalsavex_description = String.Empty;
                Config.AppConfig.default_zalsavex_category = String.Empty;
                Config.AppConfig.default_zalsavex_enviroment = String.Empty;
                Config.AppConfig.default_zalsavex_application = String.Empty;


                MessageBox.Show("Connection to ZALSAVEX meldingen lost. Please check your connection and log in again!", "Error", System.Windows.MessageBoxButton.OK);
                return;
            }

            // Item2 is the path of the recorded file. This handler reads only Item2.
            Tuple<System.Drawing.Image, string> capture = null;
            AddToExistingMelding ctx = null;

            if (lastCapture != null)
            {
                capture = lastCapture;

                // In Gif mode the popup gets a 1x1 white placeholder bitmap and the real file goes
                // in by path. The Tag holds the bare file name, so "rec1.gif" gives Tag "rec1".
                if (Config.AppConfig.output_type == Enums.OutputType.Gif)
                {
                    Bitmap gifNow = Helpers.ImageHelpers.CreateBitmap(1, 1, System.Drawing.Color.White);
                    gifNow.Tag = System.IO.Path.GetFileNameWithoutExtension(capture.Item2);
                    ctx = new AddToExistingMelding(gifNow, true, capture.Item2);
                }
                else
                {
                    // The whole file is copied into memory and the file handle is released at the
                    // end of the using block, before the popup opens.
                    var memoryStream = new MemoryStream();
                    using (var fileStream = File.OpenRead(capture.Item2))
                    {
                        fileStream.CopyTo(memoryStream);
                    }
                    ctx = new AddToExistingMelding(memoryStream, System.IO.Path.GetFileNameWithoutExtension(capture.Item2), capture.Item2);
                }
            }
            else
            {
                // The name comes from an animated-type path, and ".gif" is then swapped for
                // ".mp4". For example, "rec.gif" becomes "rec.mp4". Replace changes every
                // occurrence, not only the extension.
                var newFileName = System.IO.Path.GetFileName(DrataFen.Capture.CaptureTasks.GetFilePath(Capture.ImageType.Animated));

                // The busy indicator covers the background task that finishes the recording. The
                // await resumes on the UI thread, so clearing IsBusy and reading the captured
                // tuple afterwards happen on the UI thread.
                RadBusyIndicator.IsBusy = true;
                await Task.Run(async () => { capture = await GetCapture(newFileName.Replace(".gif", ".mp4"), true); });
                RadBusyIndicator.IsBusy = false;

                if (Config.AppConfig.output_type == Enums.OutputType.Gif)
                {
                    // Unlike the lastCapture branch, the freshly recorded Gif is loaded into a
                    // real bitmap here.
                    Bitmap gifNow = ConvertToBitmap(capture.Item2);
                    gifNow.Tag = System.IO.Path.GetFileNameWithoutExtension(capture.Item2);
                    ctx = new AddToExistingMelding(gifNow, true, capture.Item2);
                }
                else
                {
                    // The size check applies only to a fresh non-Gif recording. The flag is
                    // cleared before prompting so that the next attempt starts clear. OK passes
                    // the local path to Process.Start and Cancel calls Revert(true). In both cases
                    // the method returns without a popup.
                    if (FileSizeExceeded)
                    {
                        FileSizeExceeded = false;

                        if (System.Windows.MessageBox.Show("Cannot uploaded recorded file. File size has exceeded the maximum of 100mb. A copy of your recording has been saved locally at: " + capture.Item2 +". Click ok to open the recorded file. Please try again with a shorter duration.", "Error while trying to process recording", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Error) == MessageBoxResult.OK)
                        {
                            Process.Start(capture.Item2);
                        }
                        else
                        {
                            Revert(true);
                        }

                        return;
                    }

                    var memoryStream = new MemoryStream();
                    using (var fileStream = File.OpenRead(capture.Item2))
                    {
                        fileStream.CopyTo(memoryStream);
                    }
                    ctx = new AddToExistingMelding(memoryStream, System.IO.Path.GetFileNameWithoutExtension(capture.Item2), capture.Item2);
                }
            }        

            // Send goes to the add-to-existing handler. AddAnother and Close reuse the create-new
            // handlers, so both popups behave the same after sending.
            ctx.SendClicked += AddToExistingMeldingPopup_SendClicked;
            ctx.AddAnotherClicked += CreateNewMeldingPopup_AddAnotherClicked;
            ctx.CloseButtonClicked += CreateNewMeldingPopup_CloseButtonClicked;


            // The callout is transparent, has no border and no arrow, so only the popup control's
            // own look shows. The reference is kept in zalsavexCreateNewCallout, which
            // OnCreateNewMeldingPopupClosed sets back to null.
            zalsavexCreateNewCallout = new RadCallout
            {
                Background = System.Windows.Media.Brushes.Transparent,
                BorderBrush = System.Windows.Media.Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Content = ctx,
                ArrowType = CalloutArrowType.None,
            };



            // With AutoClose false, clicking outside leaves the popup open. It goes away only
            // through the popup's own buttons or CalloutPopupService.CloseAll.
            var popupSetting = new CalloutPopupSettings
            {
                Placement = System.Windows.Controls.Primitives.PlacementMode.Center,
                ShowAnimationDuration = 0.1,
                CloseAnimationDuration = 0.1,
                ShowAnimationType = CalloutAnimation.Scaling,
                CloseAnimationType = CalloutAnimation.Scaling,
                AutoClose = false

            };



            // The opened handler is detached before it is attached again, so repeated clicks do
            // not stack it. Both closed handlers are detached and neither is re-added here.
            CalloutPopupService.RemovePopupOpenedHandler(this, OnPopupOpenened);
            CalloutPopupService.RemovePopupClosedHandler(this, OnPopupClosed);
            CalloutPopupService.RemovePopupClosedHandler(this, OnCreateNewMeldingPopupClosed);

            CalloutPopupService.AddPopupOpenedHandler(this, OnPopupOpenened);
            CalloutPopupService.Show(zalsavexCreateNewCallout, rect, popupSetting);
        }

        /// <summary>
        /// Same flow as the add-to-existing handler, but it builds CreateNewMelding and routes Send
        /// to CreateNewMeldingPopup_SendClicked.
        /// </summary>
        private async void btnCreateNewZalsavexNotification_Click(object sender, RoutedEventArgs e)
        {
            if (!Helpers.Helpers.CheckForInternetConnection() || !App.HttpHelper.SetCanConnect())
            {
                btnCreateNewZalsavexNotification.Visibility =
                    btnAddToExistingZalsavexNotification.Visibility = Visibility.Collapsed;
                App.HttpHelper = null;
                App.ConnectedToZalsavex = false;
                CredentialUtil.RemoveCredentials("DrataFentureToolZalsavexMeldingenSysteem");
                App.MainPage.SetZalsavexStatus();

                Config.AppConfig.default_zalsavex_description = String.Empty;
                Config.AppConfig.default_zalsavex_category = String.Empty;
                Config.AppConfig.default_zalsavex_enviroment = String.Empty;
                Config.AppConfig.default_zalsavex_application = String.Empty;


                MessageBox.Show("Connection to ZALSAVEX meldingen lost. Please check your connection and log in again!", "Error", System.Windows.MessageBoxButton.OK);
                return;
            }

            CreateNewMelding ctx = null;
            Tuple<System.Drawing.Image, string> capture = null;

            if (lastCapture != null)
            {
                capture = lastCapture;

                if (Config.AppConfig.output_type == Enums.OutputType.Gif)
                {
                    Bitmap gifNow = Helpers.ImageHelpers.CreateBitmap(1, 1, System.Drawing.Color.White);
                    gifNow.Tag = System.IO.Path.GetFileNameWithoutExtension(capture.Item2);
                    ctx = new CreateNewMelding(gifNow, true, capture.Item2);
                }
                else
                {
                    var memoryStream = new MemoryStream();
                    using (var fileStream = File.OpenRead(capture.Item2))
                    {
                        fileStream.CopyTo(memoryStream);
                    }
                    ctx = new CreateNewMelding(memoryStream, System.IO.Path.GetFileNameWithoutExtension(capture.Item2), capture.Item2);
                }
            }
            else
            {
                var newFileName = System.IO.Path.GetFileName(DrataFen.Capture.CaptureTasks.GetFilePath(Capture.ImageType.Animated));

                RadBusyIndicator.IsBusy = true;
                await Task.Run(async () => { capture = await GetCapture(newFileName.Replace(".gif", ".mp4"), true); });
                RadBusyIndicator.IsBusy = false;

                if (Config.AppConfig.output_type == Enums.OutputType.Gif)
                {
                    // Unlike the add-to-existing handler, a fresh Gif recording here also gets
                    // only the 1x1 placeholder bitmap, and the file goes in by path.
                    Bitmap gifNow = Helpers.ImageHelpers.CreateBitmap(1, 1, System.Drawing.Color.White);
                    gifNow.Tag = System.IO.Path.GetFileNameWithoutExtension(capture.Item2);
                    ctx = new CreateNewMelding(gifNow, true, capture.Item2);
                }
                else
                {
                    // The rules match the add-to-existing handler: the flag is cleared, OK opens
                    // the file, Cancel reverts, and the method then returns.
                    if (FileSizeExceeded)
                    {
                        FileSizeExceeded = false;

                        if (System.Windows.MessageBox.Show("Cannot uploaded recorded file. File size has exceeded the maximum of 100mb. A copy of your recording has been saved locally at: " + capture.Item2 + ". Click ok to open the recorded file. Please try again with a shorter duration.", "Error while trying to process recording", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Error) == MessageBoxResult.OK)
                        {
                            Process.Start(capture.Item2);
                        }
                        else
                        {
                            Revert(true);
                        }

                        return;
                    }

                    var memoryStream = new MemoryStream();
                    using (var fileStream = File.OpenRead(capture.Item2))
                    {
                        fileStream.CopyTo(memoryStream);
                    }
                    ctx = new CreateNewMelding(memoryStream, System.IO.Path.GetFileNameWithoutExtension(capture.Item2), capture.Item2);
                }

            }

            // All three popup events are wired before the callout is built, so a click cannot
            // arrive without a handler.
            ctx.SendClicked += CreateNewMeldingPopup_SendClicked;
            ctx.AddAnotherClicked += CreateNewMeldingPopup_AddAnotherClicked;
            ctx.CloseButtonClicked += CreateNewMeldingPopup_CloseButtonClicked;


            zalsavexCreateNewCallout = new RadCallout
            {
                Background = System.Windows.Media.Brushes.Transparent,
                BorderBrush = System.Windows.Media.Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Content = ctx,
                ArrowType = CalloutArrowType.None,
            };


            var popupSetting = new CalloutPopupSettings
            {
                Placement = System.Windows.Controls.Primitives.PlacementMode.Center,
                ShowAnimationDuration = 0.1,
                CloseAnimationDuration = 0.1,
                ShowAnimationType = CalloutAnimation.Scaling,
                CloseAnimationType = CalloutAnimation.Scaling,
                AutoClose = false
            };



            CalloutPopupService.RemovePopupOpenedHandler(this, OnPopupOpenened);
            CalloutPopupService.RemovePopupClosedHandler(this, OnPopupClosed);
            CalloutPopupService.RemovePopupClosedHandler(this, OnCreateNewMeldingPopupClosed);

            CalloutPopupService.AddPopupOpenedHandler(this, OnPopupOpenened);
            CalloutPopupService.Show(zalsavexCreateNewCallout, rect, popupSetting);
        }


        /// <summary>
        /// Copies the decoded image into a new Bitmap inside the using blocks. GDI+
        /// Image.FromStream needs its stream to stay open, and the copy removes that need, so the
        /// file is closed and unlocked when the method returns. FileMode.Open throws if the path
        /// does not exist.
        /// </summary>
        public System.Drawing.Bitmap ConvertToBitmap(string fileName)
        {
            System.Drawing.Bitmap bitmap;
            using (Stream bmpStream = System.IO.File.Open(fileName, System.IO.FileMode.Open))
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(bmpStream))
            {
                bitmap = new System.Drawing.Bitmap(image);
            }

            return bitmap;
        }



        #endregion






        /// <summary>
        /// Makes the busy indicator and the edit, dims and save boxes visible again. It does not
        /// close the callout itself.
        /// </summary>
        private void CreateNewMeldingPopup_CloseButtonClicked(object sender, object e)
        {
            RadBusyIndicator.Visibility = Visibility.Visible;
            this.boxEdit.Visibility = Visibility.Visible;
            this.boxDims.Visibility = Visibility.Visible;
            this.boxSave.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs when the callout closes. It drops the callout reference and shows clickableRect and
        /// the edit and save boxes again. Unlike the close button, it does not touch boxDims.
        /// </summary>
        private void OnCreateNewMeldingPopupClosed(object sender, RoutedEventArgs e)
        {
            zalsavexCreateNewCallout = null;
            clickableRect.Visibility = Visibility.Visible;
            RadBusyIndicator.Visibility = Visibility.Visible;
            this.boxEdit.Visibility = Visibility.Visible;
            this.boxSave.Visibility = Visibility.Visible;
        }
        #region Protected Methods

        /// <summary>
        /// Escape clears any cursor override first. During a recording, StopRecording is called
        /// twice in a row on a thread-pool task, and that task is awaited, so Close runs only after
        /// both calls return. The ?. skips the calls when sr is null.
        /// </summary>
        private async void parentWnd_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                //Allow resetting the cursor in monitors from different BPP (edge cases)
                Mouse.OverrideCursor = null;

                if(State == RegionRecordState.Recording)
                {
                    await Task.Run(() => {
                        sr?.StopRecording();
                        sr?.StopRecording();
                    });
                }
                Close();
            }
        }

        /// <summary>
        /// Same shutdown as the Escape path, but without null checks, so sr must exist whenever
        /// State is Recording.
        /// </summary>
        private async void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = null;
            if (State == RegionRecordState.Recording)
            {
                await Task.Run(() => {
                    sr.StopRecording();
                    sr.StopRecording();
                });
            }
            this.Close();
        }

        /// <summary>
        /// Closes every open callout before Revert(true), so no popup stays over the reverted
        /// window.
        /// </summary>
        private void CreateNewMeldingPopup_AddAnotherClicked(object sender, object e)
        {
            CalloutPopupService.CloseAll();
            Revert(true);
        }
        /// <summary>
        /// Picks the text colour from the perceived brightness of bgCol, using the Rec. 709 luma
        /// weights and a threshold of 192. White (255,255,255) gives 255, and yellow (255,255,0)
        /// gives about 236.6: both return the FGCol resource. Red (255,0,0) gives about 54.2 and
        /// returns White. The value is recomputed on every read, and FindResource throws if FGCol
        /// is missing.
        /// </summary>
        public System.Windows.Media.Color fgCol => bgCol.R * 0.2126 + bgCol.G * 0.7152 + bgCol.B * 0.0722 > 192 ?
            (System.Windows.Media.Color)FindResource("FGCol") : System.Windows.Media.Colors.White;
        #endregion
        #region UI Logic

        /// <summary>
        /// Toggle: if this tool is already highlighted, it is switched off. Otherwise every
        /// FreehandShape on cvsMain is merged into one new layer that holds all existing strokes,
        /// drawn with drawingColor and DrawingThickness.
        /// </summary>
        private void btnDeleteFreeHand_Click(object sender, RoutedEventArgs e)
        {
            if (btnDeleteFreeHand.Foreground == highlightBrush)
            {
                CleanShapeProv();
                Mouse.OverrideCursor = null;
            }
            else
            {
                #region merge freehand drawings
                CleanShapeProv();
                clickableRect.Visibility = Visibility.Visible;
                // Maps each ink stroke to its shape's point list, border colour and border size.
                // The point list is the key of the shape's first positions entry, so positions
                // must not be empty. Dictionary.Add throws if the same stroke is added twice.
                Dictionary<System.Windows.Ink.Stroke, KeyValuePair<IReadOnlyList<System.Drawing.Point>, KeyValuePair<System.Drawing.Color, int>>> strokes = new Dictionary<System.Windows.Ink.Stroke, KeyValuePair<IReadOnlyList<System.Drawing.Point>, KeyValuePair<System.Drawing.Color, int>>>();
                var children = new List<UIElement>();

                foreach (FreehandShape ch in cvsMain.Children.OfType<FreehandShape>().ToList())
                {
                    foreach (System.Windows.Ink.Stroke s in ch.drawingCanvas.Strokes)
                    {
                        strokes.Add(s, new KeyValuePair<IReadOnlyList<System.Drawing.Point>, KeyValuePair<System.Drawing.Color, int>>(
                        (ch.Shape as DrataFen.Drawings.FreehandDrawingShape).positions.First().Key,
                        new KeyValuePair<System.Drawing.Color, int>
                        ((ch.Shape as DrataFen.Drawings.FreehandDrawingShape).BorderColor,
                        (ch.Shape as DrataFen.Drawings.FreehandDrawingShape).BorderSize)));
                    }
                    children.Add(ch);
                }
                // The old layers are removed only after all their strokes have been collected into
                // the dictionary.
                foreach (var ch in children)
                {
                    cvsMain.Children.Remove(ch);
                }

                #endregion

                // The final two arguments hand the collected strokes to the new shape. Because all
                // FreehandShape children were removed just above, LastOrDefault yields null on the
                // call made right below.
                FreeHandShapeProvider = () =>
                {
                    var pos = PointToScreenCorrected(Mouse.GetPosition(this)); // mouse pos
                    return new FreehandShape(baseImage, rect, new System.Drawing.Point((int)Cut_tl.X, (int)Cut_tl.Y),
                        DrataFen.Capture.AnnotateUtil.genFreeHandDrawingShape(LineWidths[CurrentLineWidthIdx], fgCol, drawingColor, (int)DrawingThickness, cvsMain.Children.OfType<FreehandShape>().LastOrDefault()), true, null, true,bigX, differentScalingFactors, scalingFactor, false, strokes);
                };

                btnDeleteFreeHand.Foreground = highlightBrush;
                var ret = FreeHandShapeProvider();

                if (ret != null)
                {
                    cvsMain.Children.Add(ret);
                }

                PlacedFreeHand = ret;
                PlacedFreeHand.Deleted += PlacedFreeHand_Deleted;
                PlacedFreeHand.DrawLineStart(null, null);
                PlacedFreeHand.DrawLineStop(null, null);
                // Hooks the merge handler, so each finished stroke on this layer triggers another
                // merge of all layers.
                PlacedFreeHand.drawingCanvas.MouseLeftButtonUp += DrawingCanvas_MouseLeftButtonUp2;
            }

            updateBtnRevert(true);
        }

        /// <summary>
        /// Toggle for the pencil. When switching on, a new empty FreehandShape is placed at once
        /// with pencilColor and pencilThickness. The shared App.FreehandZIndex is bumped, so each
        /// new layer sits above the earlier ones.
        /// </summary>
        private void btnFreeHand_Click(object sender, RoutedEventArgs e)
        {
            if (btnFreeHand.Foreground == highlightBrush)
            {
                CleanShapeProv();
                Mouse.OverrideCursor = null;
            }
            else
            {
                CleanShapeProv();
                FreeHandShapeProvider = () =>
                {
                    var pos = PointToScreenCorrected(Mouse.GetPosition(this)); // mouse pos
                    return new FreehandShape(baseImage, rect, new System.Drawing.Point((int)Cut_tl.X, (int)Cut_tl.Y),
                        DrataFen.Capture.AnnotateUtil.genFreeHandDrawingShape(LineWidths[CurrentLineWidthIdx], fgCol,pencilColor, pencilThickness, cvsMain.Children.OfType<FreehandShape>().LastOrDefault()), true, null, true, bigX, differentScalingFactors, scalingFactor);
                };
                btnFreeHand.Foreground = highlightBrush;
                clickableRect.Visibility = Visibility.Visible;

                FreehandShape ret = FreeHandShapeProvider();
                App.FreehandZIndex++;
                // The z-index is set before the null check, so the provider is expected to return
                // a shape.
                Panel.SetZIndex(ret, App.FreehandZIndex);

                if (ret != null)
                {
                    cvsMain.Children.Add(ret);
                }
                PlacedFreeHand = ret;

                PlacedFreeHand.DrawLineStart(null, null);
                PlacedFreeHand.DrawLineStop(null, null);

                // Chaining the mouse-up handler makes the end of each stroke create the next
                // layer.
                PlacedFreeHand.drawingCanvas.MouseLeftButtonUp += DrawingCanvas_MouseLeftButtonUp;
            }

            updateBtnRevert(true);
        }

        /// <summary>
        /// After a pencil stroke ends, a new empty layer is stacked on top, so each stroke lives in
        /// its own FreehandShape. Because a shape exists, the delete-freehand button is also shown.
        /// Each layer keeps its own subscription.
        /// </summary>
        private void DrawingCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CleanShapeProv();
            FreeHandShapeProvider = () =>
            {
                var pos = PointToScreenCorrected(Mouse.GetPosition(this)); // mouse pos
                return new FreehandShape(baseImage, rect, new System.Drawing.Point((int)Cut_tl.X, (int)Cut_tl.Y),
                    DrataFen.Capture.AnnotateUtil.genFreeHandDrawingShape(LineWidths[CurrentLineWidthIdx], fgCol,pencilColor,pencilThickness, cvsMain.Children.OfType<FreehandShape>().LastOrDefault()), true, null, true, bigX, differentScalingFactors, scalingFactor);
            };
            clickableRect.Visibility = Visibility.Visible;
            btnFreeHand.Foreground = highlightBrush;
            FreehandShape ret = FreeHandShapeProvider();

            App.FreehandZIndex++;
            Panel.SetZIndex(ret, App.FreehandZIndex);

            if (ret != null)
            {
                cvsMain.Children.Add(ret);
                btnDeleteFreeHand.Visibility = Visibility.Visible;
            }
            PlacedFreeHand = ret;
            PlacedFreeHand.DrawLineStart(null, null);
            PlacedFreeHand.DrawLineStop(null, null);
            PlacedFreeHand.drawingCanvas.MouseLeftButtonUp += DrawingCanvas_MouseLeftButtonUp;

            updateBtnRevert(true);
        }
        /// <summary>
        /// Re-merges all layers after a stroke on a merged layer. Unlike btnDeleteFreeHand_Click,
        /// it reads each child's strokes dictionary, which already holds the point list, colour and
        /// size, instead of the ink canvas. The new layer uses pencilColor and pencilThickness
        /// rather than drawingColor and DrawingThickness.
        /// </summary>
        private void DrawingCanvas_MouseLeftButtonUp2(object sender, MouseButtonEventArgs e)
        {
            #region merge freehand drawings
            CleanShapeProv();
            Dictionary<System.Windows.Ink.Stroke, KeyValuePair<IReadOnlyList<System.Drawing.Point>, KeyValuePair<System.Drawing.Color, int>>> strokes = new Dictionary<System.Windows.Ink.Stroke, KeyValuePair<IReadOnlyList<System.Drawing.Point>, KeyValuePair<System.Drawing.Color, int>>>();
            var children = new List<UIElement>();

            foreach (FreehandShape ch in cvsMain.Children.OfType<FreehandShape>().ToList())
            {
                // Entries are copied into a new dictionary, so a stroke found in two layers makes
                // Add throw.
                foreach (KeyValuePair<System.Windows.Ink.Stroke, KeyValuePair<IReadOnlyList<System.Drawing.Point>, KeyValuePair<System.Drawing.Color, int>>> s in ch.strokes)
                {
                    strokes.Add(s.Key, new KeyValuePair<IReadOnlyList<System.Drawing.Point>, KeyValuePair<System.Drawing.Color, int>>(
                    s.Value.Key,
                    new KeyValuePair<System.Drawing.Color, int>
                    (s.Value.Value.Key,
                    s.Value.Value.Value)));
                }
                children.Add(ch);
            }
            foreach (var ch in children)
            {
                cvsMain.Children.Remove(ch);
            }

            #endregion
            FreeHandShapeProvider = () =>
            {
                var pos = PointToScreenCorrected(Mouse.GetPosition(this)); // mouse pos
                return new FreehandShape(baseImage, rect, new System.Drawing.Point((int)Cut_tl.X, (int)Cut_tl.Y),
                    DrataFen.Capture.AnnotateUtil.genFreeHandDrawingShape(LineWidths[CurrentLineWidthIdx], fgCol, pencilColor, pencilThickness, cvsMain.Children.OfType<FreehandShape>().LastOrDefault()), true, null, true, bigX, differentScalingFactors, scalingFactor, false, strokes);
            };

            btnDeleteFreeHand.Foreground = highlightBrush;
            clickableRect.Visibility = Visibility.Visible;

            FreehandShape ret = FreeHandShapeProvider();
            App.FreehandZIndex++;
            Panel.SetZIndex(ret, App.FreehandZIndex);

            if (ret != null)
            {
                cvsMain.Children.Add(ret);
            }

            PlacedFreeHand = ret;
            // Deleted is wired here too, so removing the merged layer takes it off the canvas and
            // updates the revert button.
            PlacedFreeHand.Deleted += PlacedFreeHand_Deleted;
            PlacedFreeHand.DrawLineStart(null, null);
            PlacedFreeHand.DrawLineStop(null, null);
            PlacedFreeHand.drawingCanvas.MouseLeftButtonUp += DrawingCanvas_MouseLeftButtonUp2;


            updateBtnRevert(true);
        }


        /// <summary>
        /// Removes the sending shape from the canvas and calls updateBtnRevert(false).
        /// </summary>
        private void PlacedFreeHand_Deleted(object sender, EventArgs e)
        {
            cvsMain.Children.Remove(sender as UIElement);
            updateBtnRevert(false);
        }
        /// <summary>
        /// Toggle for the box tool. Unlike the freehand tools, nothing is placed here. The provider
        /// is a lambda that reads the mouse position, bgCol and the last rectangle on the canvas
        /// (used as a template) only when it is invoked. Its last argument is the inverse of the
        /// show-drawing-options checkbox.
        /// </summary>
        private void btnBox_Click(object sender, RoutedEventArgs e)
        {
            if (btnBox.Foreground == highlightBrush)
            {
                CleanShapeProv();
                Mouse.OverrideCursor = null;
            }
            else
            {
                CleanShapeProv();

                clickableRect.Visibility = Visibility.Visible;

                ShapeProvider = () =>
                {
                    var pos = PointToScreenCorrected(Mouse.GetPosition(this)); // mouse pos

                    return new ShapeWrapper(baseImage,
                          new System.Drawing.Point((int)pos.X, (int)pos.Y),
                          DrataFen.Capture.AnnotateUtil.genRectangleDrawingShape(LineWidths[CurrentLineWidthIdx], bgCol,
                          cvsMain.Children.OfType<ShapeWrapper>().LastOrDefault(x => x.Shape is DrataFen.Drawings.RectangleDrawingShape)), true, null, false, bigX, differentScalingFactors, scalingFactor, false, !checkShowDrawingOptions.IsChecked.Value);
                };
                btnBox.Foreground = highlightBrush;
            }
        }

        /// <summary>
        /// Toggle for the numbered step tool. The provider reads nextStep and then increments it on
        /// every invocation, so each placed marker takes the next number.
        /// </summary>
        private void BtnStep_Click(object sender, RoutedEventArgs e)
        {
            if (btnStep.Foreground == highlightBrush)
            {
                CleanShapeProv();
                Mouse.OverrideCursor = null;
            }
            else
            {
                CleanShapeProv();
                clickableRect.Visibility = Visibility.Visible;

                ShapeProvider = () =>
                {
                    var pos = PointToScreenCorrected(Mouse.GetPosition(this)); // mouse pos
                    var wrapper = new ShapeWrapper(baseImage,
                          new System.Drawing.Point((int)pos.X, (int)pos.Y),
                          DrataFen.Capture.AnnotateUtil.genStepDrawingShape(nextStep++, bgCol, fgCol), false, null, false, bigX, differentScalingFactors, scalingFactor, false, !checkShowDrawingOptions.IsChecked.Value);

                    System.Drawing.Point newTL = new System.Drawing.Point();
                    // Centres the marker on the mouse. With scalingFactor 2, pos (100,100) and a
                    // 40x40 shape, X = 100 - 20/2 + 4 = 94. With scalingFactor 1, X = 100 - 40/2 =
                    // 80. Y follows the same rule.
                    if (scalingFactor != 1)
                    {
                        newTL = new System.Drawing.Point((int)(pos.X - (wrapper.GetShapeRect().Width / scalingFactor) / 2 + 2 * scalingFactor),
                            (int)(pos.Y - (wrapper.GetShapeRect().Height / scalingFactor) / 2 + 2 * scalingFactor));
                    }
                    else
                    {
                        newTL = new System.Drawing.Point((int)(pos.X - (wrapper.GetShapeRect().Width) / 2), (int)(pos.Y - (wrapper.GetShapeRect().Height) / 2));
                    }

                    // The marker is built at the raw mouse point and then moved to the centred
                    // top-left before it is returned.
                    wrapper.Update(newTL, false);

                    return wrapper;
                };
                btnStep.Foreground = highlightBrush;
            }
        }
        #endregion
    }
}
