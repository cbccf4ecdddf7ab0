using System;

namespace Obnevio.QuickFields.Processes.PDF
{
    /// <summary>
    /// Represents the compare options.
    /// </summary>
    [Flags]
    public enum PDFFieldProxyCompareOptions
    {
        /// <summary>
        /// No option, default.
        /// </summary>
        FieldCaption = 0,

        /// <summary>
        /// Indicates that the TokenName should be evaluated.
        /// </summary>
        FieldTokenName = 1,

        /// <summary>
        /// Indicates that the tab order be evaluated.
        /// </summary>
        FieldTabOrder = 2
    }
}
