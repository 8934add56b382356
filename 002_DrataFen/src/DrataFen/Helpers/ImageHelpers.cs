namespace DrataFen.Helpers
{
    /// <summary>
    /// Bitmap creation and image effects.
    /// </summary>
    public static class ImageHelpers
    {
    }
}
