using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Provides information about a reviewer for a given document.
    /// </summary>
    [DataContract(Namespace = "")]
    public class Reviewer : CountableItem
    {
        /// <summary>
        /// The unique identifer for the reviewer.
        /// The value will be zero if user logon exists.
        /// </summary>
        [DataMember]
        public Int32 UserId { get; set; }

        /// <summary>
        /// The user name of the reviewer, like Domain\User
        /// </summary>
        [DataMember]
        public String UserName { get; set; }

        /// <summary>
        /// True if the reviewer is required.
        /// </summary>
        [DataMember]
        public Boolean IsRequired { get; set; }

        /// <summary>
        /// True if the user name is a group; False if the user name is a user.
        /// </summary>
        [DataMember]
        public Boolean IsGroup { get; set; }

        /// <summary>
        /// The ID for the document class to which the reviewer
        /// is affixed.
        /// </summary>
        [DataMember]
        public Int32 DocumentClassId { get; set; }

        /// <summary>
        /// True if the document has been approved; False if the document has not been approved.
        /// </summary>
        [DataMember]
        public Boolean HasApproved { get; set; }

    }
}
