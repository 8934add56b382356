using System;
using System.Collections.Generic;

namespace DrataFen.Helpers
{
    /// <summary>
    /// DirectShow audio devices as ffmpeg sees them.
    /// </summary>
    public static class DirectShowHelper
    {
        public static IEnumerable<string> GetAudioDevices()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// True when the system-audio device (virtual-audio-capturer) is present.
        /// </summary>
        public static bool CheckIfCanRecordAudio()
        {
            throw new NotImplementedException();
        }
    }
}
