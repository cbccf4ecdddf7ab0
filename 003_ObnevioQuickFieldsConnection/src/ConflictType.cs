/*
 * Kinds of conflict between an incoming session or document class and an existing one, plus a
 * conflict inside the package itself; the values follow implicitly from None = 0.
 */
namespace Obnevio.QuickFields.Connection
{
    public enum ConflictType
    {
        [QFDisplayNameAttribute("No Conflict")] None = 0,
        /// <summary>
        /// This member is 1 and ConflictWithinPackage is 5; inserting a member shifts every later
        /// code.
        /// </summary>
        [QFDisplayNameAttribute("Session Conflict With Session")] SessionConflictWithExistingSession,
        [QFDisplayNameAttribute("Session Conflict With Document Class")] SessionConflictWithExistingDocumentClass,
        [QFDisplayNameAttribute("Document Class Conflict With Session")] DocumentClassConflictWithExistingSession,
        [QFDisplayNameAttribute("Document Class Conflict With Document Class")] DocumentClassConflictWithExistingDocumentClass,
        [QFDisplayNameAttribute("Within Package Conflict")] ConflictWithinPackage
    }
}
