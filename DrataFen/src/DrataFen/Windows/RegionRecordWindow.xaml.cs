/*
 * Sets up a window that covers the whole virtual desktop for screen recording, in one of three
 * modes: the active screen, full screen, or a region the user drags out. Each initializer copies
 * recording settings from AppConfig into fields and controls, and shows or hides the MP4-only
 * options based on output type. Each also captures baseImage, builds the outline, clickable and
 * countdown elements on cvsMain, and hooks mouse, activation and timer handlers. The active-screen
 * and full-screen paths fix Cut_tl/Cut_br at once, set selectionMade, advance State and show
 * boxEdit. The region path instead wires drag and corner-resize handlers and sets a cross cursor.
 * SetRecordingIcon keeps the audio toggles and audio controls in step with recordAudio,
 * recordInputAudio and the selected output type.
 */
using DrataFen.Capture;
using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Helpers;
using MahApps.Metro.IconPacks;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Interop;
using Telerik.Windows.Controls;
using xColor = System.Windows.Media.Color;
using System.Timers;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using Media = System.Windows.Media;
using Point = System.Windows.Point;
using Xceed.Wpf.Toolkit;
using System.Diagnostics.Tracing;


namespace DrataFen.Windows
{
    /// <summary>
    /// Interaction logic for RegionRecordWindow.xaml
    /// </summary>


