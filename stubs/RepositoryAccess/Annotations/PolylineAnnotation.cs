// Stands in for the repository SDK's polyline annotation (Obnevio.RepositoryAccess.PolylineAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class PolylineAnnotation : PointsAnnotation
    {
        public PolylineAnnotation()
        {
            AnnotationType = AnnotationType.Polyline;
        }
    }
}
