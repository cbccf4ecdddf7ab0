/*
 * Enumerates the two conflict button choices: Resolve and SkipResolve.
 */
namespace Obnevio.QuickFields.MetadataUpdater
{
    public enum ConflictButtons
    {
        Resolve,
        SkipResolve
    };
}
