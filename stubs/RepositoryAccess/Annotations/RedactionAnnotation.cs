// Stands in for the repository SDK's redaction annotation (Obnevio.RepositoryAccess.RedactionAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class RedactionAnnotation : TextAnnotation
    {
        public bool IsWhiteout { get; set; }

        public RedactionAnnotation()
        {
            AnnotationType = AnnotationType.Redaction;
        }
    }
}
