// Stands in for the repository SDK's callout annotation (Obnevio.RepositoryAccess.CalloutAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class CalloutAnnotation : AnnotationBase
    {
        public LfColor BorderColor { get; set; }

        public LineStyle BorderStyle { get; set; }

        public int BorderThickness { get; set; }

        public LfRectangle BoxCoordinates { get; set; }

        public TextDirection Direction { get; set; }

        public LfColor FillColor { get; set; }

        public LfPoint FocusPosition { get; set; }

        public LineEndingStyle FocusStyle { get; set; }

        public int Opacity { get; set; }

        public string Text { get; set; }

        public int TextSize { get; set; }

        public CalloutAnnotation()
        {
            AnnotationType = AnnotationType.Callout;
        }
    }
}
