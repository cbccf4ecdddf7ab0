namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// Exposes the session item behind a script object.
    /// </summary>
    internal interface IRealObject
    {
        /// <summary>
        /// This is the session item that this script object wraps.
        /// </summary>
        Obnevio.BatchProcessor.ISessionItem Item { get; }
    }
}
