// Stands in for the repository SDK's text box annotation (Obnevio.RepositoryAccess.TextBoxAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class TextBoxAnnotation : AnnotationBase
    {
        public LfColor BorderColor { get; set; }

        public LineStyle BorderStyle { get; set; }

        public int BorderThickness { get; set; }

        public LfRectangle Coordinates { get; set; }

        public TextDirection Direction { get; set; }

        public LfColor FillColor { get; set; }

        public int Opacity { get; set; }

        public string Text { get; set; }

        public int TextSize { get; set; }

        public TextBoxAnnotation()
        {
            AnnotationType = AnnotationType.Text;
        }
    }
}
