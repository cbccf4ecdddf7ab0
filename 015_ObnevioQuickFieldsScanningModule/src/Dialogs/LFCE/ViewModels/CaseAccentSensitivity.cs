namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
    /// <summary>
    /// Options for searching.
    /// </summary>
    public enum CaseAccentSensitivity
    {
        /// <summary>
        /// Uses the global search default.
        /// </summary>
        [SRDisplayName("")]
        Default,

        /// <summary>
        /// Case sensitive accent sensitive.
        /// </summary>
        [SRDisplayName("CS,AS")]
        CaseSensitiveAccentSensitive,

        /// <summary>
        /// Case insensitive accent insensitive.
        /// </summary>
        [SRDisplayName("CI,AI")]
        CaseInsensitiveAccentInsensitive,

        /// <summary>
        /// Case insensitive accent sensitive.
        /// </summary>
        [SRDisplayName("CI,AS")]
        CaseInsensitiveAccentSensitive
    }
}
