using DrataFen.Config;
using DrataFen.Enums;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace DrataFen.Updater
{
    /// <summary>
    /// Checks for and installs new versions. The update feed is on the Meldingensysteem service:
    /// api/update/latest gives the latest version and the url of its installer.
    /// </summary>
    public static class PackageUpdater
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Available with the feed's version when it is newer than the running one; otherwise
        /// UpToDate with the running version, also when the feed cannot be reached.
        /// </summary>
        public static async Task<(UpdateState, Version)> CheckForUpdateZalsavex()
        {
            Version running = Assembly.GetExecutingAssembly().GetName().Version;
            try
            {
                (Version latest, _) = await GetLatest().ConfigureAwait(false);
                return latest > running ? (UpdateState.Available, latest) : (UpdateState.UpToDate, running);
            }
            catch (HttpRequestException)
            {
                return (UpdateState.UpToDate, running);
            }
        }

        /// <summary>
        /// Downloads the installer into the temp folder, runs it once this process has ended and
        /// starts the installed program again. On failure the progress dialog is closed and the
        /// program goes on.
        /// </summary>
        public static async Task ApplyUpdate(Version latest, ProgressDialogController controller)
        {
            try
            {
                (_, string installerUrl) = await GetLatest().ConfigureAwait(false);
                controller.SetMessage($"Downloading version {latest}...");
                string path = Path.Combine(Path.GetTempPath(), $"DrataFen-{latest}.msi");
                File.WriteAllBytes(path, await client.GetByteArrayAsync(installerUrl).ConfigureAwait(false));
                controller.SetMessage("Installing the update...");
                string exe = Assembly.GetEntryAssembly().Location;
                Process.Start(new ProcessStartInfo("cmd.exe", $"/c start /wait msiexec /i \"{path}\" /passive & start \"\" \"{exe}\"")
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                });
                App.MainScreen.Dispatcher.Invoke(() =>
                {
                    App.MainScreen.shouldClose = true;
                    App.ShutDown();
                });
            }
            catch (Exception)
            {
                await controller.CloseAsync();
            }
        }

        private static async Task<(Version, string)> GetLatest()
        {
            JObject latest = JObject.Parse(await client.GetStringAsync(AppConfig.zalsavex_base_url.TrimEnd('/') + "/api/update/latest").ConfigureAwait(false));
            return (Version.Parse((string)latest["version"]), (string)latest["installerUrl"]);
        }
    }
}
