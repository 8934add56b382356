using DrataFen.Capture;
using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Extensions;
using DrataFen.FFmpeg;
using DrataFen.Hotkey;
using DrataFen.Models;
using DrataFen.Windows.Controls;
using Gma.System.MouseKeyHook;
using Solvivia.SiliconCore.TeamsIntegration.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;

namespace DrataFen.Windows
{
    /// <summary>
    /// The window's state that the other pieces share, and its construction.
    /// </summary>
    public partial class RegionRecordWindow : Window
    {
        /// <summary>
        /// Records the region that the mode gives: RegionRecording lets the user drag one,
        /// FullscreenRecording takes the whole desktop and ActiveScreenRecording the screen under the
        /// cursor.
        /// </summary>
        public RegionRecordWindow(HotkeyType mode, bool startRightAway = false)
        {
            InitializeComponent();
            using (var desktop = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                IntPtr hdc = desktop.GetHdc();
                scalingFactor = GetDeviceCaps(hdc, (int)DeviceCap.DESKTOPVERTRES) / (double)GetDeviceCaps(hdc, (int)DeviceCap.VERTRES);
                bigX = (uint)GetDeviceCaps(hdc, (int)DeviceCap.LOGPIXELSY);
                desktop.ReleaseHdc(hdc);
            }
            showResizeButtons = mode == HotkeyType.RegionRecording;
            filename = CaptureTasks.getCaptureNameStamp() + (AppConfig.output_type == OutputType.Gif ? ".gif" : ".mp4");

            // The audio check boxes toggle their flags on every change, so they are set before the Init
            // methods read the flags from AppConfig.
            checkRecordAudio.IsChecked = AppConfig.record_audio;
            checkRecordInputAudio.IsChecked = AppConfig.record_input_audio;
            audioInputs.ItemsSource = App.AudioDevices;
            checkShowClicks.IsChecked = enableBubbleOnClick = AppConfig.enableBubbleOnClick;
            slOutputVolume.Value = AppConfig.output_audio_volume;
            slInputVolume.Value = AppConfig.input_audio_volume;
            lblOutputVolume.Content = AppConfig.output_audio_volume.ToString("0", System.Globalization.CultureInfo.InvariantCulture);
            lblInputVolume.Content = AppConfig.input_audio_volume.ToString("0", System.Globalization.CultureInfo.InvariantCulture);
            m_GlobalHook = Hook.GlobalEvents();
            m_GlobalHook.MouseDown += M_GlobalHook_MouseDown;

            if (mode == HotkeyType.RegionRecording)
            {
                InitializeRegionRecording();
            }
            else
            {
                // The fixed-region Init methods step State on to Selected.
                State = RegionRecordState.Intermediate;
                if (mode == HotkeyType.FullscreenRecording)
                    InitializeFullscreenRecording();
                else
                    InitializeCurrentScreenCapture(startRightAway);
            }
            IsInit = true;
        }

        // Fields, so that the drag and size code can change X and Y in place.
        Point Cut_tl_, Cut_br_;
        Point p1, p2, last;
        double errX, errY;
        DragMode dragMode;
        RegionCapture.LimitDrag limitDrag;
        bool isDrag, initialized, selectionMade;
        bool regionRecord, fullScreenRecord, showResizeButtons;
        IEnumerable<SimpleWindowInfo> rectSet;

        double scalingFactor, initialScaling;
        bool differentScalingFactors;
        uint bigX;

        int fps;
        RecordingQualityOption recordingQualityOption;
        bool scaleRecording;
        int recordingScaleX, recordingScaleY;
        bool recordAudio, recordInputAudio;
        bool enableBubbleOnClick;
        bool IsInit;

        ScreenRecorder sr;
        System.Timers.Timer recordingTimer = new System.Timers.Timer();
        Stopwatch timer = new Stopwatch();
        Stopwatch waitTimer = new Stopwatch();
        TimeSpan recordingSeconds, waitingSeconds, firstTime, secondTime;
        List<Tuple<TimeSpan, TimeSpan>> trimmingTimeStamps = new List<Tuple<TimeSpan, TimeSpan>>();
        Tuple<System.Drawing.Image, string> lastCapture;
        bool FileSizeExceeded;
        bool stoppedWhilePaused;
        // Set when the window closes; a countdown still running then starts no recorder.
        bool closed;
        DispatcherTimer t;
        DateTime start;

        System.Windows.Shapes.Rectangle rect, clickableRect;
        System.Windows.Controls.Label countDownText;
        RadBusyIndicator RadBusyIndicator = new RadBusyIndicator();
        RadCallout radcallout, zalsavexCreateNewCallout;
        IKeyboardMouseEvents m_GlobalHook;

        // A hit-testable brush that is nearly invisible, so the empty overlay still takes the mouse.
        Brush notTransparent = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
        // Tool buttons are compared with this instance by reference.
        Brush highlightBrush = new SolidColorBrush(Color.FromRgb(0x00, 0xAD, 0xEF));
        Brush solviviabluebrush = new SolidColorBrush(Color.FromRgb(0x00, 0xAD, 0xEF));

        System.Drawing.Image baseImage;
        double DrawingThickness;
        string drawingColor, pencilColor;
        int pencilThickness;
        Color bgCol = (Color)ColorConverter.ConvertFromString(AppConfig.default_drawing_color);
        // Nothing offers another width, so arrows and boxes take the configured one.
        int[] LineWidths = { AppConfig.default_line_width };
        int CurrentLineWidthIdx = 0;
        IEnumerable<System.Drawing.FontFamily> FontFamilies = System.Drawing.FontFamily.Families;
        int nextStep = 1;
        bool toggled = true;

        ShapeWrapper Placed;
        ArrowShape PlacedArrowShape;
        FreehandShape PlacedFreeHand;
        Func<ShapeWrapper> ShapeProvider;
        Func<ArrowShape> ArrowShapeProvider;
        Func<FreehandShape> FreeHandShapeProvider;

        /// <summary>
        /// Read by the creator after Close: the target file and, for a Teams share, where it goes.
        /// </summary>
        public string filename;
        public Channel selectedChannel;
        public Organization selectedOrg;
        public Team selectedTeam;
        public string optionalMessage;
        public bool includeAttachment;

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);

        private void M_GlobalHook_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (enableBubbleOnClick)
            {
                Dispatcher.BeginInvoke(new Action(() => ClickBubble(e.Button)));
            }
        }

        /// <summary>
        /// True when the monitors do not all use the same effective DPI.
        /// </summary>
        private bool DifferentScalingFactors()
        {
            return Screen.AllScreens.Select(s => { s.GetDpi(DpiType.Effective, out uint dpiX, out _); return dpiX; }).Distinct().Count() > 1;
        }

        /// <summary>
        /// Scaling of the monitor under the cursor, e.g. 1.5 at 144 DPI.
        /// </summary>
        private double getScalingFactorForCurrentActiveScreen()
        {
            Screen.FromPoint(System.Windows.Forms.Control.MousePosition).GetDpi(DpiType.Effective, out uint dpiX, out _);
            return dpiX / 96.0;
        }
    }
}
