using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// An implementation of the status of application requests used for status and common errors.
    /// </summary>
    [DataContract]
    public enum AppStatus
    {
        /// <summary>
        /// No status returned (all no errors below are at least -1). Useful for check logic.
        /// </summary>
        None = -1,

        /// <summary>
        /// Successful.
        /// </summary>
        Success = 0,

        /// <summary>
        /// Error - data not found.
        /// </summary>
        NotFound = 100,

        /// <summary>
        /// Error - user not found.
        /// </summary>
        UserNotFound = 101,

        /// <summary>
        /// Error - forbidden.
        /// </summary>
        Forbidden = 200,

        /// <summary>
        /// Error - user does not have create session privilege.
        /// </summary>
        NoCreateSessionPrivilege = 201,
               
        /// <summary>
        /// Error - user does not have create document class privilege.
        /// </summary>
        NoCreateDocumentClassPrivilege = 202,
               
        /// <summary>
        /// Error - user does not have full access.
        /// </summary>
        NoFullAccess = 210,
               
        /// <summary>
        /// Error - an error occurred while receiving this request.
        /// </summary>
        Error = 300,
               
        /// <summary>
        /// Error - parameters sent are invalid.
        /// </summary>
        InputError = 301,
               
        /// <summary>
        /// Error - resource conflict.
        /// </summary>
        Conflict = 400,
               
        /// <summary>
        /// Error - parent resource not found.
        /// </summary>
        ParentNotFound = 500,

        /// <summary>
        /// Error - The given parameter is invalid.
        /// </summary>
        InvalidParameter = 600
    }
}
