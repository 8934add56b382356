namespace DrataFen.Native
{
    /// <summary>
    /// Win32 calls used across the program.
    /// </summary>
    public static class NativeMethods
    {
    }
}
