// Stands in for the repository SDK's stamp annotation (Obnevio.RepositoryAccess.StampAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class StampAnnotation : AnnotationBase
    {
        public int StampId { get; set; }

        public LfColor Color { get; set; }

        public LfRectangle Coordinates { get; set; }

        public int Opacity { get; set; }

        public LfPoint Position { get; set; }

        public int Rotation { get; set; }

        public string CustomData { get; set; }

        public byte[] Bitmap { get; set; }

        public StampAnnotation()
        {
            AnnotationType = AnnotationType.Stamp;
        }

        /// <summary>A custom stamp of the given image, for a page of a document.</summary>
        public StampAnnotation(DocumentInfo document, int pageNumber, byte[] bitmap, int width, int height)
            : this()
        {
            document.GetPageInfo(pageNumber);
            Bitmap = bitmap;
            Coordinates = new LfRectangle(0, 0, width, height);
        }
    }
}
