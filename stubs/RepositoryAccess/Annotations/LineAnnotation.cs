// Stands in for the repository SDK's line annotation (Obnevio.RepositoryAccess.LineAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class LineAnnotation : AnnotationBase
    {
        public LfPoint BeginPosition { get; set; }

        public LineEndingStyle BeginStyle { get; set; }

        public LfColor Color { get; set; }

        public LfColor EndColor { get; set; }

        public LfPoint EndPosition { get; set; }

        public LineEndingStyle EndStyle { get; set; }

        public int Opacity { get; set; }

        public LineStyle Style { get; set; }

        public int Thickness { get; set; }

        public LineAnnotation()
        {
            AnnotationType = AnnotationType.Line;
        }
    }
}
