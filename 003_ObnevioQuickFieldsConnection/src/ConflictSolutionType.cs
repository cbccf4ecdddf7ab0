/*
 * Ways to settle a conflict; after None = 0 the members take the implicit values 1 to 4, so
 * reordering them changes their codes.
 */
namespace Obnevio.QuickFields.Connection
{
    public enum ConflictSolutionType
    {
        [QFDisplayNameAttribute("No Conflict")] None = 0,
        [QFDisplayNameAttribute("Skip")] Skip,
        [QFDisplayNameAttribute("Keep Both")] Rename,
        [QFDisplayNameAttribute("New Version")] NewVersion,
        [QFDisplayNameAttribute("Link Old")] LinkOld
    }
}
