// Stands in for the O2S.Components.PDFRender4NET renderer (PDFFile, page images and its password
// exception), handing the rendering on to PDFtoImage (PDFium with SkiaSharp).
using System;
using System.Drawing;
using System.IO;
using System.Text;
using O2S.Components.PDFRender4NET.Exceptions;
using PDFtoImage;
using PDFtoImage.Exceptions;
using SkiaSharp;

namespace O2S.Components.PDFRender4NET
{
    /// <summary>
    /// An open PDF file whose pages can be drawn as bitmaps.
    /// </summary>
    public sealed class PDFFile : IDisposable
    {
        private readonly byte[] content;
        private readonly string password;

        private PDFFile(byte[] content, string password)
        {
            this.content = content;
            this.password = password;
            try
            {
                PageCount = Conversion.GetPageCount(content, password);
            }
            catch (PdfPasswordProtectedException ex)
            {
                throw new InvalidPasswordException(ex.Message, ex);
            }
        }

        public int PageCount { get; private set; }

        /// <summary>
        /// Opens the file; the password (the user or owner password's bytes) may be null.
        /// </summary>
        /// <exception cref="InvalidPasswordException">The password is missing or wrong.</exception>
        public static PDFFile Open(string fileName, byte[] password)
        {
            return new PDFFile(File.ReadAllBytes(fileName), password == null ? null : Encoding.UTF8.GetString(password));
        }

        public static PDFFile Open(string fileName)
        {
            return Open(fileName, null);
        }

        /// <summary>
        /// Draws the page (0-based index) with its form fields at the given resolution.
        /// </summary>
        public Bitmap GetPageImage(int pageIndex, float dpi)
        {
            var options = new RenderOptions { Dpi = (int)Math.Round(dpi), WithAnnotations = true, WithFormFill = true };
            using (SKBitmap page = Conversion.ToImage(content, pageIndex, password, options))
            using (SKData png = page.Encode(SKEncodedImageFormat.Png, 100))
            using (var stream = new MemoryStream(png.ToArray()))
            using (var image = new Bitmap(stream))
            {
                var bitmap = new Bitmap(image);
                bitmap.SetResolution(dpi, dpi);
                return bitmap;
            }
        }

        public void Dispose()
        {
        }
    }
}

namespace O2S.Components.PDFRender4NET.Exceptions
{
    /// <summary>
    /// The PDF file needs a password and none, or a wrong one, was given.
    /// </summary>
    public class InvalidPasswordException : Exception
    {
        public InvalidPasswordException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
