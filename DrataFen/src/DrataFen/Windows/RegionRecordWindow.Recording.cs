/*
 * Drives the region-capture overlay from selection through recording. Mouse moves set the cursor,
 * snap the region to the window under the pointer, or move and size the selection. The record,
 * pause and restart buttons switch State between Selected, Recording and Paused. StartRecording
 * hides the setup controls and runs the optional countdown in AwaitCountDown; it builds the
 * ScreenRecorder through ReadyRecord when none exists and starts it on a worker task, and a later
 * call resumes it after a pause. PauseRecording and StartRecording share timer, waitTimer,
 * firstTime and secondTime to append recorded spans to trimmingTimeStamps, which btnRestart_Click
 * clears along with the recorder, while ClickBubble draws a brief expanding circle at the cursor
 * during recording.
 */
using DrataFen.Capture;
using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.FFmpeg;
using DrataFen.Helpers;
using DrataFen.Models;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Color = System.Windows.Media.Color;
using Cursors = System.Windows.Input.Cursors;
using DataObject = System.Windows.DataObject;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Screen = System.Windows.Forms.Screen;
using SystemInformation = System.Windows.Forms.SystemInformation;


namespace DrataFen.Windows
{
    /// <summary>
    /// Interaction logic for RegionRecordWindow.xaml
    /// </summary>
    public partial class RegionRecordWindow : Window, IDisposable
    {
        #region private events

