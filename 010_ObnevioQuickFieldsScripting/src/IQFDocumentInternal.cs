/*
 * Gives internal code the batch processor document behind a wrapper.
 */
namespace Obnevio.QuickFields.Scripting
{
    internal interface IQFDocumentInternal
    {
        #region Properties
        Obnevio.BatchProcessor.ComponentModel.IDocument ActualDocument { get; }
        #endregion
    }
}
