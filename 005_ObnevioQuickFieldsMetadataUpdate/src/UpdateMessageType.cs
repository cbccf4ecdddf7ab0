/*
 * Enumerates eight kinds of update message, from Added through Trace.
 */
namespace Obnevio.QuickFields.MetadataUpdater
{
    public enum UpdateMessageType
    {
        Added,
        Delete,
        Update,
        Modify,
        Removed,
        Conflict,
        Message,
        Trace
    }
}
