using System;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using System.IO;
namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    /// <summary>
    /// Defines the properties and methods for working with a scripted page.
    /// </summary>
    internal class QFScriptedPageBase : BaseScriptObject, IQFPageBase
    {
        /// <summary>
        /// A page comes either from XML or from a live Page. Update writes changes back only when
        /// both exist.
        /// </summary>
        private string outputXml;
        /// <summary>
        /// NonSerialized means a serialized copy keeps only the XML and rebuilds the page the first
        /// time it is used.
        /// </summary>
        [NonSerialized]
        private Page page;

        protected QFScriptedPageBase(string xml)
        {
            this.outputXml = xml;
        }

        protected QFScriptedPageBase(Page page)
        {
            this.page = page;
            this.outputXml = null;
        }

        #region Properties

        /// <summary>
        /// Gets the associated tokens with this page.
        /// </summary>
        public IQFTokens Tokens
        {
            get
            {
                EnsurePage();
                // A new QFTokens is built on each read, so its snapshot of the original token
                // names is taken at that moment.
                return new QFTokens(page.Tokens);
            }
        }

        public string ImageFile
        {
            get
            {
                EnsurePage();
                // With neither a page nor XML, page is still null and this throws
                // NullReferenceException; IsBookmarked guards against that case.
                return page.ImageFile;
            }
        }

        public string TextFile
        {
            get
            {
                EnsurePage();
                return page.TextFile;
            }
        }

        public string LocationFile
        {
            get
            {
                EnsurePage();
                return page.LocationFile;
            }
        }

        public string AnnotationFile
        {
            get
            {
                EnsurePage();
                return page.AnnotationFile;
            }
        }

        public bool IsBookmarked
        {
            get
            {
                EnsurePage();
                return page != null && page.IsBookmarked;
            }
            set
            {
                EnsurePage();
                if (page != null)
                {
                    page.IsBookmarked = value;
                }
            }
        }

        #endregion

        #region Internal Properties

        internal string OutputXml
        {
            get { return outputXml; }
        }

        internal Page Page
        {
            get
            {
                //For backwards compatibility, if the page is requested, but has not yet been created, create it from the xml.
                EnsurePage();
                return page;
            }
        }

        #endregion

        #region Methods

        public virtual void Update()
        {
            if (this.page != null && this.outputXml != null)
            {
                // Pages built from a live Page have null XML and are never turned into XML here.
                outputXml = PageConverter.SavePage(page);
            }
        }

        /// <summary>
        /// Gets the linked file path based on the PageFile type
        /// </summary>
        /// <param name="pageFile">The PageFile to get</param>
        /// <returns>The file path to the linked file</returns>
        public string GetPageFile(QFPageFile pageFile)
        {
            switch (pageFile)
            {
                case QFPageFile.Image:
                    return ImageFile;
                case QFPageFile.Text:
                    return TextFile;
                case QFPageFile.Location:
                    return LocationFile;
                case QFPageFile.Annotation:
                    return AnnotationFile;
                default:
                    // An unknown enum value gives an empty path, which PageFileExists reports as
                    // false.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets whether a page file is accessible
        /// </summary>
        /// <param name="pageFile">The PageFile type to check</param>
        /// <returns>True if the page file is accessible, otherwise false</returns>
        public bool PageFileExists(QFPageFile pageFile)
        {
            string path = GetPageFile(pageFile);
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            return File.Exists(path);
        }

        private void EnsurePage()
        {
            // The page is built at most once; after that, changes to the XML are not reloaded.
            if (page == null && outputXml != null)
            {
                this.page = PageConverter.CreatePage(outputXml);
            }
        }
        #endregion
    }
}
