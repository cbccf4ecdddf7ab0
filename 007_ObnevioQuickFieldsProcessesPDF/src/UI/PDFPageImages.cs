using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using iTextSharp.text.pdf;
using O2S.Components.PDFRender4NET;
using iTextSharp.text;
using System.Threading;
using System.Diagnostics;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
  public abstract class PDFPageImages<T> : IDisposable where T : IEnumerable<PDFField>
  {
    /// <summary>
    /// An event reporting the page images completed loading.
    /// </summary>
    public event EventHandler<EventArgs<int>> ImageLoaded;

    /// <summary>
    /// Gets the image DPI.
    /// </summary>
    protected int ImageDpi
    {
      get { return imageDpi; }
    }
    private int imageDpi;

    /// <summary>
    /// Gets all the loaded PDF page images.
    /// </summary>
    protected PDFPageImage[] Images
    {
      get { return images; }
    }

    /// <summary>
    /// Get all the page height, width in PDF.
    /// </summary>
    protected iTextSharp.text.Rectangle[] PDFPageHeights
    {
      get { return pageHeights; }
    }

    // Holding all the PDF page images
    private string pdfFile = string.Empty;
    private PDFPageImage[] images = new PDFPageImage[0];
    private iTextSharp.text.Rectangle[] pageHeights = new iTextSharp.text.Rectangle[0];
    private byte[] password;

    // Image loading control related
    private static int MAX_CACHED_IMAGES = 50;
    private List<int> pageLoadQueue = new List<int>();
    private bool closed = false;
    private int loadedCount;

    // Overall page count.
    private int pageCount;
    internal int Count
    {
      get { return pageCount; }
    }

    /// <summary>
    /// Initializes a new instance of the PDFPageImages class.
    /// </summary>
    public PDFPageImages() : this(string.Empty, PDFUtility.DefaultImgDpi, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the PDFPageImages class with PDF file name passed in. If the file name is empty or cannot be found, all images will be null.
    /// </summary>
    /// <param name="pdfFile">PDF file path</param>
    /// <param name="imgDpi">Loaded image resolution</param>
    /// <param name="password">File password</param>
    public PDFPageImages(string pdfFile, int imgDpi, byte[] password)
    {
        #region Validate input parameters

        // Input parameters are validated within Load method, no validation here.

        #endregion Validate input parameters
        
        // Enforce the minimum DPI
        if (imgDpi < PDFUtility.MinimumImgDpi)
        {
          Debug.Assert(false);
          imgDpi = PDFUtility.MinimumImgDpi;
        }
        this.imageDpi = imgDpi;

        Load(pdfFile, password);        
    }

    /// <summary>
    /// Load given the pdf file and optional password.
    /// </summary>
    /// <param name="pdfFile"></param>
    /// <param name="password"></param>
    internal void Load(string pdfFile, byte[] password)
    {
      if (!string.IsNullOrEmpty(pdfFile) && File.Exists(pdfFile))
      {
        this.pdfFile = pdfFile;
        this.password = password;

        // Get the page count using O2S and the page height and width using itextsharp.
        using (PDFFile open = PDFFile.Open(pdfFile, password))
        {
          pageCount = open.PageCount;
        }

        PdfReader pdfReader = new PdfReader(pdfFile, password);
        
        this.images = new PDFPageImage[pageCount];
        this.pageHeights = new iTextSharp.text.Rectangle[pageCount];
        for(int i = 0; i < pageCount; i++)
        {
          images[i] = new PDFPageImage(i, null);
          pageHeights[i] = pdfReader.GetPageSize(i + 1);
        }

        // Start a background thread to load the images
        Thread tLoadImages = new Thread(new ThreadStart(LoadQueuedPages));
        tLoadImages.Start();
      }
    }

    /// <summary>
    /// Stop the image loading thread.
    /// </summary>
    private void Stop()
    {
        closed = true;
        lock (this)
        {
            Monitor.Pulse(this);
        }
    }
    
    /// <summary>
    /// Queue pages for loading and cancel the previous ones.
    /// </summary>
    /// <param name="pageNum">Page number to load</param>
    internal void QueueLoadingPages(int pageNum)
    {
        lock (this)
        {
          pageLoadQueue.Clear();

          // Queue up the pages to load
          AddPageToQueue(pageNum);           // The page to load
          AddPageToQueue(pageNum + 1);       // Next
          AddPageToQueue(pageNum - 1);       // Previous
          AddPageToQueue(pageNum + 2);       // Next Next
          AddPageToQueue(pageNum - 2);       // Previous Previous

          // Wake
          Monitor.Pulse(this);
        }
    }

    /// <summary>
    /// Helper function to add a page to the load queue.
    /// </summary>
    /// <param name="pageNum"></param>
    private void AddPageToQueue(int pageNum)
    {
      if (pageNum > 0 && pageNum <= pageCount)
      {
        pageLoadQueue.Add(pageNum);
      }
    }

    /// <summary>
    /// Load queued pages.
    /// </summary>
    private void LoadQueuedPages()
    {
        while (!closed)
        {
            int pageIndex = -1;
            lock (this)
            {
                if (pageLoadQueue.Count == 0)
                    Monitor.Wait(this);

                if (!closed)
                {
                    while (pageLoadQueue.Count > 0)
                    {
                        int pageNum = pageLoadQueue[0] - 1;
                        pageLoadQueue.RemoveAt(0);
                        if (images[pageNum].Image == null)
                        {
                            pageIndex = pageNum;
                            break;
                        }
                    }
                }
            }

            if (pageIndex != -1)
            {
                Bitmap image = LoadPageImage(pageIndex);
                if (!closed)
                {
                    lock (this)
                    {
#if DEBUG
                        System.Console.WriteLine(string.Format("Background Thread: {0}", pageIndex + 1)); 
#endif
                        // Cache the new page image.
                        images[pageIndex].Image = image;
                        loadedCount++;

                        // Image cache control. We are purging the remote page image.
                        if (loadedCount > MAX_CACHED_IMAGES)
                        {
                            int firstIndex = Array.FindIndex(images,
                              delegate(PDFPageImage x) { return x.Image != null; });

                            int lastIndex = Array.FindLastIndex(images,
                              delegate(PDFPageImage x) { return x.Image != null; });

                            int unloadIndex;
                            if (pageIndex - firstIndex > lastIndex - pageIndex)
                                unloadIndex = firstIndex;
                            else
                                unloadIndex = lastIndex;

                            PDFPageImage unloadImage = images[unloadIndex];
                            unloadImage.Image.Dispose();
                            unloadImage.Image = null;
                        }
                    }

                    if (ImageLoaded != null)
                        ImageLoaded(this, new EventArgs<int>(pageIndex + 1));
                }
            }
        }
    }

    /// <summary>
    /// Load the specified pdf page.
    /// </summary>
    /// <param name="pageNum">Page to load.</param>
    /// <returns>Null if pdfFile is empty or cannot be found.</returns>
    private Bitmap LoadPageImage(int pageNum)
    {
      if (!string.IsNullOrEmpty(pdfFile) && File.Exists(pdfFile))
      {
        using (PDFFile open = PDFFile.Open(pdfFile, password))
        {
          return open.GetPageImage(pageNum, imageDpi);
        }
      }
      else
      {
        Debug.Assert(false);
        return null;
      }
    }

    /// <summary>
    /// Detach image subjects widget organizer events : zoom factor changed;
    /// </summary>
    internal void DetachImageSubjectsEvents()
    {
      foreach (PDFPageImage pdfPageImage in Images)
      {
        pdfPageImage.ImageSubjects.DetachEvents();
      }
    }

    /// <summary>
    /// Attach widget organizer events.
    /// </summary>
    /// <param name="host">zoom multiplier.</param>
    internal void AttachImageSubjectsZoomFactorChangedEvent(ImageControl host)
    {
      foreach (PDFPageImage pdfPageImage in Images)
      {
        pdfPageImage.ImageSubjects.AttachZoomFactorChangedEvent(host);
      }
    }

    /// <summary>
    /// PDFFormImages require a dedicated image subjects collection.
    /// </summary>
    /// <param name="pdfSubjects"></param>
    public abstract void GeneratePDFImageSubjects(T pdfSubjects);

    /// <summary>
    /// Dispose all the images.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      Stop();

      foreach (PDFPageImage image in images)
      {
        image.Dispose();
      }
    }
    
    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Page image containing a collection of image subjects.
    /// </summary>
    protected sealed class PDFPageImage : IDisposable
    {
      #region Local variables
      private int pageIndex;
      private Bitmap image;
      private ImageSubjectCollection imagesubjects = new ImageSubjectCollection();
      #endregion
      
      internal Bitmap Image
      {
        get { return image; }
        set { image = value; }
      }

      internal ImageSubjectCollection ImageSubjects
      {
        get { return imagesubjects; }
      }

      internal PDFPageImage()
      { }
      
      internal PDFPageImage(int pageIndex, Bitmap image)
      {
        this.pageIndex = pageIndex;
        this.image = image;
      }
      public void Dispose()
      {
        if (image != null)
        {
          image.Dispose();
          image = null;
        }
        imagesubjects.Dispose();
      }
    }
  }
}
