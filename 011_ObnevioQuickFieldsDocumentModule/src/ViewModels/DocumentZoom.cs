using System;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.DocumentModule.ViewModels
{
    /// <summary>
    /// Represents a document zoom level, which can either be a customized zoom value or a default field such as "Fit Page."
    /// </summary>
    public class DocumentZoom
    {
        /// <summary>
        /// The fit modes are stored as negative sentinels inside percent, so a real zoom percent
        /// has to stay at zero or above to avoid being read as a fit mode.
        /// </summary>
        private const int FitPageValue = -1, FitWidthValue = -2, FitHeightValue = -3;

        private int percent = 100;

        /// <summary>
        /// Creates an instance of DocumentZoom with the provided percentage. This is for most zoom levels that are not predefined, such as fit page.
        /// </summary>
        /// <param name="percent">Zoom percent.</param>
        public DocumentZoom(int percent = 100)
        {
            // A negative argument would match one of the sentinels. For example, new
            // DocumentZoom(-2) reports IsFitWidth.
            this.percent = percent;
        }

        /// <summary>
        /// Creates an instance of DocumentZoom with a custom zoom level.
        /// </summary>
        /// <param name="customZoom">Custom zoom percent.</param>
        public DocumentZoom(double customZoom)
        {
            // The cast truncates the value toward zero. ToStringDebug multiplies CustomZoom by
            // 100, so 1.5 shows as "Custom: 150%" while percent is stored as 1.
            this.percent = (int)customZoom;
            CustomZoom = customZoom;
            IsCustomZoom = true;
        }

        /// <summary>
        /// Creates an instance of DocumentZoom, setting the percent to fit-width, fit-height, or fit-page.
        /// </summary>
        /// <param name="fitWidth">Whether to zoom to fit the document page's width.</param>
        /// <param name="fitHeight">Whether to zoom to fit the document page's height.</param>
        /// <param name="fitPage">Whether to zoom to fit the entire document page.</param>
        public DocumentZoom(bool fitWidth, bool fitHeight = false, bool fitPage = false)
        {
            // The flags are checked in priority order: width, then height, then page. If every
            // flag is false, percent stays at its default of 100 and the instance is a plain 100%
            // zoom.
            if (fitWidth)
            {
                percent = FitWidthValue;
            }
            else if (fitHeight)
            {
                percent = FitHeightValue;
            }
            else if (fitPage)
            {
                percent = FitPageValue;
            }
        }

        /// <summary>
        /// Whether the zoom level is fit-to-page.
        /// </summary>
        public bool IsFitPage
        {
            get { return this.percent == FitPageValue; }
        }

        /// <summary>
        /// Whether this zoom instance is a zoom field. If this is true, use the ZoomField property.
        /// </summary>
        public bool IsZoomField
        {
            get
            {
                // A zoom field is indicated only by ZoomField being set. This is independent of
                // percent and of IsCustomZoom.
                return this.ZoomField != null;
            }
        }

        /// <summary>
        /// The zoom field represented by this DocumentZoom instance.
        /// </summary>
        public ZoomField ZoomField { get; set; }

        /// <summary>
        /// Whether the zoom level is fit-to-width.
        /// </summary>
        public bool IsFitWidth
        {
            get { return this.percent == FitWidthValue; }
        }

        /// <summary>
        /// Whether the zoom level is fit-to-height.
        /// </summary>
        public bool IsFitHeight
        {
            get { return this.percent == FitHeightValue; }
        }

        /// <summary>
        /// The zoom level as a percentage.
        /// </summary>
        public int Percent
        {
            get { return percent; }
            // Setting a negative sentinel here turns the instance into a fit mode. The custom-zoom
            // flags are not cleared.
            set { percent = value; }
        }

        /// <summary>
        /// For custom zoom, return the custom zoom factor.
        /// </summary>
        public double CustomZoom { get; private set; }

        /// <summary>
        /// Whether this is a custom zoom.
        /// </summary>
        public bool IsCustomZoom { get; private set; }

        /// <summary>
        /// The string to display in the drop-down list for this zoom level.
        /// </summary>
        public override string ToString()
        {
            // The fit modes are checked before the percent fallback, because otherwise their
            // negative sentinels would be formatted as percents.
            if (this.IsFitPage)
                return Resources.Zoom_FitPage;
            if (this.IsFitWidth)
                return Resources.Zoom_FitWidth;
            if (this.IsFitHeight)
                return Resources.Zoom_FitHeight;

            return String.Format(Resources.Zoom_Percent, this.Percent);
        }

        /// <summary>
        /// The zoom level as a string, including info about zoom fields. For debugging.
        /// </summary>
        public string ToStringDebug()
        {
            if (this.IsFitPage)
                return Resources.Zoom_FitPage;
            if (this.IsFitWidth)
                return Resources.Zoom_FitWidth;
            if (this.IsFitHeight)
                return Resources.Zoom_FitHeight;
            // A custom zoom is checked before a zoom field, so an instance that has both is
            // described as custom.
            if (this.IsCustomZoom)
                return String.Format("Custom: {0}%", this.CustomZoom * 100);
            if (this.IsZoomField)
                return String.Format("ZoomField: Name={0}, Page={1}, Multiplier={2}", this.ZoomField.FieldName,
                                     this.Page, this.Multiplier);

            return String.Format("Percent: {0}%", this.Percent);
        }

        /// <summary>
        /// The zoom top coordinate, when the zoom level represents a zone. Set to zero when not applicable.
        /// </summary>
        public int Top { get; set; }

        /// <summary>
        /// The zoom left coordinate, when the zoom level represents a zone. Set to zero when not applicable.
        /// </summary>
        public int Left { get; set; }

        /// <summary>
        /// The zoom height, when the zoom level represents a zone. Set to zero when not applicable.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// The zoom width, when the zoom level represents a zone. Set to zero when not applicable.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// The zoom top coordinate, as a fraction of the page height, when the zoom level represents a zone. Set to zero when not applicable.
        /// </summary>
        public float TopFraction { get; set; }

        /// <summary>
        /// The zoom left coordinate, as a fraction of the page height, when the zoom level represents a zone. Set to zero when not applicable.
        /// </summary>
        public float LeftFraction { get; set; }

        /// <summary>
        /// The zoom height, as a fraction of the page height, when the zoom level represents a zone. Set to zero when not applicable.
        /// </summary>
        public float HeightFraction { get; set; }

        /// <summary>
        /// The zoom width, as a fraction of the page height, when the zoom level represents a zone. Set to zero when not applicable.
        /// </summary>
        public float WidthFraction { get; set; }

        /// <summary>
        /// The zoom level's page number, if this is a zoom instance that represents a zone. Set to zero when not applicable.
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// The zoom level's color, if this is a zoom instance that represents a zone. Left at the default color when not applicable.
        /// </summary>
        public System.Windows.Media.Color Color { get; set; }

        /// <summary>
        /// The multiplier for the zoom zone, if this is a zoom instance that represents a zone. Set to 0 when not applicable.
        /// </summary>
        public int Multiplier { get; set; }
    }
}