    public partial class RegionRecordWindow : Window, IDisposable
    {
        /// <summary>
        /// Prepares recording of the screen that is currently active. The cut area is taken from
        /// that screen's bounds, so the user never drags out a region. When startRightAway is true,
        /// StartRecording runs at the very end, after the cut area, overlay elements and handlers
        /// are already in place. Calling this twice would add the canvas children and subscribe
        /// every handler a second time.
        /// </summary>
        void InitializeCurrentScreenCapture(bool startRightAway = false)
        {                   
            this.MouseRightButtonUp += RC_MouseRightUp;
                                    
            fps = (int)AppConfig.rec_fps;
            recordingQualityOption = AppConfig.recording_quality;
            scaleRecording = AppConfig.scale_recordings;
            recordingScaleX = AppConfig.recording_scalex;
            recordingScaleY = AppConfig.recording_scaley;
            // Audio is enabled only when the app reports it can record audio and the setting is
            // on. A saved true setting is ignored when App.CanRecordAudio is false.
            recordAudio = App.CanRecordAudio && AppConfig.record_audio;
            recordInputAudio = AppConfig.record_input_audio;
            // The enum value is cast straight to an index, so the combo box items must appear in
            // the same order as the recording quality enum values.
            recordingQuality.SelectedIndex = (int)recordingQualityOption;

            checkScaleOutPut.IsChecked = scaleRecording;
            scaleX.Value = recordingScaleX;
            scaleY.Value = recordingScaleY;

            // For Gif output, the quality, scaling, audio and additional-option controls are all
            // collapsed. In the MP4 branch they are shown, but outputRes appears only when scaling
            // is enabled.
            if (AppConfig.output_type == OutputType.Gif)            
            {
                recordingType.SelectedIndex = (int)OutputType.Gif;
                recordingQuality.Visibility = Visibility.Collapsed;
                checkScaleOutPut.Visibility = Visibility.Collapsed;
                outputRes.Visibility = Visibility.Collapsed;
                scaleOutputText.Visibility = Visibility.Collapsed;
                recordingQualityText.Visibility = Visibility.Collapsed;
                checkRecordAudio.Visibility = Visibility.Collapsed;
                btnWithAudio.Visibility = Visibility.Collapsed;
                additionalOptions.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Any output type other than Gif selects the MP4 entry. This relies on the
                // recordingType items following the OutputType enum order.
                recordingType.SelectedIndex = (int)OutputType.MP4;               
                recordingQuality.Visibility = Visibility.Visible;
                checkScaleOutPut.Visibility = Visibility.Visible;
                outputRes.Visibility = scaleRecording ? Visibility.Visible: Visibility.Collapsed;
                scaleOutputText.Visibility = Visibility.Visible;
                recordingQualityText.Visibility = Visibility.Visible;
                btnWithAudio.Visibility = Visibility.Visible;
                checkRecordAudio.Visibility = Visibility.Visible;
                additionalOptions.Visibility = Visibility.Visible;
            }
            // SetRecordingIcon reads recordingType.SelectedIndex, so it must run after the index
            // has been set above.
            SetRecordingIcon();

            // The handler is attached only after SelectedIndex has been set in code. Setting the
            // index during initialization therefore does not raise RecordingType_SelectionChanged.
            recordingType.SelectionChanged += RecordingType_SelectionChanged;



            // These two lines collapse the quality controls for every output type, overriding the
            // Visible state set in the MP4 branch above.
            recordingQuality.Visibility = Visibility.Collapsed;
            recordingQualityText.Visibility = Visibility.Collapsed;
            checkShowDrawingOptions.IsChecked = AppConfig.show_drawing_options_for_recording;

            // A full-screen capture is taken once, during initialization, and stored in baseImage.
            baseImage = CapUtil.TakeFullScreen();            
            ShowInTaskbar = false;           
            DrawingThickness = AppConfig.default_line_width;
            drawingColor = AppConfig.default_drawing_color;
            pencilColor = AppConfig.default_pencil_color;
            pencilThickness = AppConfig.default_pencil_width;
            Activated += RegionRecordWindow_Activated;
            Deactivated += RegionRecordWindow_Deactivated;
            checkShowCursor.IsChecked = AppConfig.show_cursor;
            // App.FreehandZIndex is app-level state, so this value is seen by any other code that
            // reads it.
            App.FreehandZIndex = 10000;
            recordingTimer.Elapsed += RecordingTimer_Elapsed;
            // When every screen shares the same scaling, scalingFactor is forced to 1 and screen
            // bounds are used unchanged. Otherwise scalingFactor keeps whatever value it already
            // held.
            differentScalingFactors = DifferentScalingFactors();
            if (!differentScalingFactors ) { scalingFactor = 1; }

            btnCopy.Visibility = Visibility.Visible;
            if (AppConfig.output_type != OutputType.Gif) { btnCopy.Visibility = Visibility.Collapsed; }
            
            // The window spans the entire virtual desktop. Top and Left can be negative when a
            // monitor sits left of or above the primary one.
            Top = SystemParameters.VirtualScreenTop;
            Left = SystemParameters.VirtualScreenLeft;
            Width = SystemParameters.VirtualScreenWidth;
            Height = SystemParameters.VirtualScreenHeight;           
            Background = notTransparent;
            // The green outline is not hit-testable, so it never takes mouse input away from the
            // elements around it.
            rect = new Rectangle
            {
                Stroke = Brushes.Green,
                Visibility = Visibility.Visible,
                StrokeThickness = 2.5,
                IsHitTestVisible = false
            };
            // A fill with alpha 1 of 255 is practically invisible. Because the fill is not null,
            // the rectangle still receives mouse input across its whole area.
            clickableRect = new Rectangle
            {
                Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#01FFFFFF")
            };
            // The countdown label starts collapsed and is not hit-testable, so it cannot block
            // clicks even when it is shown.
            countDownText = new Label()
            {
                Foreground = Brushes.Black,                
                Content = "test",
                IsHitTestVisible = false,                 
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Visibility = Visibility.Collapsed,
                FontSize = 60
            };
            // The outline rectangle is the busy indicator's content, so the "Saving recording"
            // overlay and the outline sit in the same place. The indicator stays collapsed until
            // it is needed.
            RadBusyIndicator.Visibility = Visibility.Collapsed;
            RadBusyIndicator.BusyContent = "Saving recording";
            RadBusyIndicator.Content = rect;
                       
            // The order of these adds sets the stacking order: the busy indicator and outline go
            // lowest, clickableRect goes above them, and the countdown label is on top.
            cvsMain.Children.Add(RadBusyIndicator);
            cvsMain.Children.Add(clickableRect);
            cvsMain.Children.Add(countDownText);
            boxEdit.Visibility = Visibility.Collapsed;
            boxSave.Visibility = Visibility.Collapsed;
            // Passing true for handledEventsToo makes RC_MouseLeftUpRouted run even when a child
            // control has already marked the button-up event handled.
            this.AddHandler(Window.MouseLeftButtonUpEvent, new RoutedEventHandler(RC_MouseLeftUpRouted), true);            
            
            boxDims.Visibility = Visibility.Collapsed;
            resizeBL.Visibility = Visibility.Collapsed;
            resizeTL.Visibility = Visibility.Collapsed;
            resizeBR.Visibility = Visibility.Collapsed;
            resizeTR.Visibility = Visibility.Collapsed;
            Mouse.OverrideCursor = null;
            // The active screen's bounds are divided by scalingFactor to give the cut corners. For
            // example, X=1920, Width=1920 and scalingFactor 1.5 give Cut_tl.X = 1280 and Cut_br.X
            // = 3840 / 1.5 = 2560.
            var bounds = RectangleHelpers.GetActiveScreenBounds0Based();
            initialScaling = getScalingFactorForCurrentActiveScreen();

            Cut_tl = new Point(bounds.X / scalingFactor, bounds.Y / scalingFactor);
            Cut_br = new Point((bounds.X + bounds.Width) / scalingFactor, (bounds.Y + bounds.Height) / scalingFactor);
            // The selection is marked as made and State is advanced by one from its current value.
            // Later code therefore treats the cut area as finished without any drag.
            selectionMade = true;
            State++;


            this.Background = null;
            // The edit box is placed 10 units right of the cut's left edge and clamped so it
            // cannot run past the window's right edge. For example, Width 3840, ActualWidth 400
            // and Cut_tl.X 3600 give Min(3600, 3440) + 10 = 3450. Its top sits 50 units above the
            // cut's bottom. If boxEdit has not been laid out yet, its ActualWidth is 0.
            Canvas.SetLeft(boxEdit, Math.Min(Cut_tl.X, Width - boxEdit.ActualWidth) + 10);
            Canvas.SetTop(boxEdit, Cut_br.Y - 50);
            boxEdit.Visibility = Visibility.Visible;
            dimsSeperator.Visibility = Visibility.Visible;
            checkShowCursor.Visibility = Visibility.Visible;
            
            Mouse.OverrideCursor = null;
            UpdatePreview();
            // The cut area is fixed to a screen, so the X and Y dimension fields are disabled,
            // dimmed and made not hit-testable.
            xDim.IsEnabled = false;
            yDim.IsEnabled = false;
            xDim.Opacity = 0.5;
            yDim.Opacity = 0.5;
            xDim.IsHitTestVisible = false;
            yDim.IsHitTestVisible = false;
            this.Focus();

            if(startRightAway)
            {
                StartRecording();
            }

        }

        

