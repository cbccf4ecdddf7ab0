/*
 * Approval and storage states of a document, each with an explicit code from 0 to 5 and a display
 * name.
 */
namespace Obnevio.QuickFields.Connection
{
    public enum DocumentApprovalState
    {
        [QFDisplayNameAttribute("None")] None = 0,
        [QFDisplayNameAttribute("Pending")] Pending = 1,
        [QFDisplayNameAttribute("Approved")] Approved = 2,
        [QFDisplayNameAttribute("Admin Approval")] AdminApproval = 3,
        [QFDisplayNameAttribute("Storing")] Storing = 4,
        [QFDisplayNameAttribute("Storage Failure")] StorageFailure = 5
    }
}
