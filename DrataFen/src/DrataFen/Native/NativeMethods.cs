using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DrataFen.Native
{
    /// <summary>
    /// Win32 calls used across the program.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Collects garbage and lets Windows page out the working set of the process.
        /// </summary>
        public static void TrimMemoryUse()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
        }

        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, IntPtr minimumWorkingSetSize, IntPtr maximumWorkingSetSize);
    }
}
