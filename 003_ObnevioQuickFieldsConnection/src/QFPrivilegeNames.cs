using System;
using System.Linq;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Names of the trustee privileges
    /// </summary>
    public static class QFPrivilegeNames
    {
        /// <summary>
        /// No privileges
        /// </summary>
        public const string None = "No Privileges";
        /// <summary>
        /// Manage Trustees privilege name
        /// </summary>
        public const string ManageTrustees = "Trustee Manager";
        /// <summary>
        /// Create Sessions privilege name
        /// </summary>
        public const string CreateSessions = "Create Sessions";
        /// <summary>
        /// Delete Sessions privilege name
        /// </summary>
        public const string DeleteSessions = "Delete Sessions";
        /// <summary>
        /// Create Document Classes privilege name
        /// </summary>
        public const string CreateDocumentClasses = "Create Document Classes";
        /// <summary>
        /// Delete Document Classes privilege name
        /// </summary>
        public const string DeleteDocumentClasses = "Delete Document Classes";
        /// <summary>
        /// Session Administrator privilege name
        /// </summary>
        public const string SessionAdministrator = "Session Administrator";
        /// <summary>
        /// Document Class Administrator privilege name
        /// </summary>
        public const string DocumentClassAdministrator = "Document Class Administrator";
        /// <summary>
        /// Create Documents privilege name
        /// </summary>
        public const string CreateDocuments = "Create Documents";
        /// <summary>
        /// Delete Documents privilege name
        /// </summary>
        public const string DeleteDocuments = "Delete Documents";
        /// <summary>
        /// Store Documents privilege name
        /// </summary>
        public const string StoreDocuments = "Store Documents";
        /// <summary>
        /// Modify Storage Options privilege name
        /// </summary>
        public const string ModifyStorageOptions = "Modify Storage Options";
        /// <summary>
        /// Modify Revision View privilege name
        /// </summary>
        public const string ModifyRevisionView = "Modify Revision View";
        /// <summary>
        /// Document Revision Administrator privilege name
        /// </summary>
        public const string DocumentRevisionAdministrator = "Document Revision Administrator";
        /// <summary>
        /// Admin Reviewer privilege name
        /// </summary>
        public const string AdminReviewer = "Admin Reviewer";
        /// <summary>
        /// Scanner Operator privilege name
        ///</summary>
        public const string ScannerOperator = "Scanner Operator";
        /// <summary>
        /// Administrator privilege name
        /// </summary>
        public const string Administrator = "Administrator";

        /// <summary>
        /// Joins privilege names into a comma-delimited list
        /// </summary>
        /// <param name="privileges">Privileges to join</param>
        /// <returns><see cref="string"/> containing comma-delimited privilege names</returns>
        public static string Join(params string[] privileges)
        {
            // An empty argument list yields an empty string rather than null.
            return privileges.Length > 0 ? string.Join(",", privileges) : string.Empty;
        }

        /// <summary>
        /// Checks if the privilege is present in the available privileges
        /// </summary>
        /// <param name="privilegesToCheck"><see cref="string"/> containing the privilege name to check</param>
        /// <param name="availablePrivileges"><see cref="QuickFieldsPrivileges"/> flag enum containing available privileges</param>
        /// <returns><see langword="true"/> if the privilege to check is present in available privileges; otherwise, <see langword="false"/></returns>
        public static bool HasPrivilege(string privilegesToCheck, QuickFieldsPrivileges availablePrivileges)
        {
            // The flag enum is turned into the same comma-delimited name form so both overloads
            // share one comparison.
            string availablePrivilegesString = Util.ConvertFlagEnumToString(availablePrivileges);
            return HasPrivilege(privilegesToCheck, availablePrivilegesString);
        }

        /// <summary>
        /// Checks if the privilege is present in the available privileges
        /// </summary>
        /// <param name="privilegeToCheck"><see cref="string"/> containing the privilege name to check</param>
        /// <param name="availablePrivileges"><see cref="string"/> containing comma-delimited privileges</param>
        /// <returns><see langword="true"/> if the privilege to check is present in available privileges; otherwise, <see langword="false"/></returns>
        public static bool HasPrivilege(string privilegeToCheck, string availablePrivileges)
        {
            // Null, empty or whitespace on either side never matches, so "None" only matches when
            // it is listed explicitly.
            if (string.IsNullOrWhiteSpace(privilegeToCheck) || string.IsNullOrWhiteSpace(availablePrivileges))
            {
                return false;
            }

            // Items are not trimmed, so "A, B" holds " B" with a leading space and will not match
            // "B".
            foreach (string privilege in availablePrivileges.Split(new char[] { ',' }))
            {
                // Comparison is ordinal and case-sensitive; "administrator" does not match
                // "Administrator".
                if (string.Equals(privilege, privilegeToCheck))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
