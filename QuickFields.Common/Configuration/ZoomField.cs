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

        public float LeftFraction { get; set; }

        public float TopFraction { get; set; }

        public float WidthFraction { get; set; }

        public float HeightFraction { get; set; }

        public int Color { get; set; }

        public int ZoomMultiplier { get; set; }
    }
}
