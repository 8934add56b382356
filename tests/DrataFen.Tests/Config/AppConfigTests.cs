/*
 * Reads AppConfig against the shipped defaults and writes values back through its static
 * properties. The old values are restored in the finally block. The last step removes one key from
 * the per-user file on disk, so the next write has to add the key instead of updating it.
 */
using System.Configuration;
using DrataFen.Config;
using Xunit;

namespace DrataFen.Tests.Config
{
    /// <summary>
    /// AppConfig against the program's shipped App.config (linked as this assembly's config).
    /// </summary>
    [Collection("AppConfig")]
    public class AppConfigTests
    {
        [Fact]
        public void ReadsShippedDefaultsAndKeepsWrittenValues()
        {
            // Validates the config before anything is read.
            AppConfig.CheckIfValidConfig();
            Assert.Equal("Segoe UI", AppConfig.defaultFontName);
            Assert.Equal(30u, AppConfig.rec_fps);

            uint quality = AppConfig.jpeg_qual;
            string org = AppConfig.defaultOrgName;
            try
            {
                AppConfig.jpeg_qual = 75;
                AppConfig.defaultOrgName = "Contoso";
                Assert.Equal(75u, AppConfig.jpeg_qual);
                Assert.Equal("Contoso", AppConfig.defaultOrgName);

                // A key the per-user file does not hold yet takes the written value.
                var user = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = AppConfig.ExtConfigPoint }, ConfigurationUserLevel.None);
                // Save writes the removal to the per-user file before AppConfig writes the key
                // again.
                user.AppSettings.Settings.Remove("jpeg_qual");
                user.Save();
                AppConfig.jpeg_qual = 60;
                Assert.Equal(60u, AppConfig.jpeg_qual);
            }
            finally
            {
                AppConfig.jpeg_qual = quality;
                AppConfig.defaultOrgName = org;
            }
        }
    }
}
