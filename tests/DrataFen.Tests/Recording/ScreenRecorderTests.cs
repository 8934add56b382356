/*
 * Runs ScreenRecorder against the real ffmpeg and ffprobe found on PATH. The argument tests
 * compare the exact command lines built from ScreencastOptions. Other tests swap the gdigrab and
 * dshow inputs for lavfi sources, then run the result and check it with ffprobe. They also cover
 * GIF encoding, joining kept time spans, and stopping a recorder that never started. Each instance
 * works in its own temporary folder, deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using DrataFen.Capture;
using DrataFen.Enums;
using DrataFen.FFmpeg;
using Xunit;

namespace DrataFen.Tests.Recording
{
    /// <summary>
    /// The recorder against the real ffmpeg (found on PATH); lavfi test sources stand in for gdigrab and dshow.
    /// </summary>
    [Collection("FFmpeg")]
    public class ScreenRecorderTests : IDisposable
    {
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose() => Directory.Delete(dir, true);

        private static ScreenRecorder Recorder(string output, Action<ScreencastOptions> set = null)
        {
            // The defaults are 30 fps and a 640x480 area at (105,205). The callback changes the
            // options before the recorder is built.
            var options = new ScreencastOptions
            {
                FFmpeg = FFMpegManager.GetFFmpegOptions(),
                OutputPath = output,
                FPS = 30,
                CaptureArea = new Rectangle(105, 205, 640, 480)
            };
            set?.Invoke(options);
            return new ScreenRecorder(ScreenRecordOutput.FFmpeg, options, new Screenshot(), options.CaptureArea);
        }

        private string Clip(string name, int seconds)
        {
            string path = Path.Combine(dir, name);
            // Makes a 64x48, 10 fps test pattern of the given length, for use as the input to
            // other tests.
            Recorder(path).RunCommand($"-f lavfi -i testsrc=size=64x48:rate=10 -t {seconds} -pix_fmt yuv420p \"{path}\"");
            return path;
        }

        /// <summary>
        /// Stream codecs and sizes, then the duration, as ffprobe reads them.
        /// </summary>
        private static string Probe(string path)
        {
            // With csv=p=0, ffprobe prints one line per stream and then the duration. For example,
            // one video and one audio stream give "h264,64,48 aac 1.000000".
            var ffprobe = Process.Start(new ProcessStartInfo("ffprobe", $"-v error -show_entries stream=codec_name,width,height:format=duration -of csv=p=0 \"{path}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            string output = ffprobe.StandardOutput.ReadToEnd();
            ffprobe.WaitForExit();
            return output.Replace("\n", " ").Trim();
        }

        [Fact]
        public void ArgumentsFollowTheOptions()
        {
            // The argument true shows as -draw_mouse 1. The default quality is crf 28 with no
            // audio.
            Assert.Equal("-f gdigrab -framerate 30 -draw_mouse 1 -offset_x 105 -offset_y 205 -video_size 640x480 -i desktop"
                + " -c:v libx264 -preset ultrafast -crf 28 -pix_fmt yuv420p \"r.mp4\"",
                Recorder("r.mp4").GetArguments(true));

            // High quality gives crf 18. A negative offset is written as it is. With both system
            // audio and input enabled, each input is given its own volume and the two are mixed
            // with amix, then mapped alongside the video.
            Assert.Equal("-f gdigrab -framerate 15 -draw_mouse 0 -offset_x -1915 -offset_y 5 -video_size 3830x1070 -i desktop"
                + " -f dshow -i audio=\"virtual-audio-capturer\" -f dshow -i audio=\"Microphone (USB)\""
                + " -filter_complex \"[1:a]volume=0.75[a1];[2:a]volume=0.5[a2];[a1][a2]amix=inputs=2[a]\" -map 0:v -map \"[a]\""
                + " -vf scale=1280:720 -c:v libx264 -preset ultrafast -crf 18 -pix_fmt yuv420p -c:a aac \"f.mp4\"",
                Recorder("f.mp4", o =>
                {
                    o.FPS = 15;
                    o.CaptureArea = new Rectangle(-1915, 5, 3830, 1070);
                    o.RecordingQualityOption = RecordingQualityOption.High;
                    o.RecordAudio = o.RecordInput = true;
                    o.RecordInputDevice = "Microphone (USB)";
                    o.RecordAudioVolume = 0.75m;
                    o.InputAudioVolume = 0.5m;
                    o.ScaleRecording = true;
                    o.ScaleRecordingX = 1280;
                    o.ScaleRecordingY = 720;
                }).GetArguments(false));

            // With only an input device, a plain -af volume filter is used instead of a mix.
            Assert.Contains("-i desktop -f dshow -i audio=\"Mic\" -af volume=0.3 -c:v",
                Recorder("m.mp4", o => { o.RecordInput = true; o.RecordInputDevice = "Mic"; o.InputAudioVolume = 0.3m; }).GetArguments(true));
        }

        [Fact]
        public void RecordingArgumentsRunToAPlayableMp4()
        {
            string output = Path.Combine(dir, "rec.mp4");
            ScreenRecorder recorder = Recorder(output, o =>
            {
                o.RecordAudio = o.RecordInput = true;
                o.RecordInputDevice = "Mic";
                o.RecordAudioVolume = o.InputAudioVolume = 0.5m;
                o.ScaleRecording = true;
                o.ScaleRecordingX = 64;
                o.ScaleRecordingY = 48;
            });
            // Swaps the screen grab for a 100x80 one-second test pattern and each dshow input for
            // a sine tone. The 64x48 scale must still apply to the output.
            string args = Regex.Replace(recorder.GetArguments(true), "-f gdigrab .* -i desktop", "-f lavfi -t 1 -i testsrc=size=100x80:rate=10");
            recorder.RunCommand(Regex.Replace(args, "-f dshow -i audio=\"[^\"]*\"", "-f lavfi -t 1 -i sine"));

            Assert.Equal("h264,64,48 aac 1.000000", Probe(output));
        }

        [Fact]
        public void EncodesAGif()
        {
            string gif = Path.Combine(dir, "clip.gif");

            // FFmpegEncodeAsGIF returns true on success, and the GIF keeps the clip's 64x48 size.
            Assert.True(Recorder(null).FFmpegEncodeAsGIF(Clip("clip.mp4", 1), gif, true));
            Assert.StartsWith("gif,64,48", Probe(gif));
        }

        [Fact]
        public void JoinsTheKeptSpansAndDropsTheRecording()
        {
            string recording = Clip("rec.mp4", 3);
            string joined = Path.Combine(dir, "joined.mp4");

            // Keeping 0 to 1 s and 2 to 3 s of a 3 s clip should give 2 s of output. The source
            // recording is deleted afterwards.
            Recorder(recording).JoinSegments(new List<Tuple<TimeSpan, TimeSpan>>
            {
                Tuple.Create(TimeSpan.Zero, TimeSpan.FromSeconds(1)),
                Tuple.Create(TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(3))
            }, joined);

            Assert.Equal("h264,64,48 2.000000", Probe(joined));
            Assert.False(File.Exists(recording));
        }

        [Fact]
        public void JoiningFailsWhenFfmpegMakesNoSegment()
        {
            // With no input file, ffmpeg writes no segment, and joining throws
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => Recorder(Path.Combine(dir, "missing.mp4")).JoinSegments(
                new List<Tuple<TimeSpan, TimeSpan>> { Tuple.Create(TimeSpan.Zero, TimeSpan.FromSeconds(1)) }, Path.Combine(dir, "out.mp4")));
        }

        [Fact]
        public void StoppingWhatNeverStartedDoesNothing()
        {
            ScreenRecorder recorder = Recorder("never.mp4");
            // Calling StopRecording twice and then Dispose on a recorder that never started must
            // not throw, and that is the whole test.
            recorder.StopRecording();
            recorder.StopRecording();
            recorder.Dispose();
        }
    }
}
