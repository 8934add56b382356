using System.IO;
using System.Windows.Media;

namespace DrataFen.Zalsavex.ViewModels
{
    /// <summary>
    /// A capture attached to a melding, with its file name.
    /// </summary>
    public class ImageWithFileName
    {
        /// <summary>
        /// A still image or a GIF. filename is the upload name without extension; actualSavedPath
        /// is the file on disk, or null.
        /// </summary>
        public ImageWithFileName(ImageSource image, string filename, FileType fileType, string actualSavedPath)
        {
            ImageSource = image;
            Filename = filename;
            FileType = fileType;
            FilePath = actualSavedPath;
        }

        /// <summary>
        /// A recording held in memory; the preview plays it from actualSavedPath.
        /// </summary>
        public ImageWithFileName(MemoryStream mp4, string filename, string actualSavedPath)
        {
            Mp4Stream = mp4;
            Filename = filename;
            FileType = FileType.Mp4;
            FilePath = actualSavedPath;
        }

        public string Filename { get; set; }
        public ImageSource ImageSource { get; }
        public string FilePath { get; }
        public FileType FileType { get; }
        public MemoryStream Mp4Stream { get; }
    }
}
