using System;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// A captured page: its image and the text, word location and annotation files made from it.
    /// </summary>
    [Serializable]
    public class Page : BatchItem
    {
        public string ImageFile { get; set; }

        public string TextFile { get; set; }

        public string LocationFile { get; set; }

        public string AnnotationFile { get; set; }

        public int PageNumber { get; set; }

        public override void DeleteFiles()
        {
            DeleteFile(ImageFile);
            DeleteFile(TextFile);
            DeleteFile(LocationFile);
            DeleteFile(AnnotationFile);
        }
    }
}
