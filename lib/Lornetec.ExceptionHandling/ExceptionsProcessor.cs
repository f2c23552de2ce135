/*
 * Logs reported exceptions through log4net: ordinary ones at Error level and access violations at
 * Fatal level, one method for each of ExceptionsPubSub's two events.
 */
using System;
using log4net;

namespace Lornetec.ExceptionHandling
{
    /// <summary>
    /// Writes the exceptions reported through ExceptionsPubSub to the log.
    /// </summary>
    public class ExceptionsProcessor
    {
        /// <summary>
        /// The log4net logger is named after this class.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(ExceptionsProcessor));

        public void ProcessException(Exception exception)
        {
            Log.Error("Unhandled exception reported.", exception);
        }

        public void ProcessAccessViolationException(AccessViolationException exception)
        {
            Log.Fatal("Access violation reported.", exception);
        }
    }
}
