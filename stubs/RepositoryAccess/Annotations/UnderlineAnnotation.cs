// Stands in for the repository SDK's underline annotation (Obnevio.RepositoryAccess.UnderlineAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class UnderlineAnnotation : TextAnnotation
    {
        public TextDirection Direction { get; set; }

        public UnderlineAnnotation()
        {
            AnnotationType = AnnotationType.Underline;
        }
    }
}
