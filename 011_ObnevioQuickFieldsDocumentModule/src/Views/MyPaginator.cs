/*
 * Builds each page of a MyDocument on demand for a WPF viewer. GetPage takes the stored FixedPage
 * and, when its image is missing, queued for reload or rotated, or a "ZoomField" rectangle is
 * present, clears it, loads the file through CreateImage, rotates it in ApplyRotation and re-adds
 * the image, then the field. UpdatePage and RefreshPage raise PagesChanged so the viewer asks for
 * that page again. BeginPageLoad and EndPageLoad bracket async requests, and a one-shot timer
 * raises PagesLoaded after the first burst of GetPage calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

using Obnevio.QuickFields.Controls;
using Obnevio.QuickFields.Connection;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    class MyPaginator : DynamicDocumentPaginator
    {
        MyDocument document;
        /// <summary>
        /// Holds queued updates that are not rotations; GetPage reads and removes the entries for
        /// the page it builds.
        /// </summary>
        HashSet<UpdateInfo> updateIndices;
        System.Windows.Controls.Primitives.DocumentPageView pageView;
        DispatcherTimer pagesLoadedTimer;
        public MyPaginator(MyDocument document)
        {
            this.document = document;
            updateIndices = new HashSet<UpdateInfo>();
            GetPageCompleted += MyPaginator_GetPageCompleted;
        }
        public event EventHandler PagesLoaded;
        public event EventHandler BeginPageLoad;
        public event EventHandler EndPageLoad;
        /// <summary>
        /// A rotation is not queued: pending becomes committed plus the step, so two steps before a
        /// rebuild don't add up (committed 90 and two steps of 90 still give pending 180). Either
        /// way only this page is reported changed.
        /// </summary>
        public void UpdatePage(UpdateInfo updateInfo)
        {
            if (updateInfo.State == UpdateState.RotateImage)
            {
                int angle = document.Images[updateInfo.PageIndex].CurrentFixedPageRotation;
                angle += updateInfo.Rotation;
                document.Images[updateInfo.PageIndex].PendingFixedPageRotation = (short)angle;
            }
            else
            {
                updateIndices.Add(updateInfo);
            }

            OnPagesChanged(new PagesChangedEventArgs(updateInfo.PageIndex, 1));
        }

        public void RefreshPage(int pageIndex)
        {
            OnPagesChanged(new PagesChangedEventArgs(pageIndex, 1));
        }


        /// <summary>
        /// Created and started on first read. GetPage stops and restarts it while it runs, so
        /// PagesLoaded fires once 500 ms pass with no GetPage call; after that tick it stays
        /// stopped, since GetPage only restarts it when it was enabled.
        /// </summary>
        private DispatcherTimer PagesLoadedTimer
        {
            get
            {
                if (pagesLoadedTimer == null)
                {
                    pagesLoadedTimer = new DispatcherTimer();
                    pagesLoadedTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                    pagesLoadedTimer.Tick += PagesLoadedTimer_Tick;
                    pagesLoadedTimer.Start();
                }
                return pagesLoadedTimer;
            }
        }

        void PagesLoadedTimer_Tick(object sender, EventArgs e)
        {
            PagesLoadedTimer.Stop();

            if (PagesLoaded != null)
            {
                PagesLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises BeginPageLoad before the base class handles the request; completion comes back
        /// through GetPageCompleted.
        /// </summary>
        public override void GetPageAsync(int pageNumber, object userState)
        {
            if (BeginPageLoad != null)
            {
                BeginPageLoad(this, EventArgs.Empty);
            }
            pageView = userState as System.Windows.Controls.Primitives.DocumentPageView;
            base.GetPageAsync(pageNumber, userState);
        }

        public override DocumentPage GetPage(int pageIndex)
        {
            // Valid indices run from 0 to Images.Count - 1, and document.Pages must have at least
            // that many entries.
            if (pageIndex >= document.Images.Count || pageIndex < 0)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }
            bool refresh = false;

            // Holding the timer off during the build keeps PagesLoaded from firing mid-burst;
            // refresh restarts it at the end.
            if (this.PagesLoadedTimer.IsEnabled)
            {
                this.PagesLoadedTimer.Stop();
                refresh = true;
            }

            var page = document.Pages[pageIndex].Child;
            var image = page?.GetChildOfType<DocumentImage>(false);
            Rectangle field = null;
            var refreshImage = false;
            bool imageFound = false;
            bool rotateImage = false;
            bool newImage = false;

            if (page == null)
            {
                return DocumentPage.Missing;
            }

            if (page.Children.Count > 0)
            {
                field = (Rectangle)page.GetChildWithName("ZoomField", false);
            }

            // Set only by the ZoomField rectangle, which is kept so it can be put back above the
            // image after the children are cleared.
            imageFound = field != null;

            var imageInfo = document.Images[pageIndex];

            // Where is lazy, so the loop must read the matching updates before RemoveWhere deletes
            // them; the other order would lose the flags.
            var updates = updateIndices.Where(p => p.PageIndex == pageIndex);
            if (updates != null)
            {
                foreach (var update in updates)
                {
                    refreshImage |= update.State == UpdateState.UpdateImage;
                    rotateImage |= update.State == UpdateState.RotateImage;
                }
                updateIndices.RemoveWhere(p => p.PageIndex == pageIndex);
            }

            newImage = image == null || image.Source == null;
            rotateImage = rotateImage || (imageInfo.CurrentFixedPageRotation > 0 || imageInfo.PendingFixedPageRotation > 0);

            try
            {


                if (newImage || refreshImage || rotateImage || imageFound)
                {
                    // Re-adding puts the image at Children[0], which dpage_PageDestroyed relies
                    // on, and the field after it so it draws on top.
                    page.Children.Clear();


                    if (newImage || refreshImage)
                    {
                        var imageFile = imageInfo.ImageFile;
                        if (image == null)
                        {
                            image = new DocumentImage();
                        }

                        var bitmap = CreateImage(imageFile, refreshImage, imageInfo);

                        image.Source = bitmap;
                        image.PageNumber = pageIndex + 1;

                        RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
                        // ApplyRotation may swap the page's Width and Height, and the size read
                        // below reflects that.
                        ApplyRotation(page, imageInfo, false);
                    }

                    page.Children.Add(image);

                    if (imageFound)
                    {
                        page.Children.Add(field);
                    }
                }
            }
            catch (Exception)
            {
            }

            var size = new Size(page.Width, page.Height);

            if (refresh)
            {
                this.PagesLoadedTimer.Start();
            }
            // MyDocumentPage numbers are 1-based; dpage_PageDestroyed maps them back to an index.
            var dpage = new MyDocumentPage(page, size, new Rect(size), new Rect(size), pageIndex + 1);
            dpage.PageDestroyed += dpage_PageDestroyed;
            return dpage;
        }

        /// <summary>
        /// Does nothing unless a pending or committed rotation is above zero. Uses pending if set,
        /// else committed, with 360 as 0. WPF turns clockwise about the origin, so content is
        /// shifted back: for InitialSize 816 by 1056 at 90 degrees x spans -1056 to 0, giving
        /// offsetX 1056 and a 1056 by 816 page; 180 shifts by (816, 1056); other angles such as 270
        /// shift y by 816.
        /// </summary>
        private void ApplyRotation(FixedPage page, MyDocument.PageInfo imageInfo, bool newImage)
        {
            if (imageInfo.PendingFixedPageRotation > 0 || imageInfo.CurrentFixedPageRotation > 0)
            {
                double width = imageInfo.InitialSize.Height;
                double height = imageInfo.InitialSize.Width;
                double pageAngle = imageInfo.PendingFixedPageRotation == 0 ? imageInfo.CurrentFixedPageRotation : imageInfo.PendingFixedPageRotation;
                double offsetX = 0;
                double offsetY = 0;

                if (pageAngle == 360)
                {
                    pageAngle = 0;
                }


                TransformGroup pageTranform = new TransformGroup();
                RotateTransform pageRotateTransform = new RotateTransform(pageAngle);

                //Rotate the page.
                pageTranform.Children.Add(pageRotateTransform);

                // GetPage passes false; when true, the first child is counter-rotated by the
                // pending angle and shifted, and the page gets no translation.
                if (newImage)
                {
                    //Rotate the image

                    Image pageImage = page.Children[0] as Image;
                    var imageTransform = new TransformGroup();

                    RotateTransform rotateTransform = new RotateTransform(-imageInfo.PendingFixedPageRotation);
                    var angle = 360 - imageInfo.PendingFixedPageRotation;

                    if (angle == 90)
                    {
                        offsetX = imageInfo.InitialSize.Height;
                        width = imageInfo.InitialSize.Height;
                        height = imageInfo.InitialSize.Width;
                    }
                    else if (angle == 180)
                    {
                        offsetX = imageInfo.InitialSize.Width;
                        offsetY = imageInfo.InitialSize.Height;
                        width = imageInfo.InitialSize.Width;
                        height = imageInfo.InitialSize.Height;
                    }
                    else
                    {
                        offsetY = imageInfo.InitialSize.Width;
                        width = imageInfo.InitialSize.Height;
                        height = imageInfo.InitialSize.Width;
                    }

                    imageTransform.Children.Add(rotateTransform);
                    imageTransform.Children.Add(new TranslateTransform(offsetX, offsetY));

                    pageImage.RenderTransform = imageTransform;
                }

                //Page transform
                offsetX = 0;
                offsetY = 0;

                if (pageAngle == 90)
                {
                    offsetX = imageInfo.InitialSize.Height;
                    width = imageInfo.InitialSize.Height;
                    height = imageInfo.InitialSize.Width;
                }
                else if (pageAngle == 180 || pageAngle == 0)
                {
                    if (pageAngle == 180)
                    {
                        offsetX = imageInfo.InitialSize.Width;
                        offsetY = imageInfo.InitialSize.Height;
                    }
                    width = imageInfo.InitialSize.Width;
                    height = imageInfo.InitialSize.Height;
                }
                else
                {
                    offsetY = imageInfo.InitialSize.Width;
                    width = imageInfo.InitialSize.Height;
                    height = imageInfo.InitialSize.Width;
                }

                if (!newImage)
                {
                    pageTranform.Children.Add(new TranslateTransform(offsetX, offsetY));
                }



                // Commits and clears the pending rotation so later builds reuse it: pending 180
                // becomes committed 180, pending 360 becomes 0; with newImage true the committed
                // value becomes 0.
                if ((imageInfo.PendingFixedPageRotation > 0))
                {
                    imageInfo.CurrentFixedPageRotation = newImage ? (short)0 : imageInfo.PendingFixedPageRotation;
                    if (imageInfo.CurrentFixedPageRotation == 360)
                    {
                        imageInfo.CurrentFixedPageRotation = 0;
                    }
                    imageInfo.PendingFixedPageRotation = 0;
                }

                page.RenderTransform = pageTranform;
                page.Height = height;
                page.Width = width;

            }
        }

        /// <summary>
        /// Takes the first child of the destroyed page as the DocumentImage GetPage placed there
        /// and disposes it.
        /// </summary>
        void dpage_PageDestroyed(object sender, EventArgs e)
        {
            MyDocumentPage page = sender as MyDocumentPage;
            if (page != null)
            {
                var fixedPage = document.Pages[page.PageNumber - 1].Child;
                if (fixedPage != null && fixedPage.Children.Count > 0)
                {
                    (fixedPage.Children[0] as DocumentImage).Dispose();
                }
            }
        }

        /// <summary>
        /// The count is known at once from Images.
        /// </summary>
        public override bool IsPageCountValid
        {
            get { return true; }
        }

        public override int PageCount
        {
            get { return document.Images.Count; }
        }

        public override Size PageSize
        {
            get { return document.PageSize; }
            set { this.document.PageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return document; }
        }

        /// <summary>
        /// Position-based navigation is not supported; all three of these members throw.
        /// </summary>
        public override ContentPosition GetObjectPosition(object value)
        {
            throw new NotSupportedException();
        }

        public override int GetPageNumber(ContentPosition contentPosition)
        {
            throw new NotSupportedException();
        }

        public override ContentPosition GetPagePosition(DocumentPage page)
        {
            throw new NotSupportedException();
        }

        private BitmapSource CreateImage(string imageFile, bool refreshImage, MyDocument.PageInfo pageInfo)
        {
            var imageSource = new BitmapImage();
            // OnLoad caching decodes the in-memory copy during EndInit, so the bitmap stays usable
            // after the stream is disposed; Freeze makes it read-only.
            using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(imageFile)))
            {
                imageSource.BeginInit();
                imageSource.CacheOption = BitmapCacheOption.OnLoad;
                imageSource.StreamSource = ms;
                imageSource.EndInit();
                imageSource.Freeze();
            }

            // Turns the bitmap by 360 minus the page angle so both rotations make a full turn:
            // page 90 gives bitmap 270. Angle 0 still yields a 360-degree TransformedBitmap; only
            // 360 returns the plain bitmap.
            var angle = pageInfo.PendingFixedPageRotation == 0 ? pageInfo.CurrentFixedPageRotation : pageInfo.PendingFixedPageRotation;
            var inverseAngle = (short)(360 - angle);
            if (inverseAngle > 0)
            {
                var transformed = new TransformedBitmap();
                transformed.BeginInit();
                transformed.Source = imageSource;
                RotateTransform rotateTransform = new RotateTransform(inverseAngle);
                transformed.Transform = rotateTransform;
                transformed.EndInit();
                return transformed;
            }

            return imageSource;
        }

        void MyPaginator_GetPageCompleted(object sender, GetPageCompletedEventArgs e)
        {
            if (EndPageLoad != null)
            {
                EndPageLoad(this, EventArgs.Empty);
            }
        }
    }
}
