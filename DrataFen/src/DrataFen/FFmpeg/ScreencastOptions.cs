using DrataFen.Enums;

namespace DrataFen.FFmpeg
{
    /// <summary>
    /// Options of one screen recording.
    /// </summary>
    public class ScreencastOptions
    {
        public FFmpegOptions FFmpeg { get; set; }
        public string OutputPath { get; set; }
        public int FPS { get; set; }
        public bool IsRecording { get; set; }
        public RecordingQualityOption RecordingQualityOption { get; set; }
        public bool RecordAudio { get; set; }
        public bool RecordInput { get; set; }
        public string RecordInputDevice { get; set; }
        /// <summary>
        /// Volumes are fractions, 1 being the device's own level.
        /// </summary>
        public decimal RecordAudioVolume { get; set; }
        public decimal InputAudioVolume { get; set; }
        public bool ScaleRecording { get; set; }
        public int ScaleRecordingX { get; set; }
        public int ScaleRecordingY { get; set; }
        /// <summary>
        /// The grabbed area in desktop pixels.
        /// </summary>
        public System.Drawing.Rectangle CaptureArea { get; set; }
    }
}
