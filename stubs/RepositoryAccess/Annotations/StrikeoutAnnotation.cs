// Stands in for the repository SDK's strikeout annotation (Obnevio.RepositoryAccess.StrikeoutAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class StrikeoutAnnotation : TextAnnotation
    {
        public TextDirection Direction { get; set; }

        public StrikeoutAnnotation()
        {
            AnnotationType = AnnotationType.Strikeout;
        }
    }
}
