/*
 * A plain Exception subclass whose three constructors pass no message, a message, or a message
 * with an inner exception straight to the base.
 */
namespace Obnevio.QuickFields.Connection
{
    using System;

    public class VerificationException : Exception
    {
        public VerificationException()
            : base()
        {
        }

        public VerificationException(string message)
            : base(message)
        {
        }

        public VerificationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
