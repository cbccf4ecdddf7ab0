using Obnevio.BatchProcessor;
using Obnevio.Collections;
using Obnevio.Project;

namespace Obnevio.QuickFields.MetadataUpdater.Base
{
    /// <summary>
    /// Abstract base for modifications applied to a document. It adds nothing to UpdaterBase but a
    /// protected constructor.
    /// </summary>
    public abstract class DocumentModification : UpdaterBase
    {
        #region Constructors
        /// <summary>
        /// Creates a new document modification.
        /// </summary>
        protected DocumentModification() { }
        #endregion
    }

    /// <summary>
    /// Stores document modifications.
    /// </summary>
    public class DocumentModifications : ListBase<DocumentModification>
    {
        #region Constructors
        /// <summary>
        /// Creates a new document modifications and initializes the underlying
        /// list.
        /// </summary>
        public DocumentModifications() : base() { }
        #endregion
    }
}
