using DrataFen.Helpers;
using Xunit;

namespace DrataFen.Tests.Recording
{
    public class DirectShowHelperTests
    {
        [Fact]
        public void ReadsAudioDevicesFromEitherListFormat()
        {
            const string newer = "[dshow @ 0000020c] \"Integrated Camera\" (video)\r\n"
                + "[dshow @ 0000020c]   Alternative name \"@device_pnp_\\\\?\\usb#vid_04f2\"\r\n"
                + "[dshow @ 0000020c] \"OBS Virtual Camera\" (none)\r\n"
                + "[dshow @ 0000020c] \"Microphone (Realtek(R) Audio)\" (audio)\r\n"
                + "[dshow @ 0000020c]   Alternative name \"@device_cm_{33D9A762}\\wave_{7C4B}\"\r\n"
                + "[dshow @ 0000020c] \"virtual-audio-capturer\" (audio)\r\n"
                + "dummy: Immediate exit requested\r\n";
            const string older = "[dshow @ 00e4a2c0] DirectShow video devices (some may be both video and audio devices)\r\n"
                + "[dshow @ 00e4a2c0]  \"Integrated Camera\"\r\n"
                + "[dshow @ 00e4a2c0]     Alternative name \"@device_pnp_\\\\?\\usb#vid_04f2\"\r\n"
                + "[dshow @ 00e4a2c0] DirectShow audio devices\r\n"
                + "[dshow @ 00e4a2c0]  \"Microphone (Realtek High Defini\"\r\n"
                + "[dshow @ 00e4a2c0]     Alternative name \"@device_cm_{33D9A762}\\wave_{7C4B}\"\r\n"
                + "dummy: Immediate exit requested\r\n";

            Assert.Equal(new[] { "Microphone (Realtek(R) Audio)", "virtual-audio-capturer" }, DirectShowHelper.ParseAudioDevices(newer));
            Assert.Equal(new[] { "Microphone (Realtek High Defini" }, DirectShowHelper.ParseAudioDevices(older));
        }
    }
}
