using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DrataFen.Capture;

namespace DrataFen.Helpers
{
    /// <summary>
    /// DirectShow audio devices as ffmpeg sees them.
    /// </summary>
    public static class DirectShowHelper
    {
        /// <summary>
        /// None while ffmpeg is missing: the program asks before ffmpeg is installed on a first start.
        /// </summary>
        public static IEnumerable<string> GetAudioDevices()
        {
            if (!FFMpegManager.FFMpegAvail)
                return Enumerable.Empty<string>();
            using (Process ffmpeg = Process.Start(new ProcessStartInfo(FFMpegManager.GetFFmpegOptions().FFmpegPath, "-hide_banner -list_devices true -f dshow -i dummy")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true,
                // ffmpeg writes the device names in UTF-8.
                StandardErrorEncoding = Encoding.UTF8
            }))
            {
                string output = ffmpeg.StandardError.ReadToEnd();
                ffmpeg.WaitForExit();
                return ParseAudioDevices(output);
            }
        }

        /// <summary>
        /// Reads the device list ffmpeg prints. Newer builds mark each device '"name" (audio)'; older ones list the
        /// audio devices after a "DirectShow audio devices" heading.
        /// </summary>
        internal static List<string> ParseAudioDevices(string ffmpegOutput)
        {
            var devices = new List<string>();
            bool audioSection = false;
            foreach (string line in ffmpegOutput.Split('\n'))
            {
                if (line.Contains("DirectShow audio devices"))
                    audioSection = true;
                else if (line.Contains("DirectShow video devices"))
                    audioSection = false;
                Match device = Regex.Match(line, "\\]\\s+\"(.+)\"(\\s+\\((.+)\\))?\\s*$");
                if (device.Success && (device.Groups[3].Success ? device.Groups[3].Value.Contains("audio") : audioSection))
                    devices.Add(device.Groups[1].Value);
            }
            return devices;
        }

        /// <summary>
        /// True when the system-audio device (virtual-audio-capturer) is present.
        /// </summary>
        public static bool CheckIfCanRecordAudio()
        {
            return GetAudioDevices().Contains("virtual-audio-capturer");
        }
    }
}
