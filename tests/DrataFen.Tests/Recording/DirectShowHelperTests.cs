/*
 * Checks how audio device names are read from ffmpeg's DirectShow listing. Two layouts are
 * covered: one that tags each device with its type in parentheses, and one that groups devices
 * under video and audio headings. ListedByFFmpeg puts a shell script named ffmpeg first on PATH,
 * and the script prints a prepared list to stderr. GetAudioDevices then runs the whole way through
 * with a non-UTF-8 console code page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using DrataFen.Helpers;
using Xunit;

namespace DrataFen.Tests.Recording
{
    /// <summary>
    /// Sharing the "FFmpeg" collection with ScreenRecorderTests keeps the PATH change here from
    /// reaching those tests while they run.
    /// </summary>
    [Collection("FFmpeg")]
    public class DirectShowHelperTests
    {
        [Fact]
        public void ReadsAudioDevicesFromEitherListFormatAndNamesInUtf8()
        {
            // Only the "(audio)" lines count. The video and "(none)" devices and the Alternative
            // name lines must be skipped, and the ® and ü must survive intact.
            const string newer = "[dshow @ 0000020c] \"Integrated Camera\" (video)\r\n"
                + "[dshow @ 0000020c]   Alternative name \"@device_pnp_\\\\?\\usb#vid_04f2\"\r\n"
                + "[dshow @ 0000020c] \"OBS Virtual Camera\" (none)\r\n"
                + "[dshow @ 0000020c] \"Microphone (Realtek(R) Audio)\" (audio)\r\n"
                + "[dshow @ 0000020c]   Alternative name \"@device_cm_{33D9A762}\\wave_{7C4B}\"\r\n"
                + "[dshow @ 0000020c] \"Microfoon (Logitech® Bürobox)\" (audio)\r\n"
                + "[dshow @ 0000020c] \"virtual-audio-capturer\" (audio)\r\n"
                + "dummy: Immediate exit requested\r\n";
            // Here only the devices after the "DirectShow audio devices" heading are audio
            // devices.
            const string older = "[dshow @ 00e4a2c0] DirectShow video devices (some may be both video and audio devices)\r\n"
                + "[dshow @ 00e4a2c0]  \"Integrated Camera\"\r\n"
                + "[dshow @ 00e4a2c0]     Alternative name \"@device_pnp_\\\\?\\usb#vid_04f2\"\r\n"
                + "[dshow @ 00e4a2c0] DirectShow audio devices\r\n"
                + "[dshow @ 00e4a2c0]  \"Microphone (Realtek High Defini\"\r\n"
                + "[dshow @ 00e4a2c0]     Alternative name \"@device_cm_{33D9A762}\\wave_{7C4B}\"\r\n"
                + "dummy: Immediate exit requested\r\n";

            Assert.Equal(new[] { "Microphone (Realtek(R) Audio)", "Microfoon (Logitech® Bürobox)", "virtual-audio-capturer" }, ListedByFFmpeg(newer));
            Assert.Equal(new[] { "Microphone (Realtek High Defini" }, DirectShowHelper.ParseAudioDevices(older));
        }

        /// <summary>
        /// GetAudioDevices with an ffmpeg (first on PATH) that writes the list in UTF-8 as ffmpeg does, in a process
        /// whose console code page is 850, as a Windows program without a console reads another process's output.
        /// </summary>
        private static List<string> ListedByFFmpeg(string list)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // UTF-8 without a byte-order mark, as ffmpeg writes it.
            File.WriteAllText(Path.Combine(folder, "list.txt"), list, new UTF8Encoding(false));
            File.WriteAllText(Path.Combine(folder, "ffmpeg"), $"#!/bin/sh\ncat '{folder}/list.txt' >&2\n");
            Process.Start("chmod", "+x " + Path.Combine(folder, "ffmpeg")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            var encoding = Console.OutputEncoding;
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
            // Code page 850 would turn ® and ü into other characters, so the expected names only
            // come out if the output is decoded as UTF-8.
            Console.OutputEncoding = Encoding.GetEncoding(850);
            try
            {
                return DirectShowHelper.GetAudioDevices().ToList();
            }
            finally
            {
                // Restored in finally so that a failure does not leave the fake ffmpeg on PATH or
                // the code page changed.
                Console.OutputEncoding = encoding;
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }
    }
}
