/*
 * Covers how captures are named and saved, how the save folders are reset, the region maths for a
 * drag, and how scrolled pages are joined. xUnit builds a new instance for each test. The field
 * initialisers snapshot four AppConfig values and create a unique temporary folder, and Dispose
 * writes those values back and deletes the folder. Sharing the "AppConfig" collection with
 * AppConfigTests stops xUnit from running these tests in parallel with that class, which also
 * writes the same static settings.
 */
using DrataFen.Capture;
using DrataFen.Config;
using DrataFen.Enums;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace DrataFen.Tests.Capture
{
    /// <summary>
    /// Naming and saving of captures, the save folders, and the region and scrolling arithmetic.
    /// Every AppConfig value written is restored.
    /// </summary>
    [Collection("AppConfig")]
    public class CaptureTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID folder per instance keeps one test's files from being seen by another.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Read during construction, before any test body runs, so Dispose restores what was there
        /// before the test changed it.
        /// </summary>
        private readonly string images = AppConfig.localSavePath, recordings = AppConfig.localRecordingsSavePath;
        private readonly EImageFormat format = AppConfig.img_fmt;
        private readonly uint quality = AppConfig.jpeg_qual;

        public CaptureTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            AppConfig.localSavePath = images;
            AppConfig.localRecordingsSavePath = recordings;
            AppConfig.img_fmt = format;
            AppConfig.jpeg_qual = quality;
            // The recursive delete also removes the saved images and any Images, Recordings or rec
            // subfolders that the reset tests create.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FilePathIsInTheConfiguredFolderWithTheFormatsExtension()
        {
            AppConfig.localSavePath = dir;
            AppConfig.localRecordingsSavePath = Path.Combine(dir, "rec");
            // The extension is expected to be ".jpeg" for JPEG. Animated captures go to the
            // recordings folder as ".gif" whatever img_fmt says.
            AppConfig.img_fmt = EImageFormat.JPEG;

            string still = CaptureTasks.GetFilePath(ImageType.Static);
            string animated = CaptureTasks.GetFilePath(ImageType.Animated);

            Assert.Equal(dir, Path.GetDirectoryName(still));
            Assert.Equal(".jpeg", Path.GetExtension(still));
            Assert.Equal(Path.Combine(dir, "rec"), Path.GetDirectoryName(animated));
            Assert.Equal(".gif", Path.GetExtension(animated));
        }

        [Fact]
        public void PngReadsBackWithTheSamePixels()
        {
            string path = Path.Combine(dir, "a.png");
            using (Bitmap img = Gradient())
            {
                // PNG is lossless, so every pixel of the gradient must read back exactly equal.
                CaptureTasks.SaveLocal(img, path, ImageType.Static);
                using (var back = new Bitmap(path))
                {
                    Assert.Equal(ImageFormat.Png.Guid, back.RawFormat.Guid);
                    for (int x = 0; x < img.Width; x++)
                        for (int y = 0; y < img.Height; y++)
                            Assert.Equal(img.GetPixel(x, y).ToArgb(), back.GetPixel(x, y).ToArgb());
                }
            }
        }

        [Fact]
        public void JpegReadsBackCloseAtJpegQuality()
        {
            string high = Path.Combine(dir, "high.jpg"), low = Path.Combine(dir, "low.jpg");
            using (Bitmap img = Gradient())
            {
                // The same image is saved at quality 95 and at quality 10. Only the 95 copy is
                // checked pixel by pixel, allowing a summed RGB error of up to 30.
                AppConfig.jpeg_qual = 95;
                CaptureTasks.SaveLocal(img, high, ImageType.Static);
                AppConfig.jpeg_qual = 10;
                CaptureTasks.SaveLocal(img, low, ImageType.Static);
                using (var back = new Bitmap(high))
                {
                    Assert.Equal(ImageFormat.Jpeg.Guid, back.RawFormat.Guid);
                    for (int x = 0; x < img.Width; x++)
                        for (int y = 0; y < img.Height; y++)
                        {
                            Color a = img.GetPixel(x, y), b = back.GetPixel(x, y);
                            Assert.InRange(Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B), 0, 30);
                        }
                }
            }
            // The smaller file at quality 10 shows that jpeg_qual actually reaches the encoder.
            Assert.True(new FileInfo(low).Length < new FileInfo(high).Length);
        }

        [Fact]
        public void ResetWithARootUsesItsFoldersUnlessAValidChoiceStands()
        {
            // An empty images path and a recordings folder that does not exist are both invalid,
            // so both must be replaced.
            AppConfig.localSavePath = "";
            AppConfig.localRecordingsSavePath = Path.Combine(dir, "gone");

            // The call returns the new folder and also stores it, as the next assertion shows. The
            // last argument picks recordings (true) or images (false).
            Assert.Equal(Path.Combine(dir, "Images"), CaptureTasks.resetSavePath(false, dir, false));
            CaptureTasks.resetSavePath(false, dir, true);

            Assert.Equal(Path.Combine(dir, "Images"), AppConfig.localSavePath);
            Assert.Equal(Path.Combine(dir, "Recordings"), AppConfig.localRecordingsSavePath);
            Assert.True(Directory.Exists(AppConfig.localSavePath) && Directory.Exists(AppConfig.localRecordingsSavePath));

            // The temporary folder exists, so with false as the first argument it is kept. With
            // true it is replaced even though it is valid.
            AppConfig.localSavePath = dir;
            CaptureTasks.resetSavePath(false, Path.Combine(dir, "other"), false);
            Assert.Equal(dir, AppConfig.localSavePath);
            CaptureTasks.resetSavePath(true, Path.Combine(dir, "other"), false);
            Assert.Equal(Path.Combine(dir, "other", "Images"), AppConfig.localSavePath);
        }

        [Fact]
        public void ResetWithoutARootUsesPicturesAndVideos()
        {
            // With a null root, the fallbacks are the user's Pictures folder for images and Videos
            // folder for recordings.
            AppConfig.localSavePath = Path.Combine(dir, "gone");
            AppConfig.localRecordingsSavePath = "";

            CaptureTasks.resetSavePath(false, null, false);
            CaptureTasks.resetSavePath(false, null, true);

            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), AppConfig.localSavePath);
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), AppConfig.localRecordingsSavePath);
        }

        [Fact]
        public void RegionSpansTheDragInAnyDirectionClampedToTheScreen()
        {
            var screen = new Rectangle(0, 0, 100, 80);

            // The corners are normalised. Dragging from (50,40) back to (10,5) gives the same
            // 40x35 rectangle as a forward drag.
            Assert.Equal(new Rectangle(10, 5, 40, 35), RegionCapture.GetRegion(new Point(50, 40), new Point(10, 5), screen));
            Assert.Equal(new Rectangle(10, 5, 40, 35), RegionCapture.GetRegion(new Point(10, 40), new Point(50, 5), screen));
            // The end point (150,-20) is clamped to (100,0). This gives x 90 to 100 and y 0 to 30,
            // so the size is 10x30.
            Assert.Equal(new Rectangle(90, 0, 10, 30), RegionCapture.GetRegion(new Point(90, 30), new Point(150, -20), screen));
            Assert.Equal(new Rectangle(0, 60, 30, 20), RegionCapture.GetRegion(new Point(30, 60), new Point(-5, 99), screen));
        }

        [Fact]
        public void ScrolledPagesJoinWithoutRepeatsAndWithTheBarsOnce()
        {
            // The views show document rows 0 to 19, 12 to 31 and 30 to 49. The first join adds
            // rows 20 to 31 and the second adds rows 32 to 49. Together with the 3-row top bar and
            // 2-row bottom bar, kept once, the result is 55 rows.
            using (Bitmap first = View(0), second = View(12), third = View(30), whole = new Bitmap(first))
            using (Bitmap joined = CapUtil.AppendScrolled(whole, first, second))
            using (Bitmap all = CapUtil.AppendScrolled(joined, second, third))
            {
                // Joining a page onto itself adds nothing, and the result is null.
                Assert.Null(CapUtil.AppendScrolled(all, third, third));
                Assert.Equal(3 + 50 + 2, all.Height);
                for (int y = 0; y < all.Height; y++)
                {
                    // Only column 0 is checked. Each row must be the bar colour or the document
                    // row it stands for.
                    Color expected = y < 3 ? Color.Gray : y >= 53 ? Color.Black : DocumentRow(y - 3);
                    Assert.Equal(expected.ToArgb(), all.GetPixel(0, y).ToArgb());
                }
            }
        }

        private static Bitmap Gradient()
        {
            // The channel values reach at most 63*4 = 252 and 47*5 = 235, so they stay inside the
            // 0 to 255 byte range.
            var bmp = new Bitmap(64, 48);
            for (int x = 0; x < bmp.Width; x++)
                for (int y = 0; y < bmp.Height; y++)
                    bmp.SetPixel(x, y, Color.FromArgb(x * 4, y * 5, 128));
            return bmp;
        }

        private static Color DocumentRow(int row)
        {
            // Red is row*5, which is distinct for each of rows 0 to 49 (up to 245). A repeated or
            // missing row therefore changes the colour sequence.
            return Color.FromArgb(row * 5, row * 7 % 256, 100);
        }

        /// <summary>
        /// A 50-row document seen 20 rows at a time from offset, under a 3-row bar and over a 2-row one.
        /// </summary>
        private static Bitmap View(int offset)
        {
            // The 25 rows are 3 gray bar rows, then 20 document rows, then 2 black bar rows.
            var bmp = new Bitmap(4, 25);
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    bmp.SetPixel(x, y, y < 3 ? Color.Gray : y >= 23 ? Color.Black : DocumentRow(offset + y - 3));
            return bmp;
        }
    }
}
