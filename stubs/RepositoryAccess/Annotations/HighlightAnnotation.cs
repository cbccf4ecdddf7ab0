// Stands in for the repository SDK's highlight annotation (Obnevio.RepositoryAccess.HighlightAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class HighlightAnnotation : TextAnnotation
    {
        public HighlightAnnotation()
        {
            AnnotationType = AnnotationType.Highlight;
        }
    }
}
