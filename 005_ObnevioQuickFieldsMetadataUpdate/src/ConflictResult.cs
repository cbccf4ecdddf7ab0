/*
 * Lists the conflict outcomes: None, Resolve, Skip or Cancel.
 */
namespace Obnevio.QuickFields.MetadataUpdater
{
    public enum ConflictResult
    {
        None,
        Resolve,
        Skip,
        Cancel
    }
}
