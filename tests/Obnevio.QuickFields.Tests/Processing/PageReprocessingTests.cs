/*
 * Checks that the page reprocessing service, resolved from a fresh processing client's container,
 * rewrites a page's image file in place when it rotates the page, judged by the saved image's size
 * and where one marked pixel ends up.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Unity;
using Xunit;

namespace Obnevio.QuickFields.Tests.Processing
{
    public class PageReprocessingTests
    {
        // Rotating a page rewrites its image; angles other than 90, 180 and 270 leave it as it is.
        [Theory]
        [InlineData(90, 10, 20)]
        [InlineData(45, 20, 10)]
        public void RotatePageRewritesTheImage(int degree, int width, int height)
        {
            var client = new ProcessingClient();
            string image = Path.Combine(client.Root, "page.png");
            // A 20×10 image with only its top-left pixel red: after a 90-degree turn the size
            // swaps to 10×20 and that pixel sits at x = 10 - 1 = 9 on the top row.
            using (var bitmap = new Bitmap(20, 10))
            {
                bitmap.SetPixel(0, 0, Color.Red);
                bitmap.Save(image, ImageFormat.Png);
            }

            client.Container.Resolve<IPageReprocessingService>().RotatePage(new Page { ImageFile = image }, degree);

            // Reading the bytes into memory first keeps the bitmap from holding the image file
            // open.
            using (var rotated = new Bitmap(new MemoryStream(File.ReadAllBytes(image))))
            {
                Assert.Equal(new Size(width, height), rotated.Size);
                Point red = degree == 90 ? new Point(9, 0) : new Point(0, 0);
                Assert.Equal(Color.Red.ToArgb(), rotated.GetPixel(red.X, red.Y).ToArgb());
            }
        }
    }
}
