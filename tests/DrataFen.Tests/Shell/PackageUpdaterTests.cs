/*
 * Checks PackageUpdater.CheckForUpdateZalsavex against a local feed server. Each test writes a
 * JSON feed into a temp file, serves it from a MeldingensysteemServer and points the
 * zalsavex_base_url setting of the executable's config at that server. Dispose puts the saved
 * setting back, stops the server and deletes the file. The collection attribute groups the class
 * with the other tests that save this config file, so none of them run concurrently. Each expected
 * result pairs an UpdateState with a version derived from the running assembly's own version.
 */
using System;
using System.Configuration;
using System.IO;
using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Updater;
using Stubs;
using Xunit;

namespace DrataFen.Tests.Shell
{
    /// <summary>
    /// The update check against the feed of the loopback Meldingensysteem stand-in at zalsavex_base_url.
    /// </summary>
    [Collection("AppConfig")]
    public class PackageUpdaterTests : IDisposable
    {
        /// <summary>
        /// Version of the assembly that holds PackageUpdater; every published version is derived
        /// from it, so the tests hold for any build number.
        /// </summary>
        private static readonly Version Running = typeof(PackageUpdater).Assembly.GetName().Version;
        private readonly string seed = Path.GetTempFileName();
        /// <summary>
        /// Read when the instance is built, before any Publish rewrites it, so Dispose can restore
        /// the value it started with.
        /// </summary>
        private readonly string baseUrl = AppConfig.zalsavex_base_url;
        private MeldingensysteemServer server;

        private void Publish(string update)
        {
            // Callers pass only the members, and this wraps them in braces; Publish("") writes
            // "{}", an object with no update entry.
            File.WriteAllText(seed, "{" + update + "}");
            server = new MeldingensysteemServer(seed);
            // Port 0 lets the server take any free port; BaseUrl then reports the address it
            // actually got.
            server.Start(0);
            SetBaseUrl(server.BaseUrl);
        }

        private static void SetBaseUrl(string url)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The indexer finds no entry for an absent key, so the config file must already define
            // zalsavex_base_url.
            config.AppSettings.Settings["zalsavex_base_url"].Value = url;
            config.Save();
        }

        public void Dispose()
        {
            SetBaseUrl(baseUrl);
            // The server field is set only by Publish, hence the null check.
            server?.Stop();
            File.Delete(seed);
        }

        [Fact]
        public void NewerVersionIsAvailable()
        {
            var newer = new Version(Running.Major, Running.Minor, Running.Build, Running.Revision + 1);
            Publish($"\"update\": {{ \"version\": \"{newer}\", \"installer\": \"setup.msi\" }}");

            Assert.Equal((UpdateState.Available, newer), PackageUpdater.CheckForUpdateZalsavex().Result);
        }

        [Fact]
        public void SameVersionIsUpToDate()
        {
            Publish($"\"update\": {{ \"version\": \"{Running}\", \"installer\": \"setup.msi\" }}");

            Assert.Equal((UpdateState.UpToDate, Running), PackageUpdater.CheckForUpdateZalsavex().Result);
        }

        [Fact]
        public void UnpublishedOrUnreachableFeedIsUpToDate()
        {
            // Serves "{}": the feed answers but publishes no update.
            Publish("");
            Assert.Equal((UpdateState.UpToDate, Running), PackageUpdater.CheckForUpdateZalsavex().Result);

            // Once stopped the feed is unreachable, and the check must still report UpToDate with
            // the running version instead of failing.
            server.Stop();
            Assert.Equal((UpdateState.UpToDate, Running), PackageUpdater.CheckForUpdateZalsavex().Result);
        }
    }
}
