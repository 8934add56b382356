using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using DrataFen.Enums;

namespace DrataFen.FFmpeg
{
    /// <summary>
    /// Records the screen with ffmpeg.
    /// </summary>
    public class ScreenRecorder : IDisposable
    {
        private readonly object sync = new object();
        private Process process;
        private bool paused;

        public ScreenRecorder(ScreenRecordOutput output, ScreencastOptions options, Screenshot screenshot, System.Drawing.Rectangle captureArea)
        {
            Options = options;
        }

        public ScreencastOptions Options { get; }

        [DllImport("ntdll.dll")]
        private static extern int NtSuspendProcess(IntPtr processHandle);

        [DllImport("ntdll.dll")]
        private static extern int NtResumeProcess(IntPtr processHandle);

        /// <summary>
        /// gdigrab of the capture area, then the system sound (virtual-audio-capturer) and the microphone from
        /// DirectShow at their volumes, mixed when both are on.
        /// </summary>
        internal string GetArguments(bool withCursor)
        {
            ScreencastOptions o = Options;
            var args = new StringBuilder();
            args.AppendFormat("-f gdigrab -framerate {0} -draw_mouse {1} -offset_x {2} -offset_y {3} -video_size {4}x{5} -i desktop",
                o.FPS, withCursor ? 1 : 0, o.CaptureArea.X, o.CaptureArea.Y, o.CaptureArea.Width, o.CaptureArea.Height);
            var volumes = new List<decimal>();
            if (o.RecordAudio)
            {
                args.Append(" -f dshow -i audio=\"virtual-audio-capturer\"");
                volumes.Add(o.RecordAudioVolume);
            }
            if (o.RecordInput)
            {
                args.AppendFormat(" -f dshow -i audio=\"{0}\"", o.RecordInputDevice);
                volumes.Add(o.InputAudioVolume);
            }
            if (volumes.Count == 1)
                args.AppendFormat(CultureInfo.InvariantCulture, " -af volume={0}", volumes[0]);
            else if (volumes.Count == 2)
                args.AppendFormat(CultureInfo.InvariantCulture, " -filter_complex \"[1:a]volume={0}[a1];[2:a]volume={1}[a2];[a1][a2]amix=inputs=2[a]\" -map 0:v -map \"[a]\"", volumes[0], volumes[1]);
            if (o.ScaleRecording)
                args.AppendFormat(" -vf scale={0}:{1}", o.ScaleRecordingX, o.ScaleRecordingY);
            args.AppendFormat(" -c:v libx264 -preset ultrafast -crf {0} -pix_fmt yuv420p", o.RecordingQualityOption == RecordingQualityOption.High ? 18 : 28);
            if (volumes.Count > 0)
                args.Append(" -c:a aac");
            args.AppendFormat(" \"{0}\"", o.OutputPath);
            return args.ToString();
        }

        private Process Start(string arguments)
        {
            return Process.Start(new ProcessStartInfo(Options.FFmpeg.FFmpegPath, "-hide_banner -loglevel error -y " + arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true
            });
        }

        public void StartRecording(bool withCursor)
        {
            lock (sync)
            {
                process = Start(GetArguments(withCursor));
            }
        }

        /// <summary>
        /// The output's timeline runs on through a pause; the paused spans are cut out afterwards.
        /// ffmpeg is suspended, so its next frame after the resume is stamped with the time it is taken.
        /// </summary>
        public void PauseRecording()
        {
            lock (sync)
            {
                if (process != null && !paused)
                {
                    NtSuspendProcess(process.Handle);
                    paused = true;
                }
            }
        }

        public void ResumeRecording()
        {
            lock (sync)
            {
                if (process != null && paused)
                {
                    NtResumeProcess(process.Handle);
                    paused = false;
                }
            }
        }

