namespace Obnevio.QuickFields.MetadataUpdater
{
    /// <summary>
    /// Members take the values 0 to 4 in declared order, so IterativeUpdate is the default value.
    /// </summary>
    public enum UpdatePass
    {
        /// <summary>
        /// Re-update the document incrementally.
        /// </summary>
        IterativeUpdate,
        /// <summary>
        /// Set the document's id.
        /// </summary>
        Pass1,
        /// <summary>
        /// Set the document's template.
        /// </summary>
        Pass2,
        /// <summary>
        /// Set the document metadata.
        /// </summary>
        Pass3,
        /// <summary>
        /// This is the final pass that is used to do custom options only.
        /// </summary>
        ActionsPass
    }
}
