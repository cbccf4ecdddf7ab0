/*
 * Wraps one Page model for display, exposing its number, image path and lazily read text, and
 * gives it a thumbnail that is filled in two stages. The first read of Thumbnail shows a shared
 * 'loading' placeholder built on the UI thread. A background task then decodes a scaled-down copy
 * of the page image and posts it back through the dispatcher. Drag callbacks from IDraggable are
 * republished as PageDraggedEvent messages through the event aggregator passed to the constructor.
 * The owning document is held only weakly, so a page never keeps its document alive.
 */
using Obnevio.QuickFields.DocumentModule.Events;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Image = System.Drawing.Image;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    public class PageViewModel : BindableBase, IDraggable
    {
        #region fields

        /// <summary>
        /// Placeholder shared by every page, built once on the UI thread by LoadDefaultThumbnail.
        /// </summary>
        private static BitmapSource defaultThumbnail = null;
        /// <summary>
        /// Shared frozen 'no image' bitmap, built on first need by LoadImageFileStream for pages
        /// without an image path.
        /// </summary>
        private static BitmapSource noImageThumbnail = null;
        private BitmapSource thumb = null;
        private string text = null;
        private bool isSelected = false;
        private bool isCut = false;

        /// <summary>
        /// Reference to owner document
        /// </summary>
        private WeakReference<DocumentViewModel> document = new WeakReference<DocumentViewModel>(null);
        /// <summary>
        /// Resolved once in the constructor so the drag callbacks can publish without going back to
        /// the aggregator.
        /// </summary>
        private PageDraggedEvent dragEvent;

        #endregion

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="page">model containing page settings</param>
        public PageViewModel(Page page, IEventAggregator eventAggregator)
        {
            Page = page;
            IsLoaded = false;
            // eventAggregator must be non-null because GetEvent is called on it directly.
            dragEvent= eventAggregator.GetEvent<PageDraggedEvent>();
        }

        #endregion

        #region properties

        /// <summary>
        /// Owning document
        /// </summary>
        public DocumentViewModel Document 
        {
            get
            {
                // Returns null when no document was set or when it has already been garbage
                // collected.
                if (document.TryGetTarget(out DocumentViewModel doc))
                {
                    return doc;
                }

                return null;
            }
            set
            {        
                document.SetTarget(value);
            }
        }

        public Page Page 
        {
            get; 
            private set;
        }

        public bool IsSelected 
        {   get => isSelected;
            set 
            {
                if (isSelected != value)
                {
                    SetProperty( ref isSelected,value,"IsSelected" );
                }
            } 
        }

        public bool IsLoaded { get; set; }

        public bool IsLoading { get; set; }

        public bool IsCut 
        { 
            get => isCut;
            set 
            {
                SetProperty(ref isCut, value, "IsCut");
            } 
        }

        public BitmapSource Thumbnail
        {
            // load the default thumbnai and load the image 
            // lazy
            get 
            {
                // Any read while thumb is null restarts the two-stage load: the placeholder is set
                // first and a background load of the real image follows.
                if (thumb== null) 
                {
                    LoadDefaultThumbnail();
                }
                return thumb;
            }
            set
            {
                SetProperty(ref thumb, value, "Thumbnail");
            }
        }

        public string Text 
        { 
            get 
            { 
                try 
                {
                    // The file is read only while the cached text is null or empty, so an empty
                    // text file is read again on every access; read errors are reported and the
                    // current cached value, possibly null, is returned.
                    if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(Page.TextFile) && System.IO.File.Exists(Page.TextFile))
                    {
                        text = System.IO.File.ReadAllText(Page.TextFile);
                    }
                }
                catch(Exception ex)
                {
                    ex.HandleApplicationException();
                }

                return text;
            } 
        }

        public string ImageFile 
        {  
            get => Page.ImageFile; 
        }

        public int PageNumber 
        { 
            get => Page.PageNumber; 
        }

        public string Name 
        { 
            get => PageNumber.ToString(); 
        }

        public bool HasImage
        {
            // True for any non-empty path, whether or not the file exists.
            get => !string.IsNullOrEmpty( ImageFile );
        }
        #endregion

        #region commands

        public ICommand PageActivatedCommand { get; set; }

        #endregion

        #region methods

        internal short CurrentRotation { get; set; }
        public void LoadDefaultThumbnail()
        {
            try
            { 
                // The placeholder is created and assigned on the UI thread; from any other thread
                // the method re-enters itself synchronously through Dispatcher.Invoke.
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    if (defaultThumbnail == null)
                    {

                        using (MemoryStream memory = new MemoryStream())
                        {
                            Image defaultImage=CreateDefaultThumbnailImage();
                            defaultImage.Save( memory, System.Drawing.Imaging.ImageFormat.Png );
                            memory.Position = 0;
                            BitmapImage bitmapImage = new BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.StreamSource = memory;
                            // OnLoad decodes the whole stream during EndInit, which is what allows
                            // the MemoryStream to be disposed when the using block ends.
                            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                            bitmapImage.EndInit();
                            defaultThumbnail = bitmapImage;
                        }
                    }

                    // Setting the property raises change notification, so bound views show the
                    // placeholder before the real image arrives.
                    Thumbnail = defaultThumbnail;

                    // Kick off a task to load the real thumbnail 
                    System.Threading.Tasks.Task.Run(() => {               
                        // Runs with no file argument, so the page's own ImageFile is decoded off
                        // the UI thread.
                        LoadThumbnail();
                    });
                }
                else
                {
                    // must be called from main thread
                    Application.Current.Dispatcher.Invoke(() => {
                        LoadDefaultThumbnail();
                    });
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        public void UpdatePageNumber()
        {            
            // PageNumber and Name are computed from Page and have no setters, so callers must
            // invoke this after changing Page.PageNumber for bindings to refresh.
            OnPropertyChanged("PageNumber");
            OnPropertyChanged("Name");
        }

        #endregion

        #region thumbnails
        /// <summary>
        /// Decodes the image on the calling thread and assigns it on the UI thread; when
        /// LoadImageFileStream returns null because the file is missing, the placeholder stays.
        /// </summary>
        private void LoadThumbnail(string file = null)
        {
            BitmapSource bmp;
            try
            {
                // Convert it to a bitmap 
                bmp = LoadImageFileStream(file);
                if (bmp != null)
                {
                    // must be called from main thread
                    Application.Current.Dispatcher.Invoke(() => {
                        return (Thumbnail = bmp);
                    });

                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        #endregion

        #region IDraggable

        void IDraggable.OnDragStarted(IDataObject data)
        {
            // Each of the three drag callbacks publishes this page, the drag stage and the drag
            // data object on the shared event.
            PageDraggedEventData drag = new PageDraggedEventData( this, PageDraggedEventData.Event.DragStarted, data);
            dragEvent.Publish(drag);
        }

        void IDraggable.OnDragCompleted(IDataObject data)
        {
            PageDraggedEventData drag = new PageDraggedEventData( this, PageDraggedEventData.Event.DragCompleted, data);
            dragEvent.Publish(drag);
        }

        void IDraggable.OnDragCancelled(IDataObject data)
        {
            PageDraggedEventData drag = new PageDraggedEventData( this, PageDraggedEventData.Event.DragCancelled, data);
            dragEvent.Publish(drag);
        }

        #endregion

        #region helpers
        /// <summary>
        /// Renders the default 'busy' thumbnail image
        /// </summary>
        private Image CreateDefaultThumbnailImage()
        {
            Brush brush = null;
            Graphics image=null;
            Image bmp = null;

            try
            {


                // 85 by 110 is the same size LoadImageFileStream produces for an 850 by 1100 page
                // image.
                int width = 85;
                int height = 110;

                brush = new SolidBrush(Color.Black);
                bmp = new Bitmap(width, height);
                image = Graphics.FromImage(bmp);
                Font font = new Font("Arial", 6);
                image.Clear(Color.White);

                SizeF textSize = image.MeasureString(Resources.LoadingImages,font);

                // Centres the text: a label 45 wide gives x = (85 - 45) / 2 = 20; a label wider
                // than the bitmap gets a negative offset and is clipped at both edges.
                float x = (width - textSize.Width) / 2;
                float y = (height - textSize.Height) / 2;


                image.DrawString(Resources.LoadingImages, font, brush, x, y);
                image.Save();
            }
            finally
            {
                // Only the brush and the Graphics are released here; the bitmap is returned to the
                // caller, which saves it to a stream.
                if (brush != null)
                {
                    brush.Dispose();
                }

                if (image != null)
                {
                    image.Dispose();
                }
            } 

            return bmp;
        }



        /// <summary>
        /// Same drawing as CreateDefaultThumbnailImage but with the NoImage text; it is used only
        /// for pages whose image path is empty.
        /// </summary>
        private Image CreateNoImageThumbnail()
        {
            Brush brush = null;
            Graphics image = null;
            Image bmp = null;

            try
            { 

                int width = 85;
                int height = 110;

                brush = new SolidBrush(Color.Black);
                bmp = new Bitmap(width, height);
                image = Graphics.FromImage(bmp);
                Font font = new Font("Arial", 6);
                image.Clear(Color.White);

                SizeF textSize = image.MeasureString(Resources.NoImage,font);

                float x = (width - textSize.Width) / 2;
                float y = (height - textSize.Height) / 2;

                image.DrawString(Resources.NoImage, font, brush, x, y);
                image.Save();

            }
            finally
            {
                if (brush != null)
                {
                    brush.Dispose();
                }

                if (image != null)
                {
                    image.Dispose();
                }
            }

            return bmp;
        }


        
        private BitmapSource LoadImageFileStream(string file)
        {
            // A non-empty file argument overrides the page's own ImageFile.
            string imageFile = string.IsNullOrEmpty(file) ? ImageFile : file;

            // An empty path yields the shared 'no image' placeholder rather than null, so pages
            // without an image still replace the loading thumbnail.
            if (string.IsNullOrEmpty(imageFile))
            {
                // special case for home page
                if(noImageThumbnail == null)
                {
                    using (MemoryStream memory = new MemoryStream())
                    {
                        Image defaultImage = CreateNoImageThumbnail();
                        defaultImage.Save( memory, System.Drawing.Imaging.ImageFormat.Png );
                        memory.Position = 0;
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = memory;
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();
                        // Frozen so one instance can be shared across pages and passed from the
                        // worker thread to the UI thread.
                        bitmapImage.Freeze();
                        noImageThumbnail = bitmapImage;
                    }
                }
                return noImageThumbnail;
            }

            BitmapSource source = null;
            // A path that does not exist returns null, which leaves the loading placeholder in
            // place.
            if (File.Exists(imageFile))
            {
                // get a thumbnail
                const int THUMBNAIL_WIDTH = 110;
                BitmapDecoder decoder;
                using (FileStream fs = new FileStream( imageFile, FileMode.Open, FileAccess.Read ))
                {
                    // The decoder is used only to read the first frame's size; OnLoad lets the
                    // file stream close right away.
                    decoder = BitmapDecoder.Create( fs, BitmapCreateOptions.None, BitmapCacheOption.OnLoad );
                }
                BitmapFrame frame = decoder.Frames[0];
                // The scale fits the image inside a 110 by 110 box: for an 850 by 1100 frame the
                // factors are 0.129 and 0.1, the smaller one wins, and the result is 85 by 110.
                double origWidth = THUMBNAIL_WIDTH / frame.Width;
                double origHeight = THUMBNAIL_WIDTH / frame.Height;
                double scale = Math.Min( origWidth, origHeight );
                int thumbWidth = (int)Math.Floor( frame.Width * scale );
                int thumbHeight = (int)Math.Floor( frame.Height * scale );
                BitmapImage im = new BitmapImage();
                // The file is read a second time into memory and decoded straight to the thumbnail
                // size, so the full-resolution pixels are never kept.
                using (MemoryStream memory = new MemoryStream( File.ReadAllBytes( imageFile ) ))
                {
                    im.BeginInit();
                    im.CacheOption = BitmapCacheOption.OnLoad;

                    im.StreamSource = memory;
                    im.DecodePixelWidth = thumbWidth;
                    im.DecodePixelHeight = thumbHeight;

                    im.EndInit();
                    im.Freeze();

                    source = im;
                }
            }
            else
            {
                return null;
            }

            return source;
        }

        #endregion


    }
}
