using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// User or group of users that can access Document Processing.
    /// </summary>
    [Serializable()]
    [DataContract(Namespace = "")]
    public class UserServiceData
    {
        /// <summary>
        /// Username.
        /// </summary>
        [DataMember]
        public String Name;

        /// <summary>
        /// User identifier represented in SID format.
        /// </summary>
        [DataMember]
        public String Sid;

        /// <summary>
        /// Domain the user is a member of.
        /// </summary>
        [DataMember]
        public String Domain;

        /// <summary>
        /// True if this is a group of users.
        /// If IsGroup is true then some of the other attributes
        /// in this structure are not meaningful.
        /// </summary>
        [DataMember]
        public Boolean IsGroup;

        /// <summary>
        /// A null constructor.
        /// </summary>
        public UserServiceData()
        {
        }

    }
}
