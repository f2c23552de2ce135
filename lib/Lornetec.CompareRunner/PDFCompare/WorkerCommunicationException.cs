using System;

namespace Lornetec.CompareRunner.PDFCompare
{
    /// <summary>
    /// A request could not be handled; FriendlyMessage is for the user when ShouldShowMessage is set.
    /// </summary>
    public class WorkerCommunicationException : Exception
    {
        public WorkerCommunicationException(string message, string friendlyMessage, bool shouldShowMessage, Exception innerException)
            : base(message, innerException)
        {
            FriendlyMessage = friendlyMessage;
            ShouldShowMessage = shouldShowMessage;
        }

        public string FriendlyMessage { get; }

        public bool ShouldShowMessage { get; }
    }
}