        /// <summary>
        /// Prepares full-screen recording. The steps match the active-screen setup, with three
        /// differences: fullScreenRecord is set, the input-audio controls are toggled with the
        /// output type, and a routed left-button-down handler is also registered. Recording does
        /// not start here.
        /// </summary>
        void InitializeFullscreenRecording()
        {
            fullScreenRecord = true;
                        
            this.MouseRightButtonUp += RC_MouseRightUp;

            fps = (int)AppConfig.rec_fps;
            recordingQualityOption = AppConfig.recording_quality;
            scaleRecording = AppConfig.scale_recordings;
            recordingScaleX = AppConfig.recording_scalex;
            recordingScaleY = AppConfig.recording_scaley;
            recordAudio = App.CanRecordAudio && AppConfig.record_audio;
            recordInputAudio = AppConfig.record_input_audio;
            recordingQuality.SelectedIndex = (int)recordingQualityOption;

            checkScaleOutPut.IsChecked = scaleRecording;
            scaleX.Value = recordingScaleX;
            scaleY.Value = recordingScaleY;

            if (AppConfig.output_type == OutputType.Gif)
            {
                recordingType.SelectedIndex = (int)OutputType.Gif;
                recordingQuality.Visibility = Visibility.Collapsed;
                checkScaleOutPut.Visibility = Visibility.Collapsed;
                outputRes.Visibility = Visibility.Collapsed;
                scaleOutputText.Visibility = Visibility.Collapsed;
                recordingQualityText.Visibility = Visibility.Collapsed;
                checkRecordAudio.Visibility = Visibility.Collapsed;
                btnWithAudio.Visibility = Visibility.Collapsed;
                additionalOptions.Visibility = Visibility.Collapsed;
                // In this mode the input-audio button and checkbox are also collapsed for Gif and
                // shown for MP4.
                btnWithInputAudio.Visibility = Visibility.Collapsed;
                checkRecordInputAudio.Visibility = Visibility.Collapsed;
            }
            else
            {
                recordingType.SelectedIndex = (int)OutputType.MP4;
                recordingQuality.Visibility = Visibility.Visible;
                checkScaleOutPut.Visibility = Visibility.Visible;
                outputRes.Visibility = scaleRecording ? Visibility.Visible : Visibility.Collapsed;
                scaleOutputText.Visibility = Visibility.Visible;
                recordingQualityText.Visibility = Visibility.Visible;
                checkRecordAudio.Visibility = Visibility.Visible;
                btnWithAudio.Visibility = Visibility.Visible;
                additionalOptions.Visibility = Visibility.Visible;
                btnWithInputAudio.Visibility = Visibility.Visible;
                checkRecordInputAudio.Visibility = Visibility.Visible;
            }
            SetRecordingIcon();

            recordingType.SelectionChanged += RecordingType_SelectionChanged;

            recordingQuality.Visibility = Visibility.Collapsed;
            recordingQualityText.Visibility = Visibility.Collapsed;

            checkShowDrawingOptions.IsChecked = AppConfig.show_drawing_options_for_recording;


            baseImage = CapUtil.TakeFullScreen();
            ShowInTaskbar = false;
            DrawingThickness = AppConfig.default_line_width;
            drawingColor = AppConfig.default_drawing_color;
            pencilColor = AppConfig.default_pencil_color;
            pencilThickness = AppConfig.default_pencil_width;
            Activated += RegionRecordWindow_Activated;
            Deactivated += RegionRecordWindow_Deactivated;
            checkShowCursor.IsChecked = AppConfig.show_cursor;


            App.FreehandZIndex = 10000;
            recordingTimer.Elapsed += RecordingTimer_Elapsed;

            differentScalingFactors = DifferentScalingFactors();
            if (!differentScalingFactors) { scalingFactor = 1; }

            btnCopy.Visibility = Visibility.Visible;
            if (AppConfig.output_type != OutputType.Gif) { btnCopy.Visibility = Visibility.Collapsed; }
            Top = SystemParameters.VirtualScreenTop;
            Left = SystemParameters.VirtualScreenLeft;
            Width = SystemParameters.VirtualScreenWidth;
            Height = SystemParameters.VirtualScreenHeight;
            Background = notTransparent;
            rect = new Rectangle
            {
                Stroke = Brushes.Green,
                Visibility = Visibility.Visible,
                StrokeThickness = 2.5,
                IsHitTestVisible = false
            };
            clickableRect = new Rectangle
            {
                Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#01FFFFFF")
            };
            countDownText = new Label()
            {
                Foreground = Brushes.Black,
                Content = "test",
                IsHitTestVisible = false,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Visibility = Visibility.Collapsed,
                FontSize = 60
            };

            RadBusyIndicator.Visibility = Visibility.Collapsed;
            RadBusyIndicator.BusyContent = "Saving recording";
            RadBusyIndicator.Content = rect;
                       
            cvsMain.Children.Add(RadBusyIndicator);
            cvsMain.Children.Add(clickableRect);
            cvsMain.Children.Add(countDownText);
            boxEdit.Visibility = Visibility.Collapsed;
            boxSave.Visibility = Visibility.Collapsed;
            this.AddHandler(Window.MouseLeftButtonUpEvent, new RoutedEventHandler(RC_MouseLeftUpRouted), true);
            // RC_LMBDown is registered with handledEventsToo, so it sees every left-button press,
            // including ones a child control has already handled.
            this.AddHandler(Window.MouseLeftButtonDownEvent, new RoutedEventHandler(RC_LMBDown), true);
            
            boxDims.Visibility = Visibility.Collapsed;

            resizeBL.Visibility = Visibility.Collapsed;
            resizeTL.Visibility = Visibility.Collapsed;
            resizeBR.Visibility = Visibility.Collapsed;
            resizeTR.Visibility = Visibility.Collapsed;
            Mouse.OverrideCursor = null;

            // Two sets of bounds are used. b2 from GetScreenBounds0Based defines the cut area. b,
            // the primary screen's bounds, only positions the edit box, so the box stays on the
            // primary screen while the cut covers b2.
            var b = RectangleHelpers.GetPrimaryScreenBounds0Based();
            var b2 = RectangleHelpers.GetScreenBounds0Based();
            Cut_tl = new Point(b2.X / scalingFactor, b2.Y / scalingFactor);
            Cut_br = new Point((b2.X + b2.Width) / scalingFactor, (b2.Y + b2.Height) / scalingFactor);

            var tl = new Point(b.X / scalingFactor, b.Y / scalingFactor);
            var br = new Point((b.X + b.Width) / scalingFactor, (b.Y + b.Height) / scalingFactor);

            selectionMade = true;
            State++;


            this.Background = null;
            // The edit box placement uses the primary-screen corners tl and br rather than Cut_tl
            // and Cut_br, with the same clamp and the same 10 and 50 offsets as the active-screen
            // path.
            Canvas.SetLeft(boxEdit, Math.Min(tl.X, Width - boxEdit.ActualWidth) + 10);
            Canvas.SetTop(boxEdit, br.Y - 50);
            this.Background = null;
            boxEdit.Visibility = Visibility.Visible;
            dimsSeperator.Visibility = Visibility.Visible;
            checkShowCursor.Visibility = Visibility.Visible;
            
            Mouse.OverrideCursor = null;
            // fullScreenInit: true tells UpdatePreview that it is being called from full-screen
            // initialization.
            UpdatePreview(fullScreenInit: true);
            xDim.IsEnabled = false;
            yDim.IsEnabled = false;
            xDim.Opacity = 0.5;
            yDim.Opacity = 0.5;
            xDim.IsHitTestVisible = false;
            yDim.IsHitTestVisible = false;
            this.Focus();
        }

