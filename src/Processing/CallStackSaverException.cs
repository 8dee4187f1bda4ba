/*
 * Wraps an exception as its inner exception, taking over its message, and unwraps chains of such
 * wrappers back to the first exception of another type.
 */
using System;
using System.Runtime.Serialization;

namespace Quest.Shared.Processing
{
    /// <summary>
    /// Exception for saving the stack trace after passing through ExceptionProcessor.BeginProcess
    /// </summary>
    [Serializable]
    public sealed class CallStackSaverException : ApplicationException
    {
        /// <summary>
        /// Follows InnerException through any number of nested wrappers; an exception of another
        /// type, or null, comes back as is.
        /// </summary>
        public static Exception GetRealException(Exception ex)
        {
            var exception = ex as CallStackSaverException;
            if (exception != null)
            {
                return GetRealException(exception.InnerException);
            }
            return ex;
        }

        public CallStackSaverException(Exception exception)
            : base(exception.Message, exception)
        {
        }

        public CallStackSaverException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public Exception GetRealException()
        {
            return GetRealException(this);
        }
    }
}
