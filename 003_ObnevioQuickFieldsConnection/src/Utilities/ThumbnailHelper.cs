/*
 * Scales an image to fit inside a maximum width and height, keeping its aspect ratio, and encodes
 * the result as PNG. Both overloads use one smaller scale factor for both sides. The stream
 * overload returns a MemoryStream rewound to the start, and the file overload returns the PNG
 * bytes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Obnevio.QuickFields.Connection.Utilities
{
    public static class ThumbnailHelper
    {
        /// <summary>
        /// GetThumbnailImage requires an abort delegate, and returning false tells it never to
        /// abort.
        /// </summary>
        private static bool ThumbnailCallback()
        {
            return false;
        }


        public static Stream GenerateThumbnail(MemoryStream stream, int maxWidth, int maxHeight)
        {
            MemoryStream ms = new MemoryStream();
            // The input stream is read here but not closed, so the caller still owns it.
            Image originalImage = new Bitmap(stream);

            double widthratio = (double)maxWidth / originalImage.Width;
            double heightratio = (double)maxHeight / originalImage.Height;

            int width;
            int height;

            // Picks the smaller ratio so that neither side exceeds its maximum. For example,
            // 1000x500 into 200x200 gives widthratio 0.2 and heightratio 0.4, so 0.2 is used and
            // the result is 200x100. Ratios above 1 enlarge the image: 50x50 into 200x200 becomes
            // 200x200.
            if (heightratio < widthratio)
            {
                width = (int)Math.Floor(originalImage.Width * heightratio);
                height = (int)Math.Floor(originalImage.Height * heightratio);
            }
            else
            {
                width = (int)Math.Floor(originalImage.Width * widthratio);
                height = (int)Math.Floor(originalImage.Height * widthratio);
            }
            Image.GetThumbnailImageAbort myCallback =
           new Image.GetThumbnailImageAbort(ThumbnailCallback);
            Image thumbnailImage = originalImage.GetThumbnailImage(width, height, myCallback, IntPtr.Zero);
            thumbnailImage.Save(ms, ImageFormat.Png);
            thumbnailImage.Dispose();
            originalImage.Dispose();
            // Rewinds the stream so the caller reads the PNG from its first byte.
            ms.Position = 0;
            return ms;
        }

        public static byte[] GenerateThumbnail(string imageFilename, int maxWidth, int maxHeight)
        {
            MemoryStream ms = new MemoryStream();

            // The file is opened read-only and closed when the using block ends, after the
            // thumbnail has been written.
            using(FileStream fileStream = new FileStream(imageFilename, FileMode.Open, FileAccess.Read))
            {
                Image originalImage = new Bitmap(fileStream);

                double widthratio = (double)maxWidth / originalImage.Width;
                double heightratio = (double)maxHeight / originalImage.Height;

                int width;
                int height;

                if (heightratio < widthratio)
                {
                    width = (int)Math.Floor(originalImage.Width * heightratio);
                    height = (int)Math.Floor(originalImage.Height * heightratio);
                }
                else
                {
                    width = (int)Math.Floor(originalImage.Width * widthratio);
                    height = (int)Math.Floor(originalImage.Height * widthratio);
                }
                Image.GetThumbnailImageAbort myCallback =
               new Image.GetThumbnailImageAbort(ThumbnailCallback);
                Image thumbnailImage = originalImage.GetThumbnailImage(width, height, myCallback, IntPtr.Zero);
                thumbnailImage.Save(ms, ImageFormat.Png);
                thumbnailImage.Dispose();
                originalImage.Dispose();
                ms.Position = 0;
                return ms.ToArray();
            }
        }
    }
}