        /// <summary>
        /// Safe to call more than once and when nothing was started. "q" makes ffmpeg finish the file.
        /// </summary>
        public void StopRecording()
        {
            lock (sync)
            {
                if (process == null || process.HasExited)
                    return;
                ResumeRecording();
                process.StandardInput.Write("q");
                process.StandardInput.Flush();
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Runs ffmpeg with the arguments and returns when it has exited.
        /// </summary>
        public void RunCommand(string ffmpegArguments)
        {
            Run(ffmpegArguments);
        }

        private int Run(string ffmpegArguments)
        {
            using (Process p = Start(ffmpegArguments))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /// <summary>
        /// usePalette builds a palette from the video in a first pass, which gives truer colours.
        /// </summary>
        public bool FFmpegEncodeAsGIF(string inputPath, string outputPath, bool usePalette)
        {
            if (!usePalette)
                return Run("-i \"" + inputPath + "\" \"" + outputPath + "\"") == 0;
            string palette = Path.ChangeExtension(Path.GetTempFileName(), "png");
            return Run("-i \"" + inputPath + "\" -vf palettegen \"" + palette + "\"") == 0
                && Run("-i \"" + inputPath + "\" -i \"" + palette + "\" -lavfi paletteuse \"" + outputPath + "\"") == 0;
        }

        /// <summary>
        /// Cuts each kept span of the recording into its own temp file and joins them into outputPath.
        /// The recording itself is deleted.
        /// </summary>
        public void JoinSegments(List<Tuple<TimeSpan, TimeSpan>> trimmingTimeStamps, string outputPath)
        {
            List<string> tmpFiles = new List<string>();
            foreach (var timeStamp in trimmingTimeStamps)
            {
                string tmpFile =
                    Path.ChangeExtension(Path.GetTempFileName(),
                        "mp4");
                // The path goes into the list with forward slashes. Only the file name
                // is written to the concat list further on, so the separator style
                // does not matter there.
                tmpFiles.Add(tmpFile.Replace('\\', '/'));
                // -t takes a duration, so it is end minus start. Example: the span
                // (12, 20) becomes -ss 12 -t 8.
                string command = string.Format("-i \"{0}\" -ss {1} -t {2} \"{3}\"", Options.OutputPath,
                    timeStamp.Item1, timeStamp.Item2 - timeStamp.Item1, tmpFile);
                RunCommand(command);

                if (!File.Exists(tmpFile)) throw new FileNotFoundException("ffmpeg made no segment", tmpFile);
            }

            // The source recording is deleted only after every segment file exists.
            // The attribute is reset first, because File.Delete throws on a read-only
            // file.
            File.SetAttributes(Options.OutputPath, FileAttributes.Normal);
            File.Delete(Options.OutputPath);
            while (File.Exists(Options.OutputPath)) ;

            // Each line in the concat list is "file 'name'". The segment files are
            // named without a directory, so ffmpeg looks for them beside the list
            // file, which is also created in the temp folder.
            var str = new StringBuilder();

            foreach (var tmpFile in tmpFiles)
                str.AppendLine("file '" + Path.GetFileName(tmpFile) + "'");

            string tmpFilePath = Path.ChangeExtension(Path.GetTempFileName(), "txt");
            File.WriteAllText(tmpFilePath,
                str.ToString());
            while (!File.Exists(tmpFilePath)) ;

            // -safe 0 lets the concat demuxer accept the list's path entries. -c copy
            // joins the segments without re-encoding them, so the segments must share
            // one codec setup, which they do because all come from the same source
            // file.
            string mergeCommand = "-f concat -safe 0 -i \"" + tmpFilePath.Replace('\\', '/') + "\" -c copy \"" +
                                  outputPath + "\"";
            RunCommand(mergeCommand);

            if (!File.Exists(outputPath)) throw new FileNotFoundException("ffmpeg joined nothing", outputPath);
        }

        public void Dispose()
        {
            StopRecording();
            process?.Dispose();
            process = null;
        }
    }
}
