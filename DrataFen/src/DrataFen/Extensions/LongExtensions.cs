namespace DrataFen.Extensions
{
    public static class LongExtensions
    {
        /// <summary>
        /// Bytes to mebibytes: 1048576 gives 1.
        /// </summary>
        public static double ToMb(this long bytes)
        {
            return bytes / 1024d / 1024d;
        }
    }
}
