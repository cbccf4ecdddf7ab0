/*
 * Defines the exceptions raised for a failed server connection and for refused operations. The
 * connection-failure type records the server address and, in its two-argument form, takes its
 * message from a resource string and keeps the inner exception. The other four store the caller's
 * text in a private field and override Message to return it. The text is not passed to the base
 * constructor.
 */
using System;

namespace Obnevio.QuickFields.Connection.Exceptions
{
    public class ConnectionFailedException : Exception
    {
        public string Address { get; private set; }
        /// <summary>
        /// No message reaches the base constructor here, so Message gives the default text that
        /// Exception supplies.
        /// </summary>
        public ConnectionFailedException(string address)
        {
            Address = address;
        }

        /// <summary>
        /// The address goes only into Address and is not part of the resource-based message.
        /// </summary>
        public ConnectionFailedException(string address, System.Exception innerException)
            : base(Resource.ServerConnectionFailed, innerException)
        {
            Address = address;
        }
    }

    public class NoPrivilegeException : Exception
    {
        private string message;
        private QuickFieldsPrivileges privilege;
        public QuickFieldsPrivileges Privilege
        {
            get
            {
                return privilege;
            }
        }
        /// <summary>
        /// Returns the stored text unchanged, so a null message given to either constructor makes
        /// Message null.
        /// </summary>
        public override string Message
        {
            get
            {
                return message;
            }
        }
        public NoPrivilegeException(string message, QuickFieldsPrivileges privilege)
        {
            this.message = message;
            this.privilege = privilege;
        }
        /// <summary>
        /// When no privilege is named, Privilege reads as None.
        /// </summary>
        public NoPrivilegeException(string message)
        {
            this.message = message;
            this.privilege = QuickFieldsPrivileges.None;
        }

    }

    /// <summary>
    /// NoAccessRightException, NameConflictException and VersionConflictException share one
    /// pattern: the constructor's text becomes Message, and no inner exception is kept.
    /// </summary>
    public class NoAccessRightException : Exception
    {
        private string message;
        public override string Message
        {
            get
            {
                return this.message;
            }
        }
        public NoAccessRightException(string message)
        {
            this.message = message;
        }
    }

    public class NameConflictException : Exception
    {
        private string message;
        public override string Message
        {
            get
            {
                return this.message;
            }
        }
        public NameConflictException(string message)
        {
            this.message = message;
        }
    }

    public class VersionConflictException : Exception
    {
        private string message;
        public override string Message
        {
            get
            {
                return this.message;
            }
        }
        public VersionConflictException(string message)
        {
            this.message = message;
        }
    }

}
