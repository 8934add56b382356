/*
 * Handles drawing and adjusting the capture rectangle on the overlay, switching between MP4 and
 * GIF output, showing recording timers, returning the window to its Ready state, and placing
 * annotation shapes on cvsMain. A first click stores p1 and moves State to Intermediate; setP2
 * turns the two points into the corners Cut_tl and Cut_br, and UpdatePreview lays out the
 * rectangle, its grab margin, the size label and the resize handles from them. Typing into xDim or
 * yDim moves the bottom-right corner and lays everything out again. Later clicks go through
 * LMBPlace, which asks a shape provider for a new shape, adds it to cvsMain and wires its events;
 * LMBPlaceFinish ends that drag. updateBtnRevert keeps the undo and reset buttons in step with the
 * last children of cvsMain, and btnReset relies on that to stop its undo loop.
 */
using DrataFen.Capture;
using DrataFen.Config;
using DrataFen.Drawings;
using DrataFen.Enums;
using DrataFen.Helpers;
using DrataFen.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using Image = System.Drawing.Image;
using Orientation = System.Windows.Controls.Orientation;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace DrataFen.Windows
{
    /// <summary>
    /// Interaction logic for RegionRecordWindow.xaml
    /// </summary>
	public partial class RegionRecordWindow : Window, IDisposable
    {
        /// <summary>
        /// Changes output settings only while nothing has been recorded or is recording or paused.
        /// Otherwise the selection changes but output type, filename and controls stay as they
        /// were.
        /// </summary>
        private void RecordingType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			// Any exception is swallowed here, and controls already changed before it keep their
			// new visibility.
			try { 
            if(State != RegionRecordState.Recorded && State != RegionRecordState.Recording && State != RegionRecordState.Paused)
				{ 
            SetRecordingIcon();

            // The selected index is compared with the integer value of OutputType.MP4, so the
            // combo items must follow the enum order. Any other index selects GIF.
            if(recordingType.SelectedIndex == (int)OutputType.MP4)
            {
                AppConfig.output_type = OutputType.MP4;
                btnCopy.Visibility = Visibility.Collapsed;
                additionalOptions.Visibility = Visibility.Visible;                        
                recordingQuality.Visibility = Visibility.Visible;
                checkScaleOutPut.Visibility = Visibility.Visible;
                // The output-resolution picker appears only when scaling is already turned on.
                outputRes.Visibility = scaleRecording? Visibility.Visible : Visibility.Collapsed;
                scaleOutputText.Visibility = Visibility.Visible;
                recordingQualityText.Visibility = Visibility.Visible;

                // Every ".gif" substring is replaced, so a name without that extension passes
                // through unchanged. The GIF branch swaps the other way.
                filename = filename.Replace(".gif", ".mp4");

                checkRecordAudio.Visibility = Visibility.Visible;

                btnWithAudio.Visibility = Visibility.Visible;
            }
            else
            {
                AppConfig.output_type = OutputType.Gif;

                additionalOptions.Visibility = Visibility.Collapsed;
                btnCopy.Visibility = Visibility.Visible;
                    filename = filename.Replace(".mp4", ".gif");
					recordingQuality.Visibility = Visibility.Collapsed;
                    checkScaleOutPut.Visibility = Visibility.Collapsed;
                    outputRes.Visibility = Visibility.Collapsed;
                    scaleOutputText.Visibility = Visibility.Collapsed;
                    recordingQualityText.Visibility = Visibility.Collapsed;

                    checkRecordAudio.Visibility = Visibility.Collapsed;

                    btnWithAudio.Visibility = Visibility.Collapsed;
            }
                // Whichever branch ran, these two lines leave the quality picker and its label
                // collapsed, so the Visible values set in the MP4 branch do not last.
                recordingQuality.Visibility = Visibility.Collapsed;
                recordingQualityText.Visibility = Visibility.Collapsed;
            }
            } catch (Exception)
            { }
        }

        private void RegionRecordWindow_Activated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Starts a region move or edge resize, only before recording starts and while the resize
        /// handles are enabled. The current cursor shape picks the mode.
        /// </summary>
        private void Rect_MouseLeftButtonDown(object s, MouseButtonEventArgs e)
        {
            if(!(State == RegionRecordState.Recording || State == RegionRecordState.Paused || State == RegionRecordState.Recorded) && showResizeButtons)
            {
                // Uses the same corrected conversion that setP1 and setP2 use to build the
                // corners, so c can be compared directly with Cut_tl.
                Point c = PointToScreenCorrected(Mouse.GetPosition(this));

                if(Cursor == Cursors.SizeAll) { DragStart(s, e, DragMode.Move, RegionCapture.LimitDrag.None); }
                else if(Cursor == Cursors.SizeNS)
                {
                    // A click within 20 units of the top edge drags that edge, and any other
                    // vertical-cursor click drags the bottom edge. Example: top at Y 100 and click
                    // at Y 115 gives a difference of 15, which is at most 20, so ResizeTR is used.
                    if(CloseEnoughForMe(Cut_tl.Y, c.Y, 20))
                        DragStart(s, e, DragMode.ResizeTR, RegionCapture.LimitDrag.TopBottom);
                    else
                        DragStart(s, e, DragMode.ResizeBR, RegionCapture.LimitDrag.TopBottom);
                }
                else if(Cursor == Cursors.SizeWE)
                {
                    // Same test on X: near the left edge drags with ResizeTL, otherwise the right
                    // edge is dragged through ResizeBR.
                    if(CloseEnoughForMe(Cut_tl.X, c.X, 20))
                        DragStart(s, e, DragMode.ResizeTL, RegionCapture.LimitDrag.LeftRight);
                    else
                        DragStart(s, e, DragMode.ResizeBR, RegionCapture.LimitDrag.LeftRight);
                }
            }
        }
        private static bool CloseEnoughForMe(double value1, double value2, double acceptableDifference)
        {
            // The bound is inclusive, so a difference of exactly 20 still counts as close.
            return Math.Abs(value1 - value2) <= acceptableDifference;
        }
        private void RegionRecordWindow_Deactivated(object sender, EventArgs e)
        {
        }
        private void f(object sender, EventArgs e){ }

        /// <summary>
        /// Adds a fixed second for each Elapsed event, so the shown duration matches real time only
        /// if the timer fires once a second.
        /// </summary>
        private void RecordingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RecordingDuration = RecordingDuration + TimeSpan.FromSeconds(1);

			// The Elapsed handler may run off the UI thread, so the text box is updated through
			// the dispatcher. Example: 65 accumulated seconds are shown as 00:01:05.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
			recordTimerDuration.Text = String.Format("{0:hh\\:mm\\:ss}", RecordingDuration);
			}));
			
        }
        TimeSpan RecordingDuration { get; set; }

        /// <summary>
        /// Both corners are backed by fields. The dimension handlers write Cut_br_ directly because
        /// Point is a struct, and changing Y through the property would only change a copy.
        /// </summary>
        public Point Cut_tl { get => Cut_tl_; protected set { Cut_tl_ = value; } }
        public Point Cut_br { get => Cut_br_; protected set { Cut_br_ = value; } }

        /// <summary>
        /// State decides what a click does: draw a new region, resize it, or place a shape.
        /// </summary>
        public RegionRecordState State { get; protected set; }

        /// <summary>
        /// Each call replaces t with a new 50 ms DispatcherTimer that ticks on the UI thread.
        /// StopTimer stops only whichever timer t holds at that moment.
        /// </summary>
        public void StartTimer()
        {
            RecordTimer.Visibility = Visibility.Visible;
            t = new DispatcherTimer();
            t.Interval = TimeSpan.FromMilliseconds(50);
            t.IsEnabled = true;
            t.Tick += new EventHandler(t_Tick);
            // Elapsed time is measured from this moment on each tick, not added up per tick.
            start = DateTime.Now;
            t.Start();
        }

        /// <summary>
        /// StartTimer must have run first, because t is used without a null check. The label stays
        /// visible so the last elapsed value remains on screen.
        /// </summary>
        public void StopTimer()
        {
            RecordTimer.Visibility = Visibility.Visible;
            t.Stop();
        }

        void t_Tick(object sender, EventArgs e)
        {
            // TimeSpan's default string includes fractional seconds, for example 00:00:03.1500000.
            RecordTimer.Text = Convert.ToString(DateTime.Now - start);
        }

        void setP1() { p1 = PointToScreenCorrected((Mouse.GetPosition(this))); }
        /// <summary>
        /// Taking the min and max of each axis makes Cut_tl the upper-left corner whatever the drag
        /// direction. Example: p1 (300,200) and p2 (100,50) give Cut_tl (100,50) and Cut_br
        /// (300,200).
        /// </summary>
        void setP2()
        {
            p2 = PointToScreenCorrected(Mouse.GetPosition(this));

            Cut_tl = new Point(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
            Cut_br = new Point(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
            UpdatePreview();
        }

        /// <summary>
        /// fromRevert keeps the size label hidden. unasign detaches the dimension handlers while
        /// their text is rewritten. fullScreenInit places the label from the primary screen bounds
        /// instead of the region.
        /// </summary>
        private void UpdatePreview(bool fromRevert = false, bool unasign = false,bool fullScreenInit = false,bool screenInit = false)
        {

            rect.Width = Math.Abs(Cut_br.X - Cut_tl.X);
            rect.Height = Math.Abs(Cut_br.Y - Cut_tl.Y);
            // The clickable area extends 20 units past every edge, because it is 40 larger and
            // offset by -20. Example: a 200-wide region at X 100 gives a 240-wide area at X 80.
            clickableRect.Width = rect.Width + 40;
            clickableRect.Height = rect.Height + 40;
            countDownText.Width = rect.Width;
            countDownText.Height = rect.Height;
            
            Canvas.SetLeft(countDownText, Cut_tl.X);
            Canvas.SetTop(countDownText, Cut_tl.Y);
            Canvas.SetLeft(RadBusyIndicator, Cut_tl.X);
            Canvas.SetTop(RadBusyIndicator, Cut_tl.Y);
            Canvas.SetLeft(clickableRect, Cut_tl.X - 20);
            Canvas.SetTop(clickableRect, Cut_tl.Y - 20);
            RadBusyIndicator.Visibility = Visibility.Visible;
            clickableRect.Visibility = Visibility.Visible;
            // Hidden first so the label is not shown at its old spot. It becomes visible again
            // further down unless fromRevert is set.
            boxDims.Visibility = Visibility.Hidden;
            if (fullScreenInit)
            {
                System.Drawing.Rectangle screenBounds = RectangleHelpers.GetPrimaryScreenBounds0Based();
                // Screen bounds are in pixels and are divided by scalingFactor, the same factor
                // the dimension boxes multiply by to show pixel sizes.
                System.Windows.Point corner = new System.Windows.Point((screenBounds.X) / scalingFactor, (screenBounds.Y) / scalingFactor);
                Canvas.SetLeft(boxDims, Math.Min(corner.X,this.Width) + 10);
                // The vertical spot is clamped to the range 5 through Height-85, then shifted down
                // by 10.
                Canvas.SetTop(boxDims, Math.Max(Math.Min(corner.Y - 50, this.Height - 50 - 35), 5) + 10 );
            }
            else if (!regionRecord)
            {
                // When the region is not user-drawn, the label sits 10 units inside the region's
                // top-left corner.
                Canvas.SetLeft(boxDims, Math.Min(Cut_tl.X, this.Width) + 10);
                Canvas.SetTop(boxDims,Cut_tl.Y +10);
            }
            else
            {
                // For a drawn region the label goes 5 units above the rectangle and is clamped to
                // stay inside the window. Example: Cut_tl.Y 20 with a 30-high label gives -15,
                // which is raised to 5. ActualWidth and ActualHeight come from the last layout
                // pass, so they are 0 before the label is first rendered.
                Canvas.SetLeft(boxDims, Math.Min(Cut_tl.X, this.Width - boxDims.ActualWidth));
                Canvas.SetTop(boxDims, Math.Max(Math.Min(Cut_tl.Y - boxDims.ActualHeight - 5, this.Height - boxDims.ActualHeight - 35), 5));
            }
            if (!fromRevert)
            {
                boxDims.Visibility = Visibility.Visible;
            }
            if (unasign)
            {
                // Removed so that writing the new sizes below does not re-enter the dimension
                // handlers, which call UpdatePreview again.
                yDim.TextChanged -= yDim_TextChanged;
                xDim.TextChanged -= xDim_TextChanged;
            }

            // The boxes show pixel sizes: window units times scalingFactor, rounded. Example: 200
            // units at a factor of 1.5 shows 300.
            xDim.Text = (Math.Round(rect.Width * scalingFactor, 0)).ToString();
            yDim.Text = (Math.Round(rect.Height * scalingFactor, 0)).ToString();
            if (unasign)
            {
                yDim.TextChanged += yDim_TextChanged;
                xDim.TextChanged += xDim_TextChanged;
            }

            // Handles move to the four corners only in Selected state. In other states they keep
            // whatever visibility they already had.
            if (State == RegionRecordState.Selected && showResizeButtons)
            {
                Canvas.SetLeft(resizeBL, Cut_tl.X);
                Canvas.SetTop(resizeBL, Cut_br.Y);
                Canvas.SetLeft(resizeBR, Cut_br.X);
                Canvas.SetTop(resizeBR, Cut_br.Y);
                Canvas.SetLeft(resizeTL, Cut_tl.X);
                Canvas.SetTop(resizeTL, Cut_tl.Y);
                Canvas.SetLeft(resizeTR, Cut_br.X);
                Canvas.SetTop(resizeTR, Cut_tl.Y);
                resizeBL.Visibility = Visibility.Visible;
                resizeTL.Visibility = Visibility.Visible;
                resizeBR.Visibility = Visibility.Visible;
                resizeTR.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Acts only while the box has keyboard focus, so text written by UpdatePreview is ignored.
        /// Empty or non-integer input leaves the region unchanged.
        /// </summary>
        private void yDim_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox box = sender as TextBox;
          if (box.IsKeyboardFocusWithin && box.IsKeyboardFocused)
            {

                string replacement = "";
                if (String.IsNullOrEmpty(box.Text))
                    return;
                else
                    replacement = box.Text;
                int typedHeight;
                if (!int.TryParse(replacement, out typedHeight))
                    return;
                // The typed pixel height is turned back into window units, and only the bottom
                // edge moves. Example: factor 1.5, current height 200, typed 360 gives h = 240, a
                // change of 40, and Cut_br.Y grows by 40. A typed negative value also parses and
                // puts Cut_br above Cut_tl; UpdatePreview still takes the size through Math.Abs.
                double h = typedHeight / scalingFactor;
                double change = Math.Abs(rect.Height - h);
                if (h > rect.Height)
                {
                    Cut_br_.Y += change;
                }
                else
                {
                    Cut_br_.Y -= change;
                }
                // unasign is passed so rewriting xDim and yDim does not fire this handler again
                // before the handles are refreshed.
                UpdatePreview(false, true);
                UpdateBoxes();
            }
        }
        /// <summary>
        /// Width counterpart of yDim_TextChanged: only the right edge moves, by the difference
        /// between the typed pixel width over scalingFactor and the current width.
        /// </summary>
        private void xDim_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box.IsKeyboardFocusWithin && box.IsKeyboardFocused)
            {
                string replacement = "";
                if (String.IsNullOrEmpty(box.Text))
                    return;
                else
                    replacement = box.Text;
                int typedWidth;
                if (!int.TryParse(replacement, out typedWidth))
                    return;
                double w = typedWidth / scalingFactor;
                double change = Math.Abs(rect.Width - w);
                if (w > rect.Width)
                {
                    Cut_br_.X += change;
                }
                else
                {
                    Cut_br_.X -= change;
                }
                UpdatePreview(false, true);
                UpdateBoxes();
            }
        }

        /// <summary>
        /// Returns the window to the Ready state. If cap_back_close is set and no override is
        /// passed, or the region is fixed (full screen, active screen) and so cannot be drawn
        /// anew, the window closes instead.
        /// </summary>
        void Revert(bool overrideClose = false)
        {
            Mouse.OverrideCursor = null;
            // Stops any active recording before either branch, so closing the window also ends
            // capture.
            sr?.StopRecording();
            
            if ((AppConfig.cap_back_close && !overrideClose) || !regionRecord)
            {

                State = RegionRecordState.Ready;
                Mouse.OverrideCursor = null;
                Close();
            }
            else
            {
				State = RegionRecordState.Ready;
                clickableRect.Visibility = Visibility.Collapsed;
                RadBusyIndicator.Visibility = Visibility.Collapsed;
                boxEdit.Visibility = Visibility.Collapsed;
                Mouse.OverrideCursor = Cursors.Cross;
                boxDims.Visibility = Visibility.Collapsed;
                boxSave.Visibility = Visibility.Collapsed;
                // Restores the non-transparent background used while a region is being chosen.
                this.Background = notTransparent;
                lastCapture = null;
                btnRecord.Visibility = Visibility.Visible;
                btnEditRecordHotKey.Visibility = Visibility.Visible;
                btnEditRecordHotKey.Visibility = Visibility.Visible;
                btnRecordSeperator.Visibility = Visibility.Visible;
                btnRecord.Foreground = System.Windows.Media.Brushes.White;
                btnStop.Visibility = Visibility.Collapsed;
                btnEditStopRecordHotKey.Visibility = Visibility.Collapsed;
                btnRecord.IsEnabled = true;
                btnRecord.IsHitTestVisible = true;
                btnPause.Visibility = Visibility.Collapsed;
                btnRecord.Content = "\uF111";
                recordTimerDuration.Visibility = Visibility.Collapsed;
                RecordTimer.Visibility = Visibility.Collapsed;
                // Timing accumulators, trim ranges and the paused-stop flag are cleared so the
                // next recording starts from zero.
                recordingSeconds = new TimeSpan(0, 0, 0, 0);
                waitingSeconds = new TimeSpan(0, 0, 0, 0);
                firstTime = new TimeSpan(0, 0, 0, 0);
                secondTime = new TimeSpan(0, 0, 0, 0);
                trimmingTimeStamps = new List<Tuple<TimeSpan, TimeSpan>>();
                stoppedWhilePaused = false;
                // Both corners go back to the origin, so the UpdatePreview call at the end lays
                // out a zero-sized region.
                Cut_tl = new Point();
                Cut_br = new Point();
                resizeBL.Visibility = Visibility.Collapsed;
                resizeTL.Visibility = Visibility.Collapsed;
                resizeBR.Visibility = Visibility.Collapsed;
                resizeTR.Visibility = Visibility.Collapsed;


                // The recorder is disposed and set to null so that later null-conditional calls
                // skip it until a new one is created.
                sr?.StopRecording();
                sr?.Dispose();
                sr = null;
                // New Stopwatches and a new timer replace the old ones. The new timer has no
                // handlers, so Elapsed is hooked up again.
                timer = new Stopwatch();
                waitTimer = new Stopwatch();
                recordingTimer = new System.Timers.Timer();
                recordingTimer.Elapsed += RecordingTimer_Elapsed;
                Topmost = true;
                Focus();
                
                // fromRevert keeps the size label hidden until a new region is drawn.
                UpdatePreview(true);
            }
        }

        /// <summary>
        /// The first click sets the first corner and moves State to Intermediate. The handler
        /// then moves from the preview (tunnelling) event to the bubbling event, so clicks on
        /// shapes can be marked handled before they reach this handler.
        /// </summary>
        void RC_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            if (!(e.Handled))
            {
                // After a Revert the region window is Ready, and a new region is drawn from there too.
                if (State == RegionRecordState.None || (State == RegionRecordState.Ready && regionRecord))
                {
                    e.Handled = true;
                    setP1();
                    State = RegionRecordState.Intermediate;
                    // Removing the handler from both events and then adding it back leaves exactly
                    // one subscription, to the bubbling event. Removing a handler that is not
                    // subscribed does nothing.
                    PreviewMouseLeftButtonDown -= RC_MouseLeftDown;
                    MouseLeftButtonDown -= RC_MouseLeftDown;
                    MouseLeftButtonDown += RC_MouseLeftDown;
                    return;
                }

                // Once a region exists, clicks place annotations if placement is allowed.
                // Otherwise the click is marked handled and does nothing.
                if (State == RegionRecordState.Ready || State == RegionRecordState.Recorded || State == RegionRecordState.Recording || State == RegionRecordState.Paused || State == RegionRecordState.Selected)
                {
                    if (CheckIfAllowedPlacement())
                    {
                        LMBPlace(e);
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps at most one shape's tools visible: first every dispose button and every arrow
        /// toolbar on the canvas is hidden, then the sender's tools are shown unless its hideTools
        /// is set.
        /// </summary>
        private void Sw_ShapeClicked(object sender, EventArgs e)
        {
            // set every other ShapeWrapper that could currently be selected to unselected
            foreach (UIElement element in cvsMain.Children)
            {
				// Dispose buttons of ShapeWrappers are hidden whatever their hideTools value,
				// while arrow toolbars are hidden only when hideTools is not set.
				if (element is ShapeWrapper)
				{
					(element as ShapeWrapper).disposeButton.Visibility = Visibility.Collapsed;
				} 
				else if (element is ArrowShape)
				{
					ArrowShape element2 = element as ArrowShape;
					if (!element2.hideTools)
					{
						element2.ArrowActions.Visibility = Visibility.Collapsed;
					}
				}
			}

			// the must not be a hide dispose mode to continue
			if (sender is ShapeWrapper && !(sender as ShapeWrapper).hideTools)
			{
				(sender as ShapeWrapper).disposeButton.Visibility = Visibility.Visible;
			} else
			{
				if (sender is ArrowShape && !(sender as ArrowShape).hideTools)
				{
					(sender as ArrowShape).ArrowActions.Visibility = Visibility.Visible;
				}
			}
		}

        /// <summary>
        /// Removes the shape and refreshes undo/reset. If any step shape is left, the fix-steps
        /// button is updated and the method returns. Otherwise the step options are hidden.
        /// </summary>
        private void Sw_Deleted(object sender, EventArgs e)
        {
            ShapeWrapper toDelete = sender as ShapeWrapper;
            cvsMain.Children.Remove(toDelete);

            updateBtnRevert();
			foreach (UIElement element in cvsMain.Children)
			{
				if (element is ShapeWrapper)
				{
					if (((element as ShapeWrapper).Shape is StepDrawingShape))
					{ 
						UpdateFixStepsButton();
						return;
					}
				}
			}
			stepOptions.Visibility = Visibility.Collapsed;
		}

        /// <summary>
        /// Undoes the most recent canvas child and needs a non-empty canvas. When a FreehandShape
        /// is last, the child before it is removed instead, so the freehand layer stays on top, and
        /// at least two children are needed.
        /// </summary>
        private void BtnUndoAll_Click(object sender, RoutedEventArgs e)
        {
            UIElement lastElement = cvsMain.Children[cvsMain.Children.Count - 1];
            if (lastElement is ShapeWrapper)
            {
				if ((cvsMain.Children[cvsMain.Children.Count - 1] as ShapeWrapper).Shape is StepDrawingShape)
				{
					// Lowering the counter lets the next step shape reuse the removed step's
					// number.
					nextStep -= 1;
				}
				cvsMain.Children.RemoveAt(cvsMain.Children.Count - 1);
				updateBtnRevert();
			}
			else if (lastElement is ArrowShape)
			{
				cvsMain.Children.RemoveAt(cvsMain.Children.Count - 1);
				updateBtnRevert();
			}
            else if (lastElement is FreehandShape)
            {
                cvsMain.Children.RemoveAt(cvsMain.Children.Count - 2);
                updateBtnRevert(true);
            }
		}

        /// <summary>
        /// Finishes the drag that LMBPlace started. A text-with-arrow shape ends line drawing, and
        /// other shapes end a resize drag. Clearing Placed means later moves are no longer
        /// forwarded to it.
        /// </summary>
        public void LMBPlaceFinish(RoutedEventArgs e)
        {
            if (!e.Handled && Placed != null)
			{
				e.Handled = true;
				if (Placed.Shape is TextDrawingWithArrowShape)
				{
					Placed.DrawLineStop(null, e as MouseButtonEventArgs);
				} else
				{
					Placed.DragStop(null, e as MouseButtonEventArgs);
				}
				Placed = null;
			} else if (!e.Handled && PlacedArrowShape != null)
			{
				e.Handled = true;
				PlacedArrowShape.DragStop(null, e as MouseButtonEventArgs);
				PlacedArrowShape = null;
			}
            // The freehand tool counts as active when its foreground is the highlight brush
            // instance. The button refresh then looks past the freehand layer.
            if (btnFreeHand.Foreground == highlightBrush)
            {
                updateBtnRevert(true);
            }
            else
            {
                updateBtnRevert();
            }

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// The loop ends only once updateBtnRevert, which each undo calls, disables btnReset.
        /// Clearing the providers afterwards means the next click places nothing until a new tool
        /// is chosen.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            while (btnReset.IsEnabled)
            {
                BtnUndoAll_Click(null, null);
            }
            CleanShapeProv();

            Mouse.OverrideCursor = null;
        }

        private void PlaceMoveMouse(MouseEventArgs e)
        {
            // Forwards mouse moves to the shape being placed, if there is one.
            Placed?.MouseMV(null, e, true);
        }

        /// <summary>
        /// Sets undo and reset from the last canvas child. With fromBrush, the second-to-last child
        /// is checked instead, because the freehand layer is kept last. Example: children
        /// [ShapeWrapper, FreehandShape] with fromBrush checks the ShapeWrapper and enables both
        /// buttons.
        /// </summary>
        private void updateBtnRevert(bool fromBrush = false)
        {
            if (cvsMain.Children.Count > 0)
            {
                UIElement lastElement = cvsMain.Children[cvsMain.Children.Count - 1];
                if (fromBrush)
                {
                    if (cvsMain.Children.Count == 1)
                    {
                        //only one item - which can not be a brush
                        lastElement = cvsMain.Children[cvsMain.Children.Count - 1];
                    } else
                    {
                        lastElement = cvsMain.Children[cvsMain.Children.Count - 2];
                    }
                }
                
                if (lastElement is ShapeWrapper || lastElement is ArrowShape || lastElement is FreehandShape)
                {
                    if(lastElement is FreehandShape)
                    {
                        if (((lastElement as FreehandShape).drawingCanvas.Strokes.Count > 0))
                        {
                            btnUndoAll.IsEnabled = true;
                            btnUndoAll.Opacity = 1.0;
                            btnReset.IsEnabled = true;
                            btnReset.Opacity = 1.0;
                        } 
                        else
                        {
                            // An empty freehand layer alone disables both buttons. An empty one
                            // whose previous child is a freehand layer with strokes enables them.
                            // Any other case leaves the buttons as they were.
                            if (cvsMain.Children.Count == 1)
                            {
                                //no freehand shape was found
                                btnUndoAll.IsEnabled = false;
                                btnUndoAll.Opacity = .5f;
                                btnReset.IsEnabled = false;
                                btnReset.Opacity = .5f;
                            }
                            else if ((cvsMain.Children[cvsMain.Children.Count - 2]) is FreehandShape && ((cvsMain.Children[cvsMain.Children.Count - 2]) as FreehandShape).drawingCanvas.Strokes.Count > 0)
                            {
                                // at this point we know we just cleared the freehand shape
                                btnUndoAll.IsEnabled = true;
                                btnUndoAll.Opacity = 1.0;
                                btnReset.IsEnabled = true;
                                btnReset.Opacity = 1.0;

                            }
                        }
                    } else
                    {
						btnUndoAll.IsEnabled = true;
						btnUndoAll.Opacity = 1.0;
						btnReset.IsEnabled = true;
						btnReset.Opacity = 1.0;
					}
                }else
                {
					btnUndoAll.IsEnabled = false;
					btnUndoAll.Opacity = .5f;
					btnReset.IsEnabled = false;
					btnReset.Opacity = .5f;
				}
            }
            else
            {
                btnUndoAll.IsEnabled = false;
                btnUndoAll.Opacity = .5f;

				btnReset.IsEnabled = false;
				btnReset.Opacity = .5f;
			}
            // The eraser's visibility is rechecked after every button update.
            SetEraser();
        }


        private void SetEraser()
        {
            // hide the eraser when no freehand shape holds any strokes
            if (cvsMain.Children.OfType<FreehandShape>().Where(x => x.drawingCanvas.Strokes.Any()).Count() == 0)
            {
                btnDeleteFreeHand.Visibility = Visibility.Collapsed;
                // If the eraser was the active tool, its colour goes back to the save button's
                // colour. While recording, the click-capturing rectangle is also collapsed.
                if (btnDeleteFreeHand.Foreground == highlightBrush)
                {
                    btnDeleteFreeHand.Foreground = btnSave.Foreground;
                    if (State == RegionRecordState.Recording)
                    {
                        clickableRect.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a text box next to the shape that raised the event, which is either a
        /// ShapeWrapper or an ArrowShape. The shape's rectangle is in pixels and is divided by
        /// scalingFactor. For arrows, the right edge is used as the anchor.
        /// </summary>
        private void Sw_AddTextboxBelow(object sender, EventArgs e)
        {

            ShapeWrapper shapeThatCalledMe = sender as ShapeWrapper;
            ArrowShape arrowShapeThatCalledMe = sender as ArrowShape;
            System.Drawing.Rectangle rectShape = new System.Drawing.Rectangle();

            // get either shape wrapper or arrow shape orientation/rect
            if (shapeThatCalledMe != null)
            {
                rectShape = shapeThatCalledMe.GetShapeRect();
            }
            else
            {
                rectShape = arrowShapeThatCalledMe.GetShapeRect();
            }
                Point adjustmentPoint = new Point(rectShape.X, rectShape.Y);
                adjustmentPoint.X = adjustmentPoint.X / scalingFactor;
                adjustmentPoint.Y = adjustmentPoint.Y / scalingFactor;
                
            if (arrowShapeThatCalledMe != null)
            {
                adjustmentPoint = new Point(rectShape.X + rectShape.Width, rectShape.Y);
                adjustmentPoint.X = adjustmentPoint.X / scalingFactor;
                adjustmentPoint.Y = adjustmentPoint.Y / scalingFactor;
            }
            
            // The font is the first family named like AppConfig.defaultFontName, or null if none
            // matches.
            ShapeWrapper sw = new ShapeWrapper(baseImage, new System.Drawing.Point((int)adjustmentPoint.X, (int)adjustmentPoint.Y), AnnotateUtil.genTextDrawingShape("aaa", FontFamilies.Where(x => x.Name == AppConfig.defaultFontName).FirstOrDefault(), null), false, null,false, bigX,differentScalingFactors,scalingFactor,false,false);
            sw.Update(false);

            // box needs to go below if we are adding a "shape" or to the right if we are adding an arrow shape 
            if (shapeThatCalledMe != null)
            {
                // Step shapes put the box 5 left of and 5 below the shape, and scale the height
                // when the factor is not 1. Example: pixel rectangle (300,150) 40 high at factor 2
                // gives an anchor of (150,75) and a box at (145,100).
                if (shapeThatCalledMe.Shape is StepDrawingShape)
                {
                    if (scalingFactor == 1)
                    {
                        sw.Update(new System.Drawing.Point((int)adjustmentPoint.X - 5, (int)adjustmentPoint.Y + rectShape.Height + 5));
                    }
                    else
                    {
                        sw.Update(new System.Drawing.Point((int)adjustmentPoint.X - 5, (int)adjustmentPoint.Y + (int)(rectShape.Height / scalingFactor) + 5));
                    }
                }
                else
                {
                    sw.Update(new System.Drawing.Point((int)adjustmentPoint.X + 3, (int)adjustmentPoint.Y + rectShape.Height + 7));
                }
            }
            else if (arrowShapeThatCalledMe != null) {
                // For arrows at factor 1 the box is shifted 18 left; at other factors it stays on
                // the right edge. Both versions drop it 10 below the unscaled height.
                if (scalingFactor == 1)
                {
                    sw.Update(new System.Drawing.Point((int)adjustmentPoint.X - 18, (int)adjustmentPoint.Y + rectShape.Height + 10));
                }   
                else
                {
                    sw.Update(new System.Drawing.Point((int)adjustmentPoint.X, (int)adjustmentPoint.Y + rectShape.Height + 10));
                }  
            }
                if (sw != null)
                {
                    // The new box is added and selected. Only Deleted is wired here, unlike
                    // LMBPlace, which also wires ShapeClicked and AddTextboxBelow.
                    cvsMain.Children.Add(sw);
                    sw.InvokeClick();
                }
                if (sw != null)
                {
                    sw.Deleted += Sw_Deleted;
                }
        }

        /// <summary>
        /// force places a shape even when the event is already handled. ShapeProvider is used
        /// before ArrowShapeProvider, so only one kind is placed per click.
        /// </summary>
        public void LMBPlace(RoutedEventArgs e, bool force = false)
        {
            if (!(e.Handled) || force)
            {
                if(ShapeProvider != null)
                {
                    e.Handled = true;
                    ShapeWrapper sw = ShapeProvider();
                    if(sw != null)
                    {
                        // Text boxes that carry an arrow do not show their remove button.
                        if(sw.Shape is TextDrawingWithArrowShape)
                        {
                            // remove the "dispose" or red x whatever to remove a box with an arrow - etc
							sw.disposeButton.Visibility = Visibility.Collapsed;
						}

                        cvsMain.Children.Add(sw);
						sw.AddTextboxBelow += Sw_AddTextboxBelow;
						sw.ShapeClicked += Sw_ShapeClicked;
						sw.InvokeClick();


					}

                    // A text-with-arrow shape becomes Placed and starts drawing its line from this
                    // click. LMBPlaceFinish later ends it.
                    if (sw != null && sw.Shape is TextDrawingWithArrowShape)
                    {
                        Placed = sw;
                         sw.DrawLineStart(null, e as MouseButtonEventArgs);

                    }

                    // Resizable shapes start a bottom-right resize at the click point, so the drag
                    // that follows sets their size.
                    if (sw != null && sw.Resizable)
                    {
                        Placed = sw;
                        sw.DragStart(null, e as MouseButtonEventArgs, ShapeWrapper.DragMode.ResizeBR, true);
                    }
                    if (sw != null)
                    {
                        sw.Deleted += Sw_Deleted;
                        // Adding a step shape refreshes the fix-steps button, just as deleting one
                        // does in Sw_Deleted.
                        if (sw.Shape is StepDrawingShape)
                        {
                            UpdateFixStepsButton();
                        }
                    } 
                }
                else if (ArrowShapeProvider != null)
                {
                    ArrowShape sw = ArrowShapeProvider();
                    if (sw != null)
                    {
                        cvsMain.Children.Add(sw);
                    }
                    PlacedArrowShape = sw;
                    if (PlacedArrowShape != null)
                    {
                        PlacedArrowShape.AddTextboxBelow += Sw_AddTextboxBelow;
                        PlacedArrowShape.ShapeClicked += Sw_ShapeClicked;
                        PlacedArrowShape.InvokeClick();
                        // The arrow is stretched from its bottom-right end while the mouse is
                        // held. LMBPlaceFinish stops it and clears PlacedArrowShape.
                        PlacedArrowShape.DragStart(null, e as MouseButtonEventArgs, ArrowShape.DragMode.ResizeBR, true);
                        PlacedArrowShape.Deleted += ArrowShape_Deleted;
                    }
                }
            }
            else
            { DragStart(null, null, DragMode.Move, RegionCapture.LimitDrag.None); }
        }

        /// <summary>
        /// Removes the deleted arrow and refreshes undo/reset. The step-shape checks in Sw_Deleted
        /// are not needed for arrows.
        /// </summary>
        private void ArrowShape_Deleted(object sender, EventArgs e)
        {
            ArrowShape toDelete = sender as ArrowShape;
            cvsMain.Children.Remove(toDelete);
            updateBtnRevert();
        }
    }
}
