/*
 * Round-trips toast activation arguments. Each case builds a query string from an action key and
 * one value key with QueryString, and MyNotificationActivator.ReadArguments must give back the
 * same action and value. The values include spaces, ampersands, equals signs and whole URLs
 * carrying their own query strings, and each must come back unchanged after encoding.
 */
using Microsoft.QueryStringDotNET;
using Xunit;

namespace DrataFen.Tests.Shell
{
    /// <summary>
    /// Toast arguments, built with QueryString as ToastHelper builds them (its toast methods set
    /// App.CurrentToast and so cannot run here), read back by the activator.
    /// </summary>
    public class ToastArgumentsTests
    {
        /// <summary>
        /// The update actions carry an empty value, which must come back as "", unlike the null
        /// given when no value key is present at all.
        /// </summary>
        [Theory]
        [InlineData("updateApplication", "updateArgs", "")]
        [InlineData("remindMeLater", "updateArgs", "")]
        [InlineData("ignoreUntilStartup", "updateArgs", "")]
        [InlineData("restartApplication", "fromButton", "true")]
        [InlineData("restartApplication", "fromButton", "false")]
        [InlineData("viewCopiedImage", "imagePath", @"C:\Users\A B\AppData\Local\Temp\0f8e & co=1.png")]
        [InlineData("openCopiedImageInExplorer", "imagePath", @"C:\Users\A B\AppData\Local\Temp\0f8e & co=1.png")]
        [InlineData("viewSavedImage", "imagePath", @"D:\Pictures\Capture 2024-01-02 10.11.12.png")]
        [InlineData("openSavedImageInExplorer", "imagePath", @"D:\Pictures\Capture 2024-01-02 10.11.12.png")]
        [InlineData("openTeamsLink", "teamsLink", "https://teams.microsoft.com/l/message/19:ab@thread.tacv2/16?groupId=g&tenantId=t&parentMessageId=16")]
        [InlineData("openZalsavexLink", "zalsavexLink", "https://support-service.example/meldingen/42?tab=log&q=a%20b")]
        public void ActionAndItsValueComeBack(string action, string key, string value)
        {
            // QueryString escapes keys and values, so an "&" or "=" inside a path or URL does not
            // split off extra pairs.
            string arguments = new QueryString() { { "action", action }, { key, value } }.ToString();

            // The value key differs per action (updateArgs, fromButton, imagePath and others), and
            // ReadArguments must return the value whichever of these it is.
            Assert.Equal((action, value), MyNotificationActivator.ReadArguments(arguments));
        }

        [Fact]
        public void SettingsLaunchHasNoValueAndAnEmptyLaunchNoAction()
        {
            // An action with no value key gives a null value; a query string with no pairs gives
            // null for both.
            Assert.Equal(("openSettings", (string)null), MyNotificationActivator.ReadArguments(new QueryString() { { "action", "openSettings" } }.ToString()));
            Assert.Equal(((string)null, (string)null), MyNotificationActivator.ReadArguments(new QueryString().ToString()));
        }
    }
}