        /// <summary>
        /// Works in two stages: it first picks a cursor, and then, unless the event is already
        /// handled, it does one of four things: window highlighting, setting the second corner,
        /// dragging the region, or PlaceMoveMouse.
        /// </summary>
        private void RC_MouseMove(object sender, MouseEventArgs e)
        {
            // Edge cursors apply only when no box or arrow tool is active and recording has not
            // started, paused or finished, with the pointer directly over the selection and the
            // resize handles shown.
            if(ShapeProvider == null && ArrowShapeProvider == null && State != RegionRecordState.Recording && State != RegionRecordState.Paused && State != RegionRecordState.Recorded && clickableRect.IsMouseDirectlyOver && showResizeButtons)
            {
                Point reactangularMousePos = PointToScreenCorrected(Mouse.GetPosition(this));
                // Both edges are tested with a tolerance of 20 passed to CloseEnoughForMe. Top and
                // bottom are tested first, so near a corner the vertical-resize cursor wins over
                // the horizontal one.
                if (CloseEnoughForMe(reactangularMousePos.Y, Cut_tl.Y, 20) || CloseEnoughForMe(reactangularMousePos.Y, Cut_br.Y, 20))
                {
                    this.Cursor = Cursors.SizeNS;
                }
                else if (CloseEnoughForMe(reactangularMousePos.X, Cut_tl.X, 20) || CloseEnoughForMe(reactangularMousePos.X, Cut_br.X, 20))
                {
                    this.Cursor = Cursors.SizeWE;
                }
                else if (btnFreeHand.Foreground != highlightBrush)
                {
                    this.Cursor = Cursors.SizeAll;
                }
            }
            else if (resizeTR.IsMouseDirectlyOver || resizeBL.IsMouseDirectlyOver)
            {
                this.Cursor = Cursors.SizeNESW;
            }
            else if (resizeTL.IsMouseDirectlyOver || resizeBR.IsMouseDirectlyOver)
            {
                this.Cursor = Cursors.SizeNWSE;
            }
            else if(this.Cursor != Cursors.Hand)
            {
                this.Cursor = Cursors.Arrow;
            }
            
            // A handler that already marked the event handled skips all the selection logic below,
            // though the cursor chosen above still applies.
            if (!e.Handled)
            {
                // Before any region is chosen, the selection snaps to the window under the
                // pointer, but only once rectSet has been filled and window highlighting is turned
                // on in the config.
                if (State == RegionRecordState.Initial_Load && rectSet != null && showResizeButtons) //highlight windows
                {
                    if (AppConfig.cap_window_highlight)
                    {
                        try
                        {
                            // The screen point is truncated to int and compared directly against
                            // each entry's System.Drawing rectangle.
                            Point mousePoint = this.PointToScreen(Mouse.GetPosition(this));

                            // Among visible, non-minimized, non-cloaked windows containing the
                            // pointer, the smallest by area wins. A 400x300 dialog (120000) is
                            // picked over a 1920x1080 window behind it (2073600). First throws
                            // InvalidOperationException when nothing contains the pointer.
                            SimpleWindowInfo selectedWindow = rectSet
                                                                .Where(i => i.WindowInfo.IsVisible && !i.WindowInfo.IsMinimized && !i.WindowInfo.IsCloaked)
                                                                .Where(i => i.Rectangle.Contains(new System.Drawing.Point((int)mousePoint.X, (int)mousePoint.Y)))
                                                                .OrderBy(i => i.Rectangle.Width * i.Rectangle.Height)
                                                                .First();

                            // Convert the window rectangle back to coordinates relative to the
                            // virtual screen origin, in the WPF units that Cut_tl and Cut_br use.
                            Cut_tl = new Point((selectedWindow.Rectangle.X - SystemInformation.VirtualScreen.Left) / scalingFactor, (selectedWindow.Rectangle.Y - SystemInformation.VirtualScreen.Top) / scalingFactor);
                            // Example: a window at X=200 with width 800, VirtualScreen.Left=-1920
                            // and scalingFactor 1.5 gives Cut_tl.X=(200+1920)/1.5≈1413.3 and
                            // Cut_br.X=(1000+1920)/1.5≈1946.7.
                            Cut_br = new Point((selectedWindow.Rectangle.X + selectedWindow.Rectangle.Width - SystemInformation.VirtualScreen.Left) / scalingFactor, (selectedWindow.Rectangle.Y + selectedWindow.Rectangle.Height - SystemInformation.VirtualScreen.Top) / scalingFactor);

                            UpdatePreview(false, false, false, false);
                        }
                        catch (InvalidOperationException)
                        {
                            // No window under the pointer is treated as a normal case: the busy
                            // indicator is hidden and the previous Cut_tl and Cut_br stay as they
                            // were.
                            RadBusyIndicator.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else if(State == RegionRecordState.Intermediate && showResizeButtons)
                {
                    // In the Intermediate state the move drags out the opposite corner through
                    // setP2. Marking the event handled keeps later handlers from acting on the
                    // same move.
                    e.Handled = true;
                    setP2();
                }
                else if (isDrag && showResizeButtons)
                {
                    // The dimension boxes' change handlers are detached around DragMove, so text
                    // changes made during the move do not run xDim_TextChanged or
                    // yDim_TextChanged. They are attached again straight after.
                    xDim.TextChanged -= xDim_TextChanged;
                    yDim.TextChanged -= yDim_TextChanged;
                    DragMove(sender, e);
                    xDim.TextChanged += xDim_TextChanged;
                    yDim.TextChanged += yDim_TextChanged;
                }
                else
                {
                    // Moves that match none of the cases above go to PlaceMoveMouse.
                    PlaceMoveMouse(e);
                }
            }
        }

        
        
        /// <summary>
        /// Revert reuses the right-button-up handler and passes the click's arguments on as its
        /// event data.
        /// </summary>
        private void BtnRevert_Click(object sender, RoutedEventArgs e)
        {
            RC_MouseRightUp(sender, e);
        }
        
        /// <summary>
        /// Builds the ScreenRecorder sr from the current selection and settings. StartRecording
        /// calls it only when sr is null, so one recorder lasts across pauses and is rebuilt only
        /// after Restart sets sr to null.
        /// </summary>
        private void ReadyRecord()
        {
            bool isGif = false;

            // For any output type other than GIF, the window's fps field is used unchanged.
            int recordFps = fps;
            if (AppConfig.output_type == OutputType.Gif)
            {
                recordFps = 15;    //Gif only supports 100 1/100ths of a second
            }

            // Since isGif is set to true here, the quality passed below is
            // RecordingQualityOption.Normal whatever was picked in the quality box.
            isGif = true;   //IT ALWAYS MAKES GIF FIRST

            rect.Stroke = Brushes.Green;
            // Cut_tl is in WPF units relative to the overlay. Multiplying by scalingFactor turns
            // it into pixels, and the screen-bounds origin added below places it on the desktop:
            // Cut_tl.X 100 at 1.5 gives 150, plus a bounds X of -1920 gives -1770.
            double x = (Cut_tl.X * scalingFactor);
            double y = (Cut_tl.Y * scalingFactor);
            
            var boundsOfscreen = RectangleHelpers.GetScreenBounds();//Gives Graphics position relative to Desktop bounds

            x = boundsOfscreen.X + x;
            y = boundsOfscreen.Y + y;

            // Percent settings become factors rounded to two decimals: 75 gives 0.75, and 33.333
            // gives 0.33.
            var audioVolume = decimal.Round((decimal)AppConfig.output_audio_volume / 100, 2);
            var inputAudioVolume = decimal.Round((decimal)AppConfig.input_audio_volume / 100, 2);

            // The output path always ends in .mp4 under the temp folder, named by
            // CaptureTasks.getCaptureNameStamp, whatever output type is configured.
            ScreencastOptions options = new ScreencastOptions
            {
                FFmpeg = FFMpegManager.GetFFmpegOptions(),
                OutputPath = Path.GetTempPath() + CaptureTasks.getCaptureNameStamp() + ".mp4",
                FPS = recordFps,
                IsRecording = true,
                RecordingQualityOption = isGif ? RecordingQualityOption.Normal : this.recordingQualityOption,
                RecordAudio = recordAudio,
                RecordInput = recordInputAudio,
                RecordInputDevice = AppConfig.audio_input_device,
                RecordAudioVolume = audioVolume,
                InputAudioVolume = inputAudioVolume,
                ScaleRecording = scaleRecording,
                ScaleRecordingX = recordingScaleX,
                ScaleRecordingY = recordingScaleY,
                CaptureArea = new Rectangle(
                        (int)x + 5,
                        (int)y + 5,
                        (int)((rect.Width - 10) * scalingFactor) / 2 * 2,
                        (int)((rect.Height - 10) * scalingFactor) / 2 * 2)
            };
            // The capture area starts 5 pixels in from the region's corner and is 10 WPF units
            // smaller than rect in each direction. Each size is then rounded down to an even
            // number: a width of 301 at scalingFactor 1.25 gives 291*1.25=363.75, which truncates
            // to 363 and then becomes 362.
            sr = new ScreenRecorder(ScreenRecordOutput.FFmpeg, options, new Screenshot(), options.CaptureArea);
        }

        /// <summary>
        /// Returns false if the state went back to Selected during the countdown, which happens
        /// when Restart is pressed, or the window was closed. A rec_delay of 0 skips the loop and
        /// returns true at once.
        /// </summary>
        private async Task<bool> AwaitCountDown()
        {
            // The delay controls are dimmed and made unclickable here and are restored only when
            // the loop finishes. An aborted countdown leaves them, and the countdown text, for
            // btnRestart_Click to restore.
            recordDelayStack.IsHitTestVisible = false;
            recordDelayStack.Opacity = 0.6;
            countDownText.Visibility = Visibility.Visible;
            Rectangle currentScreenBounds;
            // For full-screen recording the countdown covers the primary screen, placed at its
            // zero-based bounds and converted from pixels to WPF units. Otherwise it covers the
            // selected rectangle at Cut_tl.
            if (fullScreenRecord)
            {
                currentScreenBounds = RectangleHelpers.GetPrimaryScreenBounds0Based();
                Point p = new Point(currentScreenBounds.X / scalingFactor, currentScreenBounds.Y / scalingFactor);
                countDownText.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / scalingFactor;
                countDownText.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / scalingFactor;
                System.Windows.Controls.Canvas.SetLeft(countDownText, p.X);
                System.Windows.Controls.Canvas.SetTop(countDownText, p.Y);
            }
            else
            {
                countDownText.Width = rect.Width;
                countDownText.Height = rect.Height;
                System.Windows.Controls.Canvas.SetLeft(countDownText, Cut_tl.X);
                System.Windows.Controls.Canvas.SetTop(countDownText, Cut_tl.Y);
            }
            // A delay of 3 shows 3, 2 and 1 for one second each. State and closed are checked
            // before each number, so a restart during the last second is caught only by the
            // caller's check after this returns.
            var delay = (int)AppConfig.rec_delay;
            for (var i = delay; i > 0; i--)
            {
                if (State == RegionRecordState.Selected || closed) return false;
                countDownText.Content = i.ToString();
                await Task.Delay(1000);
            }

            countDownText.Visibility = Visibility.Collapsed;
            recordDelayStack.IsHitTestVisible = true;
            recordDelayStack.Opacity = 1;
            return true;
        }
        private bool toolbarshidden = false;
        public bool ToolbarsHidden
        {
            get { return toolbarshidden; }
            set
            {
                if (value)
                {
                    toolbarshidden = value;
                    boxDims.Visibility = Visibility.Visible;
                    boxEdit.Visibility = Visibility.Visible;
                }
                else
                {
                    toolbarshidden = value;
                    boxDims.Visibility = Visibility.Visible;
                    boxEdit.Visibility = Visibility.Visible;
                }
            }
        }

        
        /// <summary>
        /// Delegates to StartRecording, which handles both a fresh start and a resume from pause.
        /// </summary>
        private async void BtnRecord_Click(object sender, RoutedEventArgs e)
        {
            StartRecording();
        }
        /// <summary>
        /// Reads the cursor's screen coordinates through the native GetCursorPos, whatever element
        /// currently has the mouse.
        /// </summary>
        public static Point GetMousePosition()
        {
            Win32Point w32Mouse = new Win32Point();
            GetCursorPos(ref w32Mouse);

            return new Point(w32Mouse.X, w32Mouse.Y);
        }
        /// <summary>
        /// Draws a brief expanding circle at the cursor while recording. The left button draws an
        /// outline only, and any other button adds a translucent red fill. The FindName check
        /// allows one bubble at a time, so clicks made while one is still animating draw nothing.
        /// </summary>
        private void ClickBubble(System.Windows.Forms.MouseButtons mouseButtons = System.Windows.Forms.MouseButtons.Left)
        {
            if (State == RegionRecordState.Recording  && this.FindName("MyEllipseGeometry") == null)
            {

                Point mouse = GetMousePosition();
                // The pixel position, taken from the virtual screen's origin, is divided by
                // scalingFactor to give canvas units.
                mouse.X = (mouse.X - SystemInformation.VirtualScreen.Left) / scalingFactor;
                mouse.Y = (mouse.Y - SystemInformation.VirtualScreen.Top) / scalingFactor;

                System.Windows.Shapes.Path myPath = null;

                if(mouseButtons == System.Windows.Forms.MouseButtons.Left)
                { 
                    myPath = new System.Windows.Shapes.Path();
                    myPath.Stroke = solviviabluebrush;
                    myPath.StrokeThickness = 2;
                }
                else
                {
                    myPath = new System.Windows.Shapes.Path();
                    // An alpha of 75 out of 255 makes the red fill about 29% opaque.
                    Color highlightColor = Colors.Red;
                    highlightColor.A = 75;
                    SolidColorBrush myHighlightBrush = new SolidColorBrush(highlightColor);
                    myPath.Fill = myHighlightBrush;
                    myPath.Stroke = solviviabluebrush;
                    myPath.StrokeThickness = 2;
                }
                EllipseGeometry myEllipseGeometry = new EllipseGeometry();
                myEllipseGeometry.Center = mouse;
                myEllipseGeometry.RadiusX = 5;
                myEllipseGeometry.RadiusY = 5;

                // The storyboard finds the geometry by name, so the geometry is registered in the
                // window's name scope. If registering throws, the old registration is removed and
                // the new geometry registered in its place.
                try
                {
                    this.RegisterName("MyEllipseGeometry", myEllipseGeometry);
                }
                catch (Exception)
                {
                    this.UnregisterName("MyEllipseGeometry");
                    this.RegisterName("MyEllipseGeometry", myEllipseGeometry);
                }



                myPath.Data = myEllipseGeometry;
                // Inserted first, so that undo, which takes the last child, never meets a bubble.
                cvsMain.Children.Insert(0, myPath);

                ParallelTimeline myParallelTimeline = new ParallelTimeline();
                DoubleAnimation myDoubleAnimation1 = new DoubleAnimation();
                myDoubleAnimation1.To = 40;
                DoubleAnimation myDoubleAnimation2 = new DoubleAnimation();
                myDoubleAnimation2.To = 40;
                myParallelTimeline.Children.Add(myDoubleAnimation1);
                myParallelTimeline.Children.Add(myDoubleAnimation2);
                // Setting the target name on the parallel timeline lets both child animations
                // inherit it, and each one animates its own radius property.
                Storyboard.SetTargetName(myParallelTimeline, "MyEllipseGeometry");
                Storyboard.SetTargetProperty(myDoubleAnimation1, new PropertyPath(EllipseGeometry.RadiusXProperty));
                Storyboard.SetTargetProperty(myDoubleAnimation2,
                    new PropertyPath(EllipseGeometry.RadiusYProperty)
                );

                Storyboard myStoryboard = new Storyboard();
                myStoryboard.Children.Add(myParallelTimeline);
                // The radius grows from 5 to 40 on both axes. With the default one-second duration
                // and SpeedRatio 3, the growth lasts about a third of a second.
                myStoryboard.SpeedRatio = 3;

                // The storyboard begins once the path has loaded into the canvas, and the named
                // geometry is resolved from there. If Begin throws, the error is swallowed,
                // Completed never fires, and the path and its registered name remain.
                myPath.Loaded += delegate (object sender, System.Windows.RoutedEventArgs args)
                {
                    try
                    {
                        myStoryboard.Begin(myPath);
                    }
                    catch (Exception)
                    {
                    }
                };

                // When finished, the geometry is cleared, the path removed and the name released,
                // so the next click can create a new bubble.
                myStoryboard.Completed += (s, e) =>
                {
                    myPath.Data = null;
                    cvsMain.Children.Remove(myPath);
                    try
                    {

                        this.UnregisterName("MyEllipseGeometry");
                    }
                    catch { }
                };
            }
        }

        /// <summary>
        /// Handles a first start when State is Selected and a resume when it is Paused. In any
        /// other state, only the opening control changes run.
        /// </summary>
        public async void StartRecording()
        {
            btncancelgoback.Visibility = Visibility.Collapsed;

            boxDims.Opacity = 0;
            ToolbarsHidden = true; //may as well always run it now.

            recordingType.IsHitTestVisible = false;
            btnEditRecordHotKey.IsHitTestVisible = false;
            btnEditStopRecordHotKey.IsHitTestVisible = false;

            btnPauseRecordingHotKey.IsHitTestVisible = false;
            btnShowHideToolsHotKey.IsHitTestVisible = false;

            if (State == RegionRecordState.Selected)
            {
                // The clickable overlay stays in place while a shape, arrow or free-hand tool is
                // active, and is hidden otherwise.
                if (ShapeProvider == null && ArrowShapeProvider == null && FreeHandShapeProvider == null)
                {
                    clickableRect.Visibility = Visibility.Collapsed;
                }
                SetRecordingIcon();
                recordingQuality.Visibility = Visibility.Collapsed;
                checkScaleOutPut.Visibility = Visibility.Collapsed;
                outputRes.Visibility = Visibility.Collapsed;
                btnWithAudio.Visibility = Visibility.Collapsed;
                checkRecordAudio.Visibility = Visibility.Collapsed;
                recordingQualityText.Visibility = Visibility.Collapsed;
                scaleOutputText.Visibility = Visibility.Collapsed;
                recordingType.Visibility = Visibility.Collapsed;
                outputTypeText.Visibility = Visibility.Collapsed;
                dimsSeperator2.Visibility = Visibility.Collapsed;

                // Settings are read from the controls before recording starts. The quality box's
                // index is cast straight to RecordingQualityOption, so its item order must match
                // the enum. Convert.ToInt32 rounds halves to even: 720.5 gives 720 and 721.5 gives
                // 722.
                scaleRecording = checkScaleOutPut.IsChecked.Value;
                recordingQualityOption = (RecordingQualityOption)recordingQuality.SelectedIndex;
                recordingScaleX = Convert.ToInt32(scaleX.Value);
                recordingScaleY = Convert.ToInt32(scaleY.Value);

                recordingType.IsHitTestVisible = false;
                resizeBL.Visibility = Visibility.Collapsed;
                resizeTL.Visibility = Visibility.Collapsed;
                resizeBR.Visibility = Visibility.Collapsed;
                resizeTR.Visibility = Visibility.Collapsed;
                xDim.Visibility = Visibility.Collapsed;
                yDim.Visibility = Visibility.Collapsed;
                dimsSeperator.Visibility = Visibility.Collapsed;
                xText.Visibility = Visibility.Collapsed;
                checkShowDrawingOptions.Margin = new Thickness(7, 0, 7, 0);

                boxSave.Visibility = Visibility.Hidden;

                // withCursor is read before the checkbox is hidden and is captured by the worker
                // task below.
                bool withCursor = checkShowCursor.IsChecked.Value;
                checkShowCursor.Visibility = Visibility.Collapsed;
                dimsSeperator.Visibility = Visibility.Collapsed;

                // State becomes Recording before the countdown, so a second call during it matches
                // neither branch. It also lets the check below detect a switch back to Selected
                // made by Restart.
                State = RegionRecordState.Recording;

                if (AppConfig.rec_delay != 0)
                {
                    await AwaitCountDown();
                }

                // Restart was pressed or the window closed during the countdown, so recording
                // must not start.
                if (State == RegionRecordState.Selected || closed) return;

                // An existing recorder is reused. After Restart, sr is null and a new recorder is
                // built for the current region.
                if (sr is null)
                {
                    ReadyRecord();
                }

                rect.Stroke = Brushes.Red;


                recordDelayStack.Visibility = Visibility.Collapsed;
                RecordingDuration = new TimeSpan();
                // The stop, restart and timer controls are shown only while btnShowHideToolsHotKey
                // is visible.
                if (btnShowHideToolsHotKey.Visibility == Visibility.Visible)
                {
                    btnStop.Visibility = Visibility.Visible;
                    btnEditStopRecordHotKey.Visibility = Visibility.Visible;
                    RecordTimer.Visibility = Visibility.Visible;
                    recordTimerDuration.Visibility = Visibility.Visible;
                    btnRestart.Visibility = Visibility.Visible;
                }
                recordingTimer.Interval = 1000d;
                recordingTimer.Start();

                btnRecord.Foreground = Brushes.Red;
                btnPause.Opacity = 1;
                btnStop.Opacity = 1;
                btnPause.IsHitTestVisible = true;
                btnStop.IsHitTestVisible = true;

                // timer measures the current segment for PauseRecording, so it runs only when
                // pausing is allowed.
                if (AppConfig.allow_stop_start_recording)
                {
                    timer.Start();
                    if (btnShowHideToolsHotKey.Visibility == Visibility.Visible)
                    {
                        btnPause.Visibility = Visibility.Visible;
                        btnPauseRecordingHotKey.Visibility = Visibility.Visible;
                    }
                }
                // The recorder starts on a pool thread so the UI stays responsive, and execution
                // returns here only once sr.StartRecording has returned.
                await Task.Run(() => { sr.StartRecording(withCursor); });
            }
            else if (State == RegionRecordState.Paused)
            {
                if (ShapeProvider == null && ArrowShapeProvider == null && FreeHandShapeProvider == null)
                {
                    clickableRect.Visibility = Visibility.Collapsed;
                }
                boxSave.Visibility = Visibility.Hidden;

                // On resume the countdown runs before waitTimer stops, so the countdown seconds
                // count as paused time.
                if (AppConfig.rec_delay != 0)
                {
                    await AwaitCountDown();
                }

                if (State == RegionRecordState.Selected || closed) return;

                waitTimer.Stop();

                rect.Stroke = Brushes.Red;

                // The next segment starts at the previous end plus the pause. Recording 10 s then
                // pausing 4 s gives the pair (0, 10) and a new firstTime of 14, so pausing after 6
                // more seconds adds (14, 20).
                firstTime = (secondTime + waitTimer.Elapsed);
                timer.Restart();
                recordingTimer.Start();

                recordDelayStack.Visibility = Visibility.Collapsed;
                btnRecord.Foreground = Brushes.Red;
                boxSave.Visibility = Visibility.Collapsed;
                State = RegionRecordState.Recording;
                if (btnShowHideToolsHotKey.Visibility == Visibility.Visible 
                    && AppConfig.allow_stop_start_recording)
                {
                    btnPause.Visibility = Visibility.Visible;
                    btnPauseRecordingHotKey.Visibility = Visibility.Visible;
                }
                btnRecord.Content = "\xf111";

                // btnTeams is shown only when TeamsClientApplication is authenticated and
                // CheckForInternetConnection succeeds. Without a connection, the authenticated
                // flag and App.TeamsUser are cleared and the main screen's status is refreshed.
                if (App.TeamsClientApplication.Authenticated && Helpers.Helpers.CheckForInternetConnection())
                {
                    btnTeams.Visibility = Visibility.Visible;
                }
                else if (App.TeamsClientApplication.Authenticated)
                {
                    App.TeamsClientApplication.Authenticated = false;
                    App.TeamsUser = null;
                    App.MainScreen.SetTeamsStatus();
                }

                await Task.Run(() => { sr.ResumeRecording(); });
            
            }
        }

        private async void btnPause_Click(object sender, RoutedEventArgs e)
        {
            PauseRecording();
        }
        /// <summary>
        /// Ends the current segment. The time since it began, read from timer, is added to
        /// firstTime to give secondTime, and the pair is appended to trimmingTimeStamps. waitTimer
        /// then measures the pause for the resume branch of StartRecording.
        /// </summary>
        public async void PauseRecording()
        {
            // Without allow_stop_start_recording the segment timer does not run, so a pause (by its
            // hotkey) would cut away all that was recorded before it.
            if (State != RegionRecordState.Recording || sr == null || !AppConfig.allow_stop_start_recording) return;
            btncancelgoback.Visibility = Visibility.Collapsed;
            checkRecordAudio.Visibility = Visibility.Collapsed;
            checkRecordInputAudio.Visibility = Visibility.Collapsed;
            audioInputs.Visibility = Visibility.Collapsed;
            slInputVolume.Visibility = Visibility.Collapsed;
            lblInputVolume.Visibility = Visibility.Collapsed;
            dimsSeperatorAudioInput.Visibility = Visibility.Collapsed;
            btnWithInputAudio.Visibility = Visibility.Collapsed;
            btnWithAudio.Visibility = Visibility.Collapsed;
            slOutputVolume.Visibility = Visibility.Collapsed;
            lblOutputVolume.Visibility = Visibility.Collapsed;
            audioSeperator.Visibility = Visibility.Collapsed;

            btnPauseRecordingHotKey.Visibility = Visibility.Collapsed;
            // While paused, the hotkey buttons become clickable again and the dimension box
            // becomes opaque again.
            btnEditRecordHotKey.IsHitTestVisible = true;
            btnEditStopRecordHotKey.IsHitTestVisible = true;

            btnPauseRecordingHotKey.IsHitTestVisible = true;
            btnShowHideToolsHotKey.IsHitTestVisible = true;
            boxDims.Opacity = 1;
            rect.Stroke = Brushes.Orange;
            btnPause.Visibility = Visibility.Collapsed;

            recordingSeconds = timer.Elapsed;
            secondTime = firstTime + recordingSeconds;
            trimmingTimeStamps.Add(new System.Tuple<TimeSpan, TimeSpan>(firstTime, secondTime));

            timer.Stop();
            waitTimer.Restart();
            recordingTimer.Stop();
            boxDims.Visibility = Visibility.Visible;
            btnRecord.Foreground = Brushes.Orange;
            State = RegionRecordState.Paused;
            // State is already Paused while the recorder pauses on a pool thread. The record
            // button's content changes only after sr.PauseRecording has returned.
            await Task.Run(() => { sr.PauseRecording(); });
            btnRecord.Content = "\xf04b";
        }

        /// <summary>
        /// Discards the current recording and puts the window back in the Selected state, with the
        /// selection, drawing and setup controls shown again, so a region can be recorded afresh.
        /// </summary>
        private void btnRestart_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the application-wide cursor override lets per-element cursors take effect
            // again.
            Mouse.OverrideCursor = null;


            btnRestart.Visibility = Visibility.Collapsed;
            // The recorder is stopped, disposed and set to null, so the next StartRecording builds
            // a new one through ReadyRecord.
            sr?.StopRecording();
            sr?.Dispose();
            sr = null;

            sep.Visibility = Visibility.Visible;
            btnShowHideToolsHotKey.Visibility = Visibility.Visible;

            // The reset button's Click event is raised here, so its handler runs as if the button
            // had been clicked.
            btnReset.RaiseEvent(new RoutedEventArgs(Button.ClickEvent)); 

            checkShowDrawingOptions.Margin = new Thickness(0, 0, 12, 0);
            sr = null;

            btncancelgoback.Visibility = Visibility.Visible;

            btnRecord.Content = "\xf111";
            // A countdown aborted by this restart leaves its text visible and the delay controls
            // dimmed; both are restored here.
            countDownText.Visibility = Visibility.Collapsed;
            clickableRect.Visibility = Visibility.Visible;
            clickableRect.IsHitTestVisible = true;
            // A running AwaitCountDown and StartRecording both check for Selected, so setting it
            // here stops a pending start or resume.
            State = RegionRecordState.Selected;
            recordTimerDuration.Visibility = Visibility.Collapsed;
            RecordTimer.Visibility = Visibility.Collapsed;
            recordDelayStack.Visibility = Visibility.Visible;
            recordDelayStack.IsEnabled = true;
            recordDelayStack.Opacity = 1;
            recordDelayStack.IsHitTestVisible = true;
            boxDims.Visibility = Visibility.Visible;
            btnReset.Visibility = Visibility.Visible;
            rect1.Visibility = Visibility.Visible;
            recordingType.Visibility = Visibility.Visible;
            dimsSeperator2.Visibility = Visibility.Collapsed;
            outputTypeText.Visibility = Visibility.Visible;
            btnUndoAll.Visibility = Visibility.Visible;
            rect2.Visibility = Visibility.Visible;
            btnStep.Visibility = Visibility.Visible;
            btnBox.Visibility = Visibility.Visible;
            btnArrow.Visibility = Visibility.Visible;
            rect3.Visibility = Visibility.Visible;
            btnText.Visibility = Visibility.Visible;
            btnTextWithArrow.Visibility = Visibility.Visible;
            rect4.Visibility = Visibility.Visible;
            btnHighlight.Visibility = Visibility.Visible;
            btnPixelate.Visibility = Visibility.Visible;
            btnBlur.Visibility = Visibility.Visible;
            btnToggleTools.Visibility = Visibility.Collapsed;
            recttoggle.Visibility = Visibility.Collapsed;
            rect5.Visibility = Visibility.Visible;
            btnFreeHand.Visibility = Visibility.Visible;
            btnDeleteFreeHand.Visibility = Visibility.Visible;
            checkShowDrawingOptions.Visibility = Visibility.Visible;
            rect.Stroke = Brushes.Green;
            btnRecord.Visibility = Visibility.Visible;
            btnEditRecordHotKey.Visibility = Visibility.Visible;
            btnRecordSeperator.Visibility = Visibility.Visible;
            btnRecord.Foreground = Brushes.White;
            btnStop.Visibility = Visibility.Collapsed;
            btnEditStopRecordHotKey.Visibility= Visibility.Collapsed;
            btnRecord.IsEnabled = true;
            btnRecord.IsHitTestVisible = true;
            btnPause.Visibility = Visibility.Collapsed;
            boxSave.Visibility = Visibility.Hidden;
            clickableRect.Visibility = Visibility.Visible;
            recordingType.IsHitTestVisible = true;
            btnStop.Visibility = Visibility.Visible;
            btnStop.Opacity = 0.5;
            btnStop.IsHitTestVisible = false;
            btnPause.Visibility = Visibility.Visible;
            btnPause.IsHitTestVisible = false;
            btnPause.Opacity = 0.5;
            toggleStack.Visibility = Visibility.Visible;
            btnEditRecordHotKey.Visibility = Visibility.Visible;
            btnEditStopRecordHotKey.Visibility = Visibility.Visible;
            btnEditStopRecordHotKey.IsHitTestVisible = true;
            btnPauseRecordingHotKey.Visibility = Visibility.Visible;
            btnPauseRecordingHotKey.IsHitTestVisible = true;
            btnFilledSquare.Visibility = Visibility.Visible;
            // Resize handles come back only when showResizeButtons is set.
            if (showResizeButtons)
            {
                resizeBL.Visibility = Visibility.Visible;
                resizeTL.Visibility = Visibility.Visible;
                resizeBR.Visibility = Visibility.Visible;
                resizeTR.Visibility = Visibility.Visible;
            }
            xDim.Visibility = Visibility.Visible;
            yDim.Visibility = Visibility.Visible;
            dimsSeperator.Visibility = Visibility.Visible;
            xText.Visibility = Visibility.Visible;
            boxSave.Visibility = Visibility.Hidden;
            checkShowCursor.Visibility = Visibility.Visible;
            dimsSeperator.Visibility = Visibility.Visible;
            // Timers, span times and trim pairs are cleared so the next recording's timestamps
            // start from zero.
            timer.Reset();
            waitTimer.Reset();
            recordingTimer.Stop();
            trimmingTimeStamps.Clear();
            firstTime = new TimeSpan(0, 0, 0, 0);
            secondTime = new TimeSpan(0, 0, 0, 0);
            // stoppedWhilePaused is cleared along with the other timing state.
            stoppedWhilePaused = false;
            SetRecordingIcon();
            dimsSeperator2.Visibility = Visibility.Visible;

            // MP4 output brings back the scaling controls and shows outputRes only when scaling is
            // checked. Other output types keep them hidden but enabled and fully opaque.
            if (recordingType.SelectedIndex == (int)OutputType.MP4)
            {
                recordingQuality.Visibility = Visibility.Visible;
                checkScaleOutPut.Visibility = Visibility.Visible;
                outputRes.Visibility = Visibility.Visible;
                recordingQuality.IsHitTestVisible = true;
                checkScaleOutPut.IsHitTestVisible = true;
                outputRes.IsHitTestVisible = true;
                recordingQuality.IsEnabled = true;
                checkScaleOutPut.IsEnabled = true;
                outputRes.IsEnabled = true;
                recordingQuality.Opacity = 1;
                checkScaleOutPut.Opacity = 1;
                outputRes.Opacity = 1;

                if(checkScaleOutPut.IsChecked.Value)
                {
                    outputRes.Visibility = Visibility.Visible;
                }
                else
                {
                    outputRes.Visibility = Visibility.Collapsed;
                }
                scaleOutputText.Visibility = Visibility.Visible;
                recordingQualityText.Visibility = Visibility.Visible;
            }
            else
            {
                recordingQuality.Visibility = Visibility.Collapsed;
                checkScaleOutPut.Visibility = Visibility.Collapsed;
                outputRes.Visibility = Visibility.Collapsed;
                scaleOutputText.Visibility = Visibility.Collapsed;
                recordingQualityText.Visibility = Visibility.Collapsed;
                recordingQuality.IsHitTestVisible = true;
                checkScaleOutPut.IsHitTestVisible = true;
                outputRes.IsHitTestVisible = true;
                recordingQuality.IsEnabled = true;
                checkScaleOutPut.IsEnabled = true;
                outputRes.IsEnabled = true;
                recordingQuality.Opacity = 1;
                checkScaleOutPut.Opacity = 1;
                outputRes.Opacity = 1;
            }

            boxDims.Opacity = 1;
            recordingQuality.Visibility = Visibility.Collapsed;
            recordingQualityText.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Delegates to StopRecording.
        /// </summary>
        private async void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            StopRecording();
        }
        #endregion


    }
}
