// Stands in for the batch-processing engine: the document, page, file and context objects a
// process runs on.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Linq;
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor
{
    public class BPContext : IBPContext
    {
        public BPContext(IBPDocumentEx document, IBPPageEx page)
        {
            Document = document;
            Page = page;
        }

        public IBPDocumentEx Document { get; private set; }

        public IBPPageEx Page { get; private set; }
    }

    public class BPDocument : IBPDocumentEx
    {
        private readonly BPTokenManager tokenManager = new BPTokenManager();
        private readonly BPStatusMessages statusMessages = new BPStatusMessages();
        private readonly List<IBPPageEx> pages = new List<IBPPageEx>();
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public BPDocument(string name, string electronicFile)
        {
            Name = name;
            ElectronicFile = electronicFile;
        }

        public string Name { get; private set; }

        public string ElectronicFile { get; private set; }

        public string this[string name]
        {
            get
            {
                string value;
                return properties.TryGetValue(name, out value) ? value : string.Empty;
            }

            set
            {
                properties[name] = value;
            }
        }

        public IList<IBPPageEx> Pages
        {
            get { return pages; }
        }

        public BPTokenManager Tokens
        {
            get { return tokenManager; }
        }

        public BPStatusMessages Messages
        {
            get { return statusMessages; }
        }

        public IBPTokenManager GetTokenManager()
        {
            return tokenManager;
        }

        public IBPStatusMessages GetStatusMessages()
        {
            return statusMessages;
        }

        public int GetPageCount()
        {
            return pages.Count;
        }

        public IBPPageEx GetPage(int pageNumber)
        {
            return pages[pageNumber - 1];
        }
    }

    public class BPPage : IBPPageEx
    {
        private readonly BPTokenManager tokenManager = new BPTokenManager();
        private readonly BPStatusMessages statusMessages = new BPStatusMessages();
        private readonly int pageNumber;

        public BPPage(int pageNumber, string imageFile)
        {
            this.pageNumber = pageNumber;
            Image = new BPImageFile(imageFile);
        }

        public string XML
        {
            get { return new XElement("Page", new XAttribute("Number", pageNumber), new XAttribute("Image", Image == null ? string.Empty : Image.Filename)).ToString(); }
        }

        public IBPImageFile Image { get; set; }

        public IBPTextFile Text { get; set; }

        public IBPLocFile Locations { get; set; }

        public IBPAnnotationFile Annotations { get; set; }

        public BPTokenManager Tokens
        {
            get { return tokenManager; }
        }

        public BPStatusMessages Messages
        {
            get { return statusMessages; }
        }

        public IBPTokenManager GetTokenManager()
        {
            return tokenManager;
        }

        public IBPStatusMessages GetStatusMessages()
        {
            return statusMessages;
        }

        public int GetPageNumber()
        {
            return pageNumber;
        }
    }

    /// <summary>
    /// A page's image file; its properties are read from the image.
    /// </summary>
    public class BPImageFile : IBPImageFile
    {
        private Image image;

        public BPImageFile(string filename)
        {
            Filename = filename;
        }

        public string Filename { get; set; }

        /// <summary>
        /// IMAGETYPE (a BPImageOutputEnum value, from the extension), WIDTH, HEIGHT (pixels),
        /// XDPI and YDPI.
        /// </summary>
        public object this[string name]
        {
            get
            {
                switch (name.ToUpperInvariant())
                {
                    case "IMAGETYPE":
                        switch (Path.GetExtension(Filename).ToLowerInvariant())
                        {
                            case ".tif":
                            case ".tiff":
                                return (int)BPImageOutputEnum.bpImageOutputTIFF;
                            case ".jpg":
                            case ".jpeg":
                                return (int)BPImageOutputEnum.bpImageOutputJPG;
                            case ".png":
                                return (int)BPImageOutputEnum.bpImageOutputPNG;
                            default:
                                return 0;
                        }
                }

                bool wasLoaded = IsLoaded();
                LoadImageIntoMemory();
                try
                {
                    switch (name.ToUpperInvariant())
                    {
                        case "WIDTH":
                            return image.Width;
                        case "HEIGHT":
                            return image.Height;
                        case "XDPI":
                            return (int)Math.Round(image.HorizontalResolution);
                        case "YDPI":
                            return (int)Math.Round(image.VerticalResolution);
                        default:
                            return null;
                    }
                }
                finally
                {
                    if (!wasLoaded)
                    {
                        UnloadImage(false);
                    }
                }
            }
        }

        public bool IsLoaded()
        {
            return image != null;
        }

        public void LoadImageIntoMemory()
        {
            if (image == null)
            {
                image = System.Drawing.Image.FromFile(Filename);
            }
        }

        public void UnloadImage(bool save)
        {
            if (image != null)
            {
                if (save)
                {
                    image.Save(Filename);
                }

                image.Dispose();
                image = null;
            }
        }
    }
}
