// Stands in for the repository SDK's annotation made of points (base of polyline and freehand) (Obnevio.RepositoryAccess.PointsAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public abstract class PointsAnnotation : AnnotationBase
    {
        public LfColor Color { get; set; }

        public LfColor FillColor { get; set; }

        public FillStyle FillStyle { get; set; }

        public int Opacity { get; set; }

        public LineStyle Style { get; set; }

        public int Thickness { get; set; }

        [JsonProperty("Points")]
        private List<LfPoint> points = new List<LfPoint>();

        [JsonIgnore]
        public IList<LfPoint> Points => points.AsReadOnly();

        [JsonIgnore]
        public int PointCount => points.Count;

        public void RemovePoints(int index, int count)
        {
            points.RemoveRange(index, count);
        }

        public void AddPoints(IList<LfPoint> newPoints)
        {
            points.AddRange(newPoints);
        }
    }
}
