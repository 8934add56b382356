namespace Solvivia.SiliconCore.TeamsIntegration
{
    /// <summary>
    /// Enum TeamFileType
    /// </summary>
    public enum TeamFileType
    {
        /// <summary>
        /// The image
        /// </summary>
        Image,

        /// <summary>
        /// The gif
        /// </summary>
        Gif,

        /// <summary>
        /// The plain text
        /// </summary>
        PlainText
    }
}
