/*
 * Rotates a page's image file in place: the file is copied into memory, decoded, turned by the
 * angle that GetRotateOption picks for the given degree, and saved back to the same path in its
 * original format.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.ProcessingModule.Services
{
    public class PageReprocessingService : IPageReprocessingService
    {
        public void RotatePage(Page page, int degree)
        {
            if (!string.IsNullOrEmpty(page.ImageFile) && File.Exists(page.ImageFile))
            {
                // The Bitmap decodes from a memory copy rather than from the path, so the file
                // itself stays free to be overwritten by Save below.
                byte[] imageBytes = File.ReadAllBytes(page.ImageFile);
                using (MemoryStream tempStream = new MemoryStream(imageBytes))
                {
                    using (Image image = new Bitmap(tempStream))
                    {
                        // The file's format is taken before rotating (a rotated image may report
                        // a bitmap in memory instead, which is written as PNG), and the file is
                        // written again in it.
                        ImageFormat format = image.RawFormat;
                        image.RotateFlip(GetRotateOption(degree));
                        image.Save(page.ImageFile, format);
                    }
                }
            }
        }

        private RotateFlipType GetRotateOption(int degree)
        {
            switch (degree)
            {
                case 90:
                    return RotateFlipType.Rotate90FlipNone;
                case 180:
                    return RotateFlipType.Rotate180FlipNone;
                case 270:
                    return RotateFlipType.Rotate270FlipNone;
                // Only exactly 90, 180 or 270 rotate; any other value, such as -90 or 360, means
                // no rotation, yet RotatePage still rewrites the file.
                default:
                    return RotateFlipType.RotateNoneFlipNone;
            }
        }

    }
}
