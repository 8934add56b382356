namespace DrataFen.Native
{
    /// <summary>
    /// Win32 virtual-key codes.
    /// </summary>
    public enum VirtualKeyCode
    {
        CANCEL = 0x03
    }
}
