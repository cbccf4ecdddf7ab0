using System;

namespace Obnevio.QuickFields.Configuration
{
    /// <summary>
    /// The part of a page the viewer zooms to while a field is being edited: fractions of the page
    /// size, the page (-1: the current page), the frame colour (ARGB) and the zoom factor.
    /// </summary>
    [Serializable]
    public class ZoomField
    {
        public bool Enabled { get; set; }

        public int Page { get; set; }

        public string FieldName { get; set; }

        public double LeftFraction { get; set; }

        public double TopFraction { get; set; }

        public double WidthFraction { get; set; }

        public double HeightFraction { get; set; }

        public int Color { get; set; }

        public double ZoomMultiplier { get; set; }
    }
}
