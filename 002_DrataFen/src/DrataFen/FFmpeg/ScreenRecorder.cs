using System;

namespace DrataFen.FFmpeg
{
    /// <summary>
    /// Records the screen with ffmpeg.
    /// </summary>
    public class ScreenRecorder : IDisposable
    {
        public ScreenRecorder(ScreenRecordOutput output, ScreencastOptions options, Screenshot screenshot, System.Drawing.Rectangle captureArea)
        {
            Options = options;
        }

        public ScreencastOptions Options { get; }

        public void StartRecording(bool withCursor)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The output's timeline runs on through a pause; the paused spans are cut out afterwards.
        /// </summary>
        public void PauseRecording()
        {
            throw new NotImplementedException();
        }

        public void ResumeRecording()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Safe to call more than once and when nothing was started.
        /// </summary>
        public void StopRecording()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs ffmpeg with the arguments and returns when it has exited.
        /// </summary>
        public void RunCommand(string ffmpegArguments)
        {
            throw new NotImplementedException();
        }

        public bool FFmpegEncodeAsGIF(string inputPath, string outputPath, bool lowQuality)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
