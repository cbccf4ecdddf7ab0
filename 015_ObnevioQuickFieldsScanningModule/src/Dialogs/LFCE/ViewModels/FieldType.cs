using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
    /// <summary>
    /// Represents the type of field values.
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// Field is a short type.
        /// </summary>
        Short = 1,
        /// <summary>
        /// Field is a long type.
        /// </summary>
        Long = 2,
        /// <summary>
        /// Field is numeric type.
        /// </summary>
        Numeric = 4,
        /// <summary>
        /// Field is date type.
        /// </summary>
        Date = 8,
        /// <summary>
        /// Field is time type.
        /// </summary>
        Time = 16,
        /// <summary>
        /// Field is date time type.
        /// </summary>
        DateTime = 32,
        /// <summary>
        /// Field is string type.
        /// </summary>
        String = 64,
        /// <summary>
        /// Field is list type.
        /// </summary>
        List = 128
    }
}