        /// <summary>
        /// Prepares region recording. Cut_tl, Cut_br, selectionMade and State are left untouched,
        /// and boxEdit stays hidden. This leaves the user to define the area with the mouse
        /// handlers wired below.
        /// </summary>
        void InitializeRegionRecording()
        {
            regionRecord = true;

            // PreviewMouseLeftButtonDown is a tunnelling event, so RC_MouseLeftDown sees each
            // press before any child element under the cursor does.
            this.PreviewMouseLeftButtonDown += RC_MouseLeftDown;
            this.MouseLeftButtonUp += RC_MouseLeftUp;
            this.MouseMove += RC_MouseMove;            
            this.MouseRightButtonUp += RC_MouseRightUp;

            fps = (int)AppConfig.rec_fps;
            recordingQualityOption = AppConfig.recording_quality;
            scaleRecording = AppConfig.scale_recordings;
            recordingScaleX = AppConfig.recording_scalex;
            recordingScaleY = AppConfig.recording_scaley;
            recordAudio = App.CanRecordAudio && AppConfig.record_audio;
            recordInputAudio = AppConfig.record_input_audio;
            recordingQuality.SelectedIndex = (int)recordingQualityOption;

            checkScaleOutPut.IsChecked = scaleRecording;
            scaleX.Value = recordingScaleX;
            scaleY.Value = recordingScaleY;

            if (AppConfig.output_type == OutputType.Gif)
            {
                recordingType.SelectedIndex = (int)OutputType.Gif;
                recordingQuality.Visibility = Visibility.Collapsed;
                checkScaleOutPut.Visibility = Visibility.Collapsed;
                outputRes.Visibility = Visibility.Collapsed;
                scaleOutputText.Visibility = Visibility.Collapsed;
                recordingQualityText.Visibility = Visibility.Collapsed;
                checkRecordAudio.Visibility = Visibility.Collapsed;
                btnWithAudio.Visibility = Visibility.Collapsed;
                additionalOptions.Visibility = Visibility.Collapsed;
            }
            else
            {
                recordingType.SelectedIndex = (int)OutputType.MP4;
                recordingQuality.Visibility = Visibility.Visible;
                checkScaleOutPut.Visibility = Visibility.Visible;
                outputRes.Visibility = scaleRecording ? Visibility.Visible : Visibility.Collapsed;
                scaleOutputText.Visibility = Visibility.Visible;
                recordingQualityText.Visibility = Visibility.Visible;
                checkRecordAudio.Visibility = Visibility.Visible;
                btnWithAudio.Visibility = Visibility.Visible;
                additionalOptions.Visibility = Visibility.Visible;
            }
            SetRecordingIcon();


            // As in the other modes, the handler is attached after SelectedIndex is set, so
            // initialization does not trigger it.
            recordingType.SelectionChanged += RecordingType_SelectionChanged;

            recordingQuality.Visibility = Visibility.Collapsed;
            recordingQualityText.Visibility = Visibility.Collapsed;

            checkShowDrawingOptions.IsChecked = AppConfig.show_drawing_options_for_recording;

            baseImage = CapUtil.TakeFullScreen();
            ShowInTaskbar = false;
            DrawingThickness = AppConfig.default_line_width;
            drawingColor = AppConfig.default_drawing_color;
            pencilColor = AppConfig.default_pencil_color;
            pencilThickness = AppConfig.default_pencil_width;
            Activated += RegionRecordWindow_Activated;
            Deactivated += RegionRecordWindow_Deactivated;
            checkShowCursor.IsChecked = AppConfig.show_cursor;
            App.FreehandZIndex = 10000;
            recordingTimer.Elapsed += RecordingTimer_Elapsed;

            differentScalingFactors = DifferentScalingFactors();
            if (!differentScalingFactors) { scalingFactor = 1; }
            
            btnCopy.Visibility = Visibility.Visible;
            if (AppConfig.output_type != OutputType.Gif) { btnCopy.Visibility = Visibility.Collapsed; }

            Top = SystemParameters.VirtualScreenTop;
            Left = SystemParameters.VirtualScreenLeft;
            Width = SystemParameters.VirtualScreenWidth;
            Height = SystemParameters.VirtualScreenHeight;

            Background = notTransparent;
            rect = new Rectangle
            {
                Stroke = Brushes.Green,
                Visibility = Visibility.Visible,
                StrokeThickness = 2.5,
                IsHitTestVisible = false
            };
            clickableRect = new Rectangle
            {
                Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#01FFFFFF")
            };
            countDownText = new Label()
            {
                Foreground = Brushes.Black,
                Content = "test",
                IsHitTestVisible = false,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Visibility = Visibility.Collapsed,
                FontSize = 60
            };

            RadBusyIndicator.Visibility = Visibility.Collapsed;
            RadBusyIndicator.BusyContent = "Saving recording";
            RadBusyIndicator.Content = rect;
                       
            cvsMain.Children.Add(RadBusyIndicator);
            cvsMain.Children.Add(clickableRect);
            cvsMain.Children.Add(countDownText);
            boxEdit.Visibility = Visibility.Collapsed;
            boxSave.Visibility = Visibility.Collapsed;
            this.AddHandler(Window.MouseLeftButtonUpEvent, new RoutedEventHandler(RC_MouseLeftUpRouted), true);
            this.AddHandler(Window.MouseLeftButtonDownEvent, new RoutedEventHandler(RC_LMBDown), true);
          
            boxDims.Visibility = Visibility.Collapsed;
            // Presses on the clickable rectangle and on each corner handle go to their own down
            // handlers. Button-up and move events on all of them share RC_MouseLeftUp and
            // RC_MouseMove with the window itself.
            clickableRect.MouseLeftButtonDown += Rect_MouseLeftButtonDown;         
            clickableRect.MouseLeftButtonUp += RC_MouseLeftUp;
            clickableRect.MouseMove += RC_MouseMove;
            

            // Each corner handle gets its own down handler, so the press identifies which corner
            // is being dragged. The handles are collapsed right after wiring.
            resizeBL.MouseLeftButtonDown += BL_LMBDown;
            resizeBL.MouseLeftButtonUp += RC_MouseLeftUp;
            resizeBL.MouseMove += RC_MouseMove;

            resizeTL.MouseLeftButtonDown += TL_LMBDown;
            resizeTL.MouseLeftButtonUp += RC_MouseLeftUp;
            resizeTL.MouseMove += RC_MouseMove;

            resizeBR.MouseLeftButtonDown += BR_LMBDown;
            resizeBR.MouseLeftButtonUp += RC_MouseLeftUp;
            resizeBR.MouseMove += RC_MouseMove;

            resizeTR.MouseLeftButtonDown += TR_LMBDown;
            resizeTR.MouseLeftButtonUp += RC_MouseLeftUp;
            resizeTR.MouseMove += RC_MouseMove;

            resizeBL.Visibility = Visibility.Collapsed;
            resizeTL.Visibility = Visibility.Collapsed;
            resizeBR.Visibility = Visibility.Collapsed;
            resizeTR.Visibility = Visibility.Collapsed;

            // Mouse.OverrideCursor applies across the application until it is set back to null.
            // The other two initializers clear it to null.
            Mouse.OverrideCursor = Cursors.Cross;

            
           
            this.Focus();
        }

