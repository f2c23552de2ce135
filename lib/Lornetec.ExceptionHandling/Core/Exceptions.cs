using System;

namespace Lornetec.ExceptionHandling.Core
{
    public static class Exceptions
    {
        /// <summary>
        /// Reports the exception to ExceptionsPubSub.
        /// </summary>
        public static void ProcessException(Exception exception)
        {
            ExceptionsPubSub.Instance.RequestHandling(exception);
        }
    }

    /// <summary>
    /// A file could not be read or written; the inner exception tells why.
    /// </summary>
    public class LornetecIOException : Exception
    {
        public LornetecIOException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    public class LornetecFileNotFoundException : LornetecIOException
    {
        public LornetecFileNotFoundException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
