/*
 * Lifecycle of publishing: ToBeAdded and ToBeUpdated become Added and Updated.
 */
namespace Obnevio.QuickFields.LegacyConverter.ComponentModel
{
    public enum PublishingStatus
    {
        None = 0,
        ToBeAdded = 1,
        ToBeUpdated = 2,
        Added = 3,
        Updated = 4
    }
}
