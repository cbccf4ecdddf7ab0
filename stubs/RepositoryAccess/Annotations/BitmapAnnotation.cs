// Stands in for the repository SDK's image annotation (Obnevio.RepositoryAccess.BitmapAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class BitmapAnnotation : AnnotationBase
    {
        public byte[] ImageData { get; set; }

        public int Opacity { get; set; }

        public LfPoint Position { get; set; }

        public int Rotation { get; set; }

        public LfSize Size { get; set; }

        public BitmapAnnotation()
        {
            AnnotationType = AnnotationType.Image;
        }
    }
}
