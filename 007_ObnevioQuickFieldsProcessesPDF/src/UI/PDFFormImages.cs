using System.Collections.Generic;
using System.Drawing;
using iTextSharp.text;
using System.Diagnostics;
using O2S.Components.PDFRender4NET;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
  /// <summary>
  /// Maps form field bounds onto the rendered page images.
  /// </summary>
  public sealed class PDFFormImages : PDFPageImages<PDFFieldCollection>
  {
    private double zoomFactor;
    
    /// <summary>
    /// Initializes a new instance of the PDFFormImages class.
    /// </summary>
    public PDFFormImages():this(string.Empty, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the PDFFormImages class with PDF file name passed in. If the file name is empty or cannot be found, all images will be null.
    /// </summary>
    /// <param name="pdfFile"></param>
    /// <param name="password"></param>
    public PDFFormImages(string pdfFile, byte[] password): this(pdfFile, PDFUtility.DefaultImgDpi, password){}

    /// <summary>
    /// Initializes a new instance of the PDFFormImages class with PDF file name passed in. If the file name is empty or cannot be found, all images will be null.
    /// </summary>
    /// <param name="pdfFile">PDF file path</param>
    /// <param name="imgDpi"></param>
    /// <param name="password"></param>
    private PDFFormImages(string pdfFile, int imgDpi, byte[] password) : base(pdfFile, imgDpi, password)
    {
        // PDF user space has 72 units per inch, so this ratio scales PDF coordinates to image
        // pixels; at the default 96 DPI it is 1.333.
        zoomFactor = ImageDpi / 72d;
    }

    /// <summary>
    /// Try to retrieve the page image.
    /// </summary>
    /// <param name="pageNum">The page number in the PDF file</param>
    /// <returns>Null if the pageNum is an invalid page number or the page image is not loaded.</returns>
    internal Bitmap TryGetPageImage(int pageNum)
    {
        if (pageNum < 1 || pageNum > Count)
        {
            Debug.Assert(false);
            return null;
        }
        else
        {
            lock (this)
            {
                // Taken under the lock because the background loader sets and purges these images;
                // the caller may still get null while a page is loading.
                return Images[pageNum - 1].Image;
            }
        }
    }
    /// <summary>
    /// Try to retreive a collection of image subjects from the page indicated by page.
    /// </summary>
    /// <param name="page"></param>
    /// <param name="imageSubjects"></param>
    /// <returns></returns>
    internal bool TryGetPageImageSubjects(int page, out ImageSubjectCollection imageSubjects)
    {
      imageSubjects = null;
      if (page > 0 && page <= Count)
      {
        // This read takes no lock, unlike the image read above.
        imageSubjects = Images[page - 1].ImageSubjects;
      }
      return imageSubjects != null;
    }

    /// <summary>
    /// Generate image subjects collection from pdf subjects collection.
    /// </summary>
    /// <param name="pdfSubjects"></param>
    public override void GeneratePDFImageSubjects(PDFFieldCollection pdfSubjects)
    {
      foreach (PDFField pdfField in pdfSubjects)
      {
        // Field pages are 1-based; an index outside the page count throws here.
        int pageIndex = pdfField.Page - 1;
        iTextSharp.text.Rectangle pageRect = PDFPageHeights[pageIndex];
        List<RectangleF> imgBounds = new List<RectangleF>();
        foreach (RectangleF pdfBound in pdfField.Bound)
        {
          // PDF space has its origin at the bottom left with y growing upward, while the image
          // grows downward, so top is measured down from the page's upper edge. E.g. a 792-high
          // page with bottom 0 and a field top of 700 at 96 DPI gives (792 - 700) * 1.333 = 122.7.
          float top = (float)((pageRect.Height + pageRect.Bottom - pdfBound.Top) * zoomFactor);
          float left = (float)((pdfBound.Left - pageRect.Left) * zoomFactor);
          float width = (float)(pdfBound.Width * zoomFactor);
          float height = (float)(pdfBound.Height * zoomFactor);
          imgBounds.Add(new RectangleF(left, top, width, height));
        }
        PDFFieldImageSubject pdfImg = new PDFFieldImageSubject(pdfField.Name, imgBounds, PDFFieldStatus.Disable, pdfField.TabOrder);
        // Subjects are added, never replaced, so calling this twice duplicates them.
        Images[pageIndex].ImageSubjects.Add(pdfImg);
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }
  }  
}
