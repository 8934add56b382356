using System;
using DrataFen.FFmpeg;

namespace DrataFen.Capture
{
    /// <summary>
    /// Finds, installs and configures ffmpeg.
    /// </summary>
    public static class FFMpegManager
    {
        public static bool FFMpegAvail => throw new NotImplementedException();

        public static FFmpegOptions GetFFmpegOptions()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Downloads ffmpeg into the program's folder.
        /// </summary>
        public static void InstallOrUpdate()
        {
            throw new NotImplementedException();
        }

        public static void ExecuteHighDpiPropertyFix()
        {
            throw new NotImplementedException();
        }
    }
}
