// Stands in for the repository SDK's rectangle annotation (Obnevio.RepositoryAccess.RectangleAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class RectangleAnnotation : AnnotationBase
    {
        public LfColor BorderColor { get; set; }

        public LineStyle BorderStyle { get; set; }

        public int BorderThickness { get; set; }

        public LfRectangle Coordinates { get; set; }

        public LfColor FillColor { get; set; }

        public int Opacity { get; set; }

        public BoxStyle Style { get; set; }

        public RectangleAnnotation()
        {
            AnnotationType = AnnotationType.Rectangle;
        }
    }
}
