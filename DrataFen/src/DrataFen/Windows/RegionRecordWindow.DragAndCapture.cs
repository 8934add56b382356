/*
 * Finishes a recording into its saved file and handles the mouse and keyboard work of selecting,
 * moving and resizing the capture rectangle. GetCapture turns the recorder's output into an mp4 or
 * gif at the save path, keeps the result in lastCapture and hands that cached tuple back on later
 * calls. The corner handlers call DragStart, which sets dragMode, limitDrag and isDrag. DragMove
 * then shifts the corner points by whole-pixel steps until LMBUp or DragStop ends the drag.
 * PointToScreenCorrected supplies the virtual-screen, DPI-scaled positions that the drag math
 * works in, and right-click or Escape either close the window or call Revert depending on State.
 */
using DrataFen.Capture;
using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Extensions;
using DrataFen.Helpers;
using DrataFen.Windows.Controls;
using MahApps.Metro.IconPacks;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Point = System.Windows.Point;
using Image = System.Drawing.Image;
using Path = System.IO.Path;
using Rectangle = System.Drawing.Rectangle;

namespace DrataFen.Windows
{
    /// <summary>
    /// Interaction logic for RegionRecordWindow.xaml
    /// </summary>
    public partial class RegionRecordWindow : Window
    {
        /// <summary>
        /// Returns the saved image and file path, or a null tuple when there is no recorder (sr) or
        /// any step throws. Once a result is cached, no file work is done again until lastCapture
        /// is cleared.
        /// </summary>
        public async Task<System.Tuple<Image, string>> GetCapture(string fileName = null,
            bool forZalsavexCapture = false)
        {
            // The requested name always gets an mp4 extension, so "clip.gif" becomes "clip.mp4"
            // under the local save folder. Any gif name is derived from this path later on.
            string outputPath = Path.Combine(CaptureTasks.getLocalRecordingSavePath(), Path.ChangeExtension(fileName, "mp4"));

            try
            {
                // In the normal path a Gif result is read again from its path, which gives the
                // caller a new Image object. The Zalsavex path gets the cached tuple as it stands.
                if (!forZalsavexCapture && lastCapture != null)
                {
                    return AppConfig.output_type == OutputType.Gif
                        ? new System.Tuple<Image, string>(Image.FromFile(lastCapture.Item2), lastCapture.Item2)
                        : lastCapture;
                }
                else if (lastCapture != null)
                {
                    return lastCapture;
                }

                // Without a recorder the method drops to the end, clears lastCapture and returns
                // null.
                if (sr != null)
                {
                    // A count other than one means the recording was stopped and started again.
                    // Each kept time span is cut into its own temp file, and the files are then
                    // concatenated. A single span skips the cutting, and the one file is only
                    // converted or moved, unless the recording was stopped while paused, which
                    // leaves the pause at its end.
                    if (trimmingTimeStamps.Count != 1 || stoppedWhilePaused)
                    {
                        // After this call outputPath holds the joined mp4, which is also the
                        // source for the gif conversion below.
                        sr.JoinSegments(trimmingTimeStamps, outputPath);

                        // The gif path is the target path with its last three characters
                        // replaced, so the target path is assumed to end in a three-letter
                        // extension such as mp4.
                        if (AppConfig.output_type == OutputType.Gif)
                        {
                            // For local recording we want to save the output as gif, if configured.
                            string gifPath = outputPath.Substring(0, outputPath.Length - 3) + "gif";
                            // Example: "C:\rec\clip.mp4" gives the gif path "C:\rec\clip.gif".
                            string mp4Path = outputPath;

                            // CreateGif shows its own error box, and its result is not checked
                            // here. If no gif was written, Image.FromFile or the later FileInfo
                            // read throws, and the catch leads to the null result.
                            CreateGif(mp4Path, gifPath, forZalsavexCapture);
                            if (!forZalsavexCapture)
                            {
                                // The window's Image becomes the gif, so the cached tuple carries
                                // it. On the Zalsavex path Image keeps whatever it held before.
                                Image = Image.FromFile(gifPath);
                            }

                            //Delete the mp4 file
                            if (AppConfig.output_type == OutputType.Gif)
                            {
                                // Clearing the attributes first keeps a read-only flag from making
                                // File.Delete throw.
                                File.SetAttributes(outputPath, FileAttributes.Normal);
                                File.Delete(outputPath);
                            }

                            // The gif path is returned in place of the deleted mp4 path.
                            outputPath = gifPath;

                        }

                        // This method only ever sets FileSizeExceeded to true, and only when ToMb
                        // of the file length is above 100.
                        if (new FileInfo(outputPath).Length.ToMb() > 100)
                        {
                            FileSizeExceeded = true;
                        }

                        // Caching the result here lets a second call return immediately without
                        // repeating the join, conversion or deletion.
                        lastCapture = new System.Tuple<Image, string>(Image, outputPath);

                        return lastCapture;
                    }
                    else
                    {
                        // With one span the recorder's own file at sr.Options.OutputPath is used
                        // directly, so no JoinSegments call is made.
                        if (AppConfig.output_type == OutputType.Gif)
                        {
                            // For local recording we want to save the output as gif, if configured.
                            string gifPath = outputPath.Substring(0, outputPath.Length - 3) + "gif";
                            // The gif is read from the recorder's file, but its name still comes
                            // from outputPath, so it lands under the requested name in the save
                            // folder.
                            string mp4Path = sr.Options.OutputPath;

                            CreateGif(mp4Path, gifPath, forZalsavexCapture);

                            if (!forZalsavexCapture)
                            {
                                Image = Image.FromFile(gifPath);
                            }

                            //Delete the mp4 file
                            if (AppConfig.output_type == OutputType.Gif)
                            {
                                // The recorder's mp4 is removed once the gif exists, leaving only
                                // the gif at the target location.
                                File.SetAttributes(sr.Options.OutputPath, FileAttributes.Normal);
                                File.Delete(sr.Options.OutputPath);
                            }

                            outputPath = gifPath;
                        }
                        else
                        {
                            File.SetAttributes(sr.Options.OutputPath, FileAttributes.Normal);
                            // A file chosen to be replaced (Save as) would make File.Move throw.
                            File.Delete(outputPath);
                            // File.Delete does not throw when the target is missing, so this move
                            // works for both new and existing target names.
                            File.Move(sr.Options.OutputPath, outputPath);
                        }

                        // The |= keeps a true flag that was set earlier.
                        FileSizeExceeded |= new FileInfo(outputPath).Length.ToMb() > 100;
                        lastCapture = new System.Tuple<Image, string>(Image, outputPath);
                        return lastCapture;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached when there is no recorder or when any step threw. Clearing the cache makes
            // the next call try the whole process again.
            lastCapture = null;
            return lastCapture;
        }

        /// <summary>
        /// Conversion counts as successful only when the encoder reports true and the gif file
        /// actually exists afterwards.
        /// </summary>
        private bool CreateGif(string mp4Path, string gifPath, bool useLowQuality = false)
        {
            bool success = sr.FFmpegEncodeAsGIF(mp4Path, gifPath, true) && File.Exists(gifPath);

            if (!success)
            {
                MessageBox.Show("Could not convert recording. Please contact the developer if this occurs more often!", "Error!");
            }

            return success;
        }

        /// <summary>
        /// This and RC_MouseLeftUp send both the routed and the typed mouse-up events to the same
        /// LMBUp logic.
        /// </summary>
        private void RC_MouseLeftUpRouted(object sender, RoutedEventArgs e)
        {
            LMBUp(e);
        }

        private void RC_LMBDown(object sender, RoutedEventArgs m_RoutedEventArgs)
        {
        }
        private void RC_MouseLeftUp(object sender, MouseButtonEventArgs e)
        {
            LMBUp(e);
        }
        /// <summary>
        /// Each corner thumb starts a resize in its own mode. All four use the default
        /// LimitDrag.None, so both axes can change.
        /// </summary>
        private void TL_LMBDown(object s, MouseButtonEventArgs e)
        {
            DragStart(s, e, DragMode.ResizeTL);
        }

        private void TR_LMBDown(object s, MouseButtonEventArgs e)
        {
            DragStart(s, e, DragMode.ResizeTR);
        }

        private void BL_LMBDown(object s, MouseButtonEventArgs e)
        {
            DragStart(s, e, DragMode.ResizeBL);
        }

        private void BR_LMBDown(object s, MouseButtonEventArgs e)
        {
            DragStart(s, e, DragMode.ResizeBR);
        }
        /// <summary>
        /// Starts a drag only while the resize buttons are shown. The toolbars are hidden so they
        /// don't sit over the moving rectangle, and the mode and limit are stored for DragMove to
        /// read.
        /// </summary>
        public void DragStart(object s, MouseButtonEventArgs e, DragMode drg,
            RegionCapture.LimitDrag limitDrag = RegionCapture.LimitDrag.None)
        {
            if (showResizeButtons)
            {
                boxEdit.Visibility = Visibility.Collapsed;
                boxDims.Opacity = 0;
                checkShowCursor.Visibility = Visibility.Collapsed;
                checkShowDrawingOptions.Visibility = Visibility.Collapsed;
                dimsSeperator.Visibility = Visibility.Collapsed;
                dimsSeperator2.Visibility = Visibility.Collapsed;
                outputTypeText.Visibility = Visibility.Collapsed;
                recordingType.Visibility = Visibility.Collapsed;
                btnWithAudio.Visibility = Visibility.Collapsed;
                checkRecordAudio.Visibility = Visibility.Collapsed;
                additionalOptions.Visibility = Visibility.Collapsed;

                dragMode = drg;
                this.limitDrag = limitDrag;
                isDrag = true;
                // Marking the event handled stops it from bubbling up to the window's own mouse
                // handlers.
                e.Handled = true;
                (s as FrameworkElement).CaptureMouse();
            }
        }
        /// <summary>
        /// Ends a drag: restores the toolbars, resets the drag state and releases mouse capture on
        /// the window and on every thumb, since any of them may hold it.
        /// </summary>
        public void DragStop(object s, RoutedEventArgs e)
        {
            boxDims.Opacity = 1;
            dimsSeperator2.Visibility = Visibility.Visible;
            outputTypeText.Visibility = Visibility.Visible;
            recordingType.Visibility = Visibility.Visible;

            // The audio and extra options are shown again only when MP4 is the selected output
            // type. The quality controls stay collapsed whatever the selection.
            if (recordingType.SelectedIndex == (int)OutputType.MP4)
            {
                btnWithAudio.Visibility = Visibility.Visible;
                checkRecordAudio.Visibility = Visibility.Visible;
                additionalOptions.Visibility = Visibility.Visible;
            }

            recordingQuality.Visibility = System.Windows.Visibility.Collapsed;
            recordingQualityText.Visibility = System.Windows.Visibility.Collapsed;

            boxEdit.Visibility = Visibility.Visible;
            checkShowCursor.Visibility = Visibility.Visible;
            dimsSeperator.Visibility = Visibility.Visible;
            checkShowDrawingOptions.Visibility = Visibility.Visible;
            isDrag = false;
            // Resetting to the default point makes the next DragMove take its first sample as a
            // new baseline rather than jump from the old position.
            last = new Point();
            this.ReleaseMouseCapture();
            clickableRect.ReleaseMouseCapture();
            resizeBL.ReleaseMouseCapture();
            resizeBR.ReleaseMouseCapture();
            resizeTL.ReleaseMouseCapture();
            resizeTR.ReleaseMouseCapture();
            Mouse.OverrideCursor = null;
            e.Handled = true;

            // The freehand tool counts as active when its button's foreground is the same
            // highlightBrush instance.
            if (btnFreeHand.Foreground == highlightBrush)
            {
                CleanShapeProv();
                // The provider builds a freehand layer over the current region at Cut_tl. It
                // passes the last FreehandShape already on the canvas to genFreeHandDrawingShape.
                FreeHandShapeProvider = () =>
                {
                    PointToScreenCorrected(Mouse.GetPosition(this));
                    return new FreehandShape(baseImage, rect, new System.Drawing.Point((int)Cut_tl.X, (int)Cut_tl.Y),
                        AnnotateUtil.genFreeHandDrawingShape(LineWidths[CurrentLineWidthIdx], fgCol,
                            pencilColor,
                            pencilThickness,
                            cvsMain.Children.OfType<FreehandShape>()
                                .LastOrDefault()), true, null, true, bigX, differentScalingFactors, scalingFactor);
                };
                clickableRect.Visibility = Visibility.Visible;
                btnFreeHand.Foreground = highlightBrush;
                var shape = FreeHandShapeProvider();
                if (shape != null)
                    cvsMain.Children.Add(shape);
                PlacedFreeHand = shape;
                // The start and stop calls with null arguments run the shape's line setup once
                // before the user draws.
                PlacedFreeHand.DrawLineStart(null, null);
                PlacedFreeHand.DrawLineStop(null, null);
                // The canvas mouse-up is hooked so that finishing a stroke reaches the window's
                // handler.
                PlacedFreeHand.drawingCanvas.MouseLeftButtonUp += DrawingCanvas_MouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Moves or resizes the selection by the pointer's movement since the previous sample. The
        /// work is done only while isDrag is set.
        /// </summary>
        public void DragMove(object s, MouseEventArgs e)
        {
            if (isDrag)
            {
                Point position = PointToScreenCorrected(Mouse.GetPosition(this));
                // A zero point means no previous sample, so the first move only records the
                // baseline and changes nothing.
                if (last.Equals(new Point()))
                {
                    last = position;
                    return;
                }

                Vector diff = position - last;

                last = position;

                // The integer cast truncates toward zero, and the dropped fractions build up in
                // errX and errY. Whole units are added back when they appear. Example: moves of
                // 2.7 then 1.6 give steps of 2 then 2, with 0.3 left over. Negative moves work the
                // same way with the signs reversed.
                int iX = (int)diff.X, iY = (int)diff.Y;
                errX += diff.X - Math.Sign(diff.X) * Math.Floor(Math.Abs(diff.X));
                errY += diff.Y - Math.Sign(diff.Y) * Math.Floor(Math.Abs(diff.Y));
                iX += Math.Sign(errX) * (int)Math.Floor(Math.Abs(errX));
                iY += Math.Sign(errY) * (int)Math.Floor(Math.Abs(errY));
                errX -= Math.Sign(errX) * (int)Math.Floor(Math.Abs(errX));
                errY -= Math.Sign(errY) * (int)Math.Floor(Math.Abs(errY));

                switch (dragMode)
                {
                    // Moving shifts both corners by the same step, so the size of the selection
                    // stays the same.
                    case DragMode.Move:

                        Cut_tl_.X += iX;
                        Cut_tl_.Y += iY;
                        Cut_br_.X += iX;
                        Cut_br_.Y += iY;
                        break;
                    // Each resize moves only the edges that belong to the dragged corner. Any edge
                    // change that would pass the opposite edge is undone. Example: a left edge at
                    // 100, a right edge at 105 and a step of 10 give 110, which is reverted to
                    // 100.
                    case DragMode.ResizeBL:
                        switch (limitDrag)
                        {
                            // With LeftRight only the horizontal edge moves, and with TopBottom
                            // only the vertical edge. For the bottom-left corner these are the
                            // left and bottom edges.
                            case RegionCapture.LimitDrag.LeftRight:
                                Cut_tl_.X += iX;

                                if (Cut_tl_.X > Cut_br.X)
                                    Cut_tl_.X -= iX;
                                break;
                            case RegionCapture.LimitDrag.TopBottom:
                                Cut_br_.Y += iY;

                                if (Cut_br.Y < Cut_tl.Y)
                                    Cut_br_.Y -= iY;
                                break;
                            default:
                                Cut_tl_.X += iX;
                                Cut_br_.Y += iY;
                                if (Cut_tl_.X > Cut_br.X)
                                    Cut_tl_.X -= iX;
                                if (Cut_br.Y < Cut_tl.Y)
                                    Cut_br_.Y -= iY;
                                break;
                        }
                        break;
                    // For the bottom-right corner the right and bottom edges move, each checked
                    // against the opposite corner.
                    case DragMode.ResizeBR:
                        switch (limitDrag)
                        {
                            case RegionCapture.LimitDrag.LeftRight:
                                Cut_br_.X += iX;

                                if (Cut_br_.X < Cut_tl_.X)
                                    Cut_br_.X -= iX;
                                break;
                            case RegionCapture.LimitDrag.TopBottom:
                                Cut_br_.Y += iY;

                                if (Cut_br.Y < Cut_tl.Y)
                                    Cut_br_.Y -= iY;
                                break;
                            default:
                                Cut_br_.X += iX;
                                Cut_br_.Y += iY;
                                if (Cut_br_.X < Cut_tl_.X)
                                    Cut_br_.X -= iX;
                                if (Cut_br.Y < Cut_tl.Y)
                                    Cut_br_.Y -= iY;
                                break;
                        }
                        break;
                    // For the top-left corner the left and top edges move, so the top-left must
                    // stay at or above and left of the bottom-right.
                    case DragMode.ResizeTL:
                        switch (limitDrag)
                        {
                            case RegionCapture.LimitDrag.LeftRight:
                                Cut_tl_.X += iX;

                                if (Cut_tl_.X > Cut_br.X)
                                    Cut_tl_.X -= iX;
                                break;
                            case RegionCapture.LimitDrag.TopBottom:
                                Cut_tl_.Y += iY;

                                if (Cut_tl_.Y > Cut_br.Y)
                                    Cut_tl_.Y -= iY;
                                break;
                            default:
                                Cut_tl_.X += iX;
                                Cut_tl_.Y += iY;
                                if (Cut_tl_.X > Cut_br.X)
                                    Cut_tl_.X -= iX;
                                if (Cut_tl_.Y > Cut_br.Y)
                                    Cut_tl_.Y -= iY;
                                break;
                        }
                        break;
                    // For the top-right corner the right edge and the top edge move.
                    case DragMode.ResizeTR:
                        switch (limitDrag)
                        {
                            case RegionCapture.LimitDrag.LeftRight:
                                Cut_br_.X += iX;

                                if (Cut_br_.X < Cut_tl_.X)
                                    Cut_br_.X -= iX;
                                break;
                            case RegionCapture.LimitDrag.TopBottom:
                                Cut_tl_.Y += iY;

                                if (Cut_tl_.Y > Cut_br.Y)
                                    Cut_tl_.Y -= iY;
                                break;
                            default:
                                Cut_br_.X += iX;
                                Cut_tl_.Y += iY;
                                if (Cut_br_.X < Cut_tl_.X)
                                    Cut_br_.X -= iX;
                                if (Cut_tl_.Y > Cut_br.Y)
                                    Cut_tl_.Y -= iY;
                                break;
                        }
                        break;
                }

                // The preview is redrawn before boxEdit is moved to follow the new corners.
                UpdatePreview(false, false, false, false);

                // The left edge is clamped so the box fits the window width, then offset by 10.
                // Example: Cut_tl.X 1800, Width 1920 and a box 300 wide give min(1800, 1620) + 10
                // = 1630.
                boxEdit.SetLeft(Math.Min(Cut_tl.X, Width - boxEdit.ActualWidth) + 10);
                // The box sits just below the bottom edge, but never lower than 35 above its own
                // height from the window bottom.
                boxEdit.SetTop(Math.Min(Cut_br.Y + 10, Height - boxEdit.ActualHeight - 35) - 8);
            }
        }
        /// <summary>
        /// Repositions the floating toolbars for the current State. boxEdit is hidden while it
        /// moves and shown again afterwards. boxDims is placed last, in every state.
        /// </summary>
        void UpdateBoxes()
        {
            switch (State)
            {
                case RegionRecordState.Ready:
                    {
                        boxEdit.Visibility = Visibility.Hidden;
                        boxEdit.SetLeft(Math.Min(Cut_tl.X, Width - boxEdit.ActualWidth) + 10);

                        boxEdit.SetTop(Math.Min(Cut_br.Y + 10, Height - boxEdit.ActualHeight - 35) - 8);
                        boxEdit.Visibility = Visibility.Visible;
                        break;
                    }
                case RegionRecordState.Intermediate:
                    {
                        boxEdit.Visibility = Visibility.Hidden;
                        boxEdit.SetLeft(Math.Min(Cut_tl.X, Width - boxEdit.ActualWidth) + 10);
                        boxEdit.SetTop(Math.Min(Cut_br.Y + 10, Height - boxEdit.ActualHeight - 35) - 8);
                        boxEdit.Visibility = Visibility.Visible;
                        break;
                    }

                case RegionRecordState.Selected:
                    {
                        boxEdit.Visibility = Visibility.Hidden;
                        boxEdit.SetLeft(Math.Min(Cut_tl.X, Width - boxEdit.ActualWidth) + 10);
                        boxEdit.SetTop(Math.Min(Cut_br.Y + 10, Height - boxEdit.ActualHeight - 35) - 8);
                        boxEdit.Visibility = Visibility.Visible;
                        break;
                    }
                case RegionRecordState.Recording:
                    {
                        boxEdit.Visibility = Visibility.Hidden;
                        boxEdit.SetLeft(Math.Min(Cut_tl.X, Width - boxEdit.ActualWidth) + 10);
                        boxEdit.SetTop(Math.Min(Cut_br.Y + 10, Height - boxEdit.ActualHeight - 35) - 8);
                        boxEdit.Visibility = Visibility.Visible;
                        break;
                    }
                case RegionRecordState.Recorded:
                    {
                        boxSave.Visibility = Visibility.Hidden;
                        if (regionRecord)
                        {
                            // During a region recording the save box sits to the right of the
                            // dimensions box, about 50 above the region top, kept at least 5 from
                            // the window top. Example: Cut_tl.Y of 20 gives max(min(-30, Height -
                            // 85), 5) + 10 = 15.
                            boxSave.SetLeft(Math.Min(Cut_tl.X + boxDims.ActualWidth + 8, Width - boxSave.ActualWidth - 35));
                            boxSave.SetTop(Math.Max(Math.Min(Cut_tl.Y - 50, Height - 50 - 35), 5) + 10);
                        }
                        else if (fullScreenRecord)
                        {
                            // For full-screen recording the primary screen origin is divided into
                            // window units. Example: X 1920 at a scaling factor of 1.5 gives 1280,
                            // plus 10.
                            Rectangle normalScreenBounds = RectangleHelpers.GetPrimaryScreenBounds0Based();
                            Point screenStart = new Point(normalScreenBounds.X / scalingFactor,
                                normalScreenBounds.Y / scalingFactor);
                            boxSave.SetLeft(Math.Min(screenStart.X, Width) + 10);
                            boxSave.SetTop(Math.Max(Math.Min(screenStart.Y - 50,
                                Height - 50 - 35), 5) +
                                           10);
                        }
                        else
                        {
                            // With neither mode flag set, the save box is placed just inside the
                            // top-left corner of the region.
                            boxSave.SetLeft(Math.Min(Cut_tl.X, Width) + 10);
                            boxSave.SetTop(Cut_tl.Y + 10);
                        }

                        boxSave.Visibility = Visibility.Visible;

                        break;
                    }
                case RegionRecordState.Save:
                    break;
                case RegionRecordState.Share:
                    break;
            }

            // The dimensions box sits above the top-left corner, kept within the window width, at
            // least 5 from the top and 35 clear of the bottom.
            boxDims.SetLeft(Math.Min(Cut_tl.X, Width - boxDims.ActualWidth));
            boxDims.SetTop(Math.Max(Math.Min(Cut_tl.Y - boxDims.ActualHeight - 5, Height - boxDims.ActualHeight - 35),
                5));
        }
        /// <summary>
        /// Handles the end of a left click or drag according to State. The first call after the
        /// window opens only sets initialized.
        /// </summary>
        private void LMBUp(RoutedEventArgs e)
        {
            if (initialized)
            {
                if (State == RegionRecordState.Intermediate && showResizeButtons)
                {
                    // A selection is accepted only when its diagonal is longer than 25 units.
                    // Example: 20 by 15 gives exactly 25, which is reverted as too small.
                    if ((Cut_br - Cut_tl).Length > 25)
                    {
                        selectionMade = true;
                        // State moves to the next RegionRecordState value after Intermediate.
                        State++;
                        if (e != null)
                        {
                            e.Handled = true;
                        }
                        // Clearing the background removes the overlay now that a region is chosen.
                        Background = null;
                        boxEdit.SetLeft(Math.Min(Cut_tl.X, Width - boxEdit.ActualWidth) + 10);

                        boxEdit.SetTop(Math.Min(Cut_br.Y + 10, Height - boxEdit.ActualHeight - 35) - 8);
                        boxEdit.Visibility = Visibility.Visible;
                        dimsSeperator.Visibility = Visibility.Visible;
                        checkShowCursor.Visibility = Visibility.Visible;
                        Mouse.OverrideCursor = null;

                        UpdatePreview(false, false, false, false);

                        // Auto the record upon selection if that setting is enabled.
                        if (AppConfig.auto_record && State != RegionRecordState.Recording && State != RegionRecordState.Paused)
                        {
                            // Raising Click on the record button runs the same path as a user
                            // pressing it.
                            this.btnRecord.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                        }
                    }
                    else
                    {
                        Revert(false);
                    }
                }

                else if (State == RegionRecordState.Selected)
                {
                    // While a selection exists, a mouse-up either ends a drag or is passed on to
                    // LMBPlaceFinish.
                    if (isDrag)
                    {
                        DragStop(null, e);
                    }
                    else
                    {
                        LMBPlaceFinish(e);
                    }
                }
                else if (State == RegionRecordState.Recorded
                         || State == RegionRecordState.Recording
                         || State == RegionRecordState.Paused
                         || State == RegionRecordState.Ready)
                {
                    LMBPlaceFinish(e);
                }
            }
            initialized = true;
        }
        /// <summary>
        /// Right-click closes the window in Ready and calls Revert in the other listed states.
        /// Events already handled elsewhere are ignored.
        /// </summary>
        private void RC_MouseRightUp(object sender, RoutedEventArgs e)
        {
            if (!e.Handled)
            {
                if (State == RegionRecordState.Ready)
                {
                    Mouse.OverrideCursor = null;
                    Close();
                }
                else if (State == RegionRecordState.Intermediate)
                {

                    e.Handled = true;
                    Mouse.OverrideCursor = null;
                    Revert(false);
                }
                else if (State == RegionRecordState.Selected)
                {
                    e.Handled = true;
                    Mouse.OverrideCursor = null;
                    Revert(false);
                }

                else if (State == RegionRecordState.Recording)
                {
                    e.Handled = true;
                    Mouse.OverrideCursor = null;
                    Revert(false);
                }
                else if (State == RegionRecordState.Recorded)
                {
                    e.Handled = true;
                    Mouse.OverrideCursor = null;
                    Revert(false);
                }
                else if (State == RegionRecordState.Paused)
                {
                    e.Handled = true;
                    Mouse.OverrideCursor = null;
                    Revert(false);
                }

            }
        }

        /// <summary>
        /// For each of the three annotation kinds, both the full-size image (Full) and the shape
        /// itself are disposed. Other canvas children are skipped, and nothing is removed from the
        /// canvas.
        /// </summary>
        public void DisposeShapes()
        {
            foreach (var child in cvsMain.Children)
            {
                if (child is ShapeWrapper)
                {
                    (child as ShapeWrapper).Full?.Dispose();
                    (child as ShapeWrapper).Dispose();
                }
                else if (child is ArrowShape)
                {
                    (child as ArrowShape).Full?.Dispose();
                    (child as ArrowShape).Dispose();
                }
                else if (child is FreehandShape)
                {
                    (child as FreehandShape).Full?.Dispose();
                    (child as FreehandShape).Dispose();
                }
            }
        }
        /// <summary>
        /// Escape follows the same rules as right-click, except that Paused is not among the states
        /// listed here and the cursor override is left unchanged.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && !e.Handled)
            {
                if (State == RegionRecordState.Ready)
                {
                    Close();
                }
                else if (State == RegionRecordState.Intermediate)
                {

                    e.Handled = true;
                    Revert(false);
                }
                else if (State == RegionRecordState.Selected)
                {
                    e.Handled = true;
                    Revert(false);
                }

                else if (State == RegionRecordState.Recording)
                {
                    e.Handled = true;
                    Revert(false);
                }
                else if (State == RegionRecordState.Recorded)
                {
                    e.Handled = true;
                    Revert(false);
                }
            }
        }
        /// <summary>
        /// Converts a window point into coordinates measured from the virtual screen's top-left
        /// corner, divided by scalingFactor.
        /// </summary>
        public Point PointToScreenCorrected(Point point)
        {
            var corrected = PointToScreen(point);
            // VirtualScreen.Left is negative when a monitor lies left of the primary one. Example:
            // device X 500 with Left -1920 gives 2420, which becomes 1936 at a scaling factor of
            // 1.25.
            corrected.X = corrected.X - System.Windows.Forms.SystemInformation.VirtualScreen.Left;
            corrected.Y = corrected.Y - System.Windows.Forms.SystemInformation.VirtualScreen.Top;
            //correct for dpi
            corrected.X = corrected.X / scalingFactor;
            corrected.Y = corrected.Y / scalingFactor;

            return corrected;
        }
    }
}
