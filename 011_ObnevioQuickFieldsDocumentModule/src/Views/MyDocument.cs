/*
 * Describes a fixed document whose pages are image files, listed as PageInfo entries, and hands
 * its pagination to a MyPaginator created in the constructor. The paginator takes its page count
 * and each page's file, size and rotation from Images, and reads and writes PageSize.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    class MyDocument : FixedDocument, IDocumentPaginatorSource
    {
        DocumentPaginator paginator;

        private List<PageInfo> imageFiles = new List<PageInfo>();

        /// <summary>
        /// Defaults to 816 by 1056 device-independent units, which at WPF's 96 units per inch is
        /// 8.5 by 11 inches.
        /// </summary>
        private double _pageWidth = 816;
        private double _pageHeight = 1056;

        public MyDocument()
        {
            paginator = new MyPaginator(this);
        }

        /// <summary>
        /// Because the class re-lists IDocumentPaginatorSource, this property answers interface
        /// callers such as viewers, not the base one.
        /// </summary>
        public DocumentPaginator DocumentPaginator
        {
            get { return paginator; }
        }

        public List<PageInfo> Images
        {
            get { return this.imageFiles; }
        }

        public Size PageSize
        {
            get { return new Size(_pageWidth, _pageHeight); }
            set
            {
                _pageWidth = value.Width;
                _pageHeight = value.Height;
            }
        }
        public void RemoveChild(Object child)
        {
            RemoveLogicalChild(child);
        }
        internal class PageInfo
        {
            public string ImageFile { get; private set; }
            public short CurrentFixedPageRotation { get; set; }
            public short PendingFixedPageRotation { get; set; }
            public short CurrentImageRotation { get; set; }
            public Size InitialSize { get; private set; }

            public PageInfo(string imageFile, Size initialSize, short imageRotation)
            {
                ImageFile = imageFile;
                InitialSize = initialSize;
                CurrentImageRotation = imageRotation;

            }

            public void UpdateSize(double width, double height)
            {
                InitialSize = new Size(width, height);
            }
        }
    }
}
