using System;

namespace Lornetec.CompareRunner
{
    /// <summary>
    /// A comparison failed; the message is meant for the user.
    /// </summary>
    public class CompareException : Exception
    {
        public CompareException(string message)
            : base(message)
        {
            FriendlyMessage = message;
        }

        public string FriendlyMessage { get; }
    }

    public static class CompareErrorStrings
    {
        public static string GenericError22004 => "The comparison could not be completed (error 22004). Please try again or contact support.";
    }
}
