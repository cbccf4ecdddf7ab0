// Stands in for the batch-processing engine's SDK: the zone manager of a process, which reads the
// <ZoneManager><Zone Name Left Top Width Height Units/>…</ZoneManager> settings.
using System;
using System.Collections.Generic;
using Interop.BPINTERFACES10Lib;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public class ZoneManager
    {
        public const string XmlElementName = "ZoneManager";

        private readonly List<BPZone> zones = new List<BPZone>();

        public int GetZoneCount()
        {
            return zones.Count;
        }

        public IBPZoneEx GetZone(int index)
        {
            return zones[index];
        }

        /// <summary>
        /// A copy that can be converted without changing the stored zone.
        /// </summary>
        public IBPZoneEx GetZoneCopy(int index)
        {
            return zones[index].Clone();
        }

        /// <summary>
        /// Reads the zones of the ZoneManager element the markup is on; the cursor is left on the
        /// element's last node (its end tag, or the element itself when empty).
        /// </summary>
        public void LoadProperties(IBPXMLMarkup markup)
        {
            var reader = (IBPXmlReader)markup;
            zones.Clear();
            if (reader.Name != XmlElementName)
            {
                return;
            }

            if (markup is XmlMarkup && ((XmlMarkup)markup).Reader.IsEmptyElement)
            {
                return;
            }

            reader.Read();
            while (reader.Name == "Zone")
            {
                zones.Add(new BPZone(
                    reader.GetAttribute("Name"),
                    ParseInt(reader.GetAttribute("Left")),
                    ParseInt(reader.GetAttribute("Top")),
                    ParseInt(reader.GetAttribute("Width")),
                    ParseInt(reader.GetAttribute("Height")),
                    ParseUnits(reader.GetAttribute("Units"))));
                reader.Read();
            }
        }

        private static int ParseInt(string value)
        {
            double number;
            return double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number) ? (int)Math.Round(number) : 0;
        }

        private static ZoneExUnitEnum ParseUnits(string value)
        {
            int number;
            if (int.TryParse(value, out number))
            {
                return (ZoneExUnitEnum)number;
            }

            ZoneExUnitEnum units;
            if (!string.IsNullOrEmpty(value) && (Enum.TryParse(value, true, out units) || Enum.TryParse("bpZoneExUnit" + value, true, out units)))
            {
                return units;
            }

            return ZoneExUnitEnum.bpZoneExUnitPixels;
        }
    }

    /// <summary>
    /// A named rectangle on a page. Percent zones hold percentages of the page size; inch zones
    /// hold thousandths of an inch.
    /// </summary>
    public class BPZone : IBPZoneEx
    {
        public BPZone(string name, int left, int top, int width, int height, ZoneExUnitEnum units)
        {
            Name = name;
            Left = left;
            Top = top;
            Width = width;
            Height = height;
            Units = units;
        }

        public string Name { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public ZoneExUnitEnum Units { get; set; }

        public BPZone Clone()
        {
            return new BPZone(Name, Left, Top, Width, Height, Units);
        }

        /// <summary>
        /// Converts to pixels: x and y are the page width and height in pixels for percent zones,
        /// or the horizontal and vertical resolution for inch zones.
        /// </summary>
        public void Convert(ZoneExUnitEnum units, int x, int y)
        {
            if (units != ZoneExUnitEnum.bpZoneExUnitPixels || Units == units)
            {
                return;
            }

            double scaleX = Units == ZoneExUnitEnum.bpZoneExUnitPercent ? x / 100.0 : x / 1000.0;
            double scaleY = Units == ZoneExUnitEnum.bpZoneExUnitPercent ? y / 100.0 : y / 1000.0;
            Left = (int)Math.Round(Left * scaleX);
            Width = (int)Math.Round(Width * scaleX);
            Top = (int)Math.Round(Top * scaleY);
            Height = (int)Math.Round(Height * scaleY);
            Units = units;
        }
    }
}