        /// <summary>
        /// Sets the output-audio and input-audio toggle icons and colours from recordAudio and
        /// recordInputAudio, then shows or hides the audio controls based on the selected output
        /// type. It reads recordingType.SelectedIndex, so it must be called after that index
        /// reflects the current output type.
        /// </summary>
        void SetRecordingIcon()
        {

            // Green with a volume icon means output audio is on; red with a muted icon means it is
            // off.
            if (recordAudio)
            {
                recordicon.Kind = PackIconFontAwesomeKind.VolumeHighSolid;
                btnWithAudio.Foreground = Brushes.LightGreen;
            }
            else
            {
                recordicon.Kind = PackIconFontAwesomeKind.VolumeOffSolid;
                btnWithAudio.Foreground = Brushes.Red;
            }

            // The audio input list is shown only while input audio is on. The Gif branch below can
            // still hide it.
            if(recordInputAudio)
            {
                inputrecordicon.Kind = PackIconFontAwesomeKind.MicrophoneSolid;
                btnWithInputAudio.Foreground = Brushes.LightGreen;
                audioInputs.Visibility = Visibility.Visible;
            }
            else
            {
                inputrecordicon.Kind = PackIconFontAwesomeKind.MicrophoneSlashSolid;
                btnWithInputAudio.Foreground = Brushes.Red;
                audioInputs.Visibility = Visibility.Collapsed;
            }


            // For Gif, every audio control is collapsed, including audioInputs even when
            // recordInputAudio is true. For any other type they are all shown, and audioInputs is
            // re-shown only when input audio is on. When input audio is off, audioInputs stays
            // collapsed from the block above.
            if (recordingType.SelectedIndex == (int)OutputType.Gif)
            {
                btnWithAudio.Visibility = Visibility.Collapsed;
                checkRecordAudio.Visibility = Visibility.Collapsed;
                audioSeperator.Visibility = Visibility.Collapsed;
                checkRecordInputAudio.Visibility = Visibility.Collapsed;
                dimsSeperatorAudioInput.Visibility = Visibility.Collapsed;
                btnWithInputAudio.Visibility = Visibility.Collapsed;
                audioInputs.Visibility = Visibility.Collapsed;
                slInputVolume.Visibility = Visibility.Collapsed;
                lblInputVolume.Visibility = Visibility.Collapsed;
                slOutputVolume.Visibility = Visibility.Collapsed;
                lblOutputVolume.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnWithAudio.Visibility = Visibility.Visible;
                checkRecordAudio.Visibility = Visibility.Visible;
                audioSeperator.Visibility = Visibility.Visible;
                checkRecordInputAudio.Visibility = Visibility.Visible;
                btnWithInputAudio.Visibility = Visibility.Visible;
                dimsSeperatorAudioInput.Visibility = Visibility.Visible;
                slInputVolume.Visibility =Visibility.Visible;
                lblInputVolume.Visibility = Visibility.Visible;
                slOutputVolume.Visibility = Visibility.Visible;
                lblOutputVolume.Visibility = Visibility.Visible;
                if (recordInputAudio)
                {
                    audioInputs.Visibility = Visibility.Visible;
                }


            }
        }
    }
}
