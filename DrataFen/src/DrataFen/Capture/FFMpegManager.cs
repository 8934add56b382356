using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using DrataFen.Config;
using DrataFen.FFmpeg;
using Microsoft.Win32;

namespace DrataFen.Capture
{
    /// <summary>
    /// Finds, installs and configures ffmpeg.
    /// </summary>
    public static class FFMpegManager
    {
        private static string InstallPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");

        /// <summary>
        /// ffmpeg beside the program, else the first one on PATH; null when there is none.
        /// </summary>
        private static string FFmpegPath =>
            new[] { AppDomain.CurrentDomain.BaseDirectory }
                .Concat((Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator).Select(d => d.Trim('"')))
                .Where(d => d.Length > 0)
                .SelectMany(d => new[] { Path.Combine(d, "ffmpeg.exe"), Path.Combine(d, "ffmpeg") })
                .FirstOrDefault(File.Exists);

        public static bool FFMpegAvail => FFmpegPath != null;

        public static FFmpegOptions GetFFmpegOptions()
        {
            return new FFmpegOptions { FFmpegPath = FFmpegPath };
        }

        /// <summary>
        /// Downloads ffmpeg into the program's folder. The download is a zip holding ffmpeg.exe somewhere inside.
        /// </summary>
        public static void InstallOrUpdate()
        {
            string zipPath = Path.GetTempFileName();
            using (var client = new WebClient())
            {
                client.DownloadFile(AppConfig.ffmpeg_download_url, zipPath);
            }
            using (var zip = new ZipArchive(File.OpenRead(zipPath)))
            using (Stream exe = zip.Entries.First(e => e.Name.Equals("ffmpeg.exe", StringComparison.OrdinalIgnoreCase)).Open())
            using (Stream target = File.Create(InstallPath))
            {
                exe.CopyTo(target);
            }
            File.Delete(zipPath);
        }

        /// <summary>
        /// Marks ffmpeg as DPI aware, so gdigrab takes the capture area in device pixels on scaled screens.
        /// </summary>
        public static void ExecuteHighDpiPropertyFix()
        {
            using (RegistryKey layers = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers"))
            {
                layers.SetValue(FFmpegPath, "~ HIGHDPIAWARE");
            }
        }
    }
}
