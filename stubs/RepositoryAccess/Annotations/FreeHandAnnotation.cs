// Stands in for the repository SDK's freehand annotation (Obnevio.RepositoryAccess.FreeHandAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class FreeHandAnnotation : PointsAnnotation
    {
        public FreeHandAnnotation()
        {
            AnnotationType = AnnotationType.FreeHand;
        }
    }
}
