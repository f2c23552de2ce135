using System;

namespace Lornetec.PDFConversion
{
    /// <summary>
    /// A document could not be turned into a PDF; FriendlyMessage is shown to the user.
    /// </summary>
    public class PDFConversionException : Exception
    {
        public PDFConversionException(string friendlyMessage, Exception innerException)
            : base(friendlyMessage, innerException)
        {
            FriendlyMessage = friendlyMessage;
        }

        public string FriendlyMessage { get; }
    }

    /// <summary>
    /// The PDF is encrypted and the password was missing or wrong.
    /// </summary>
    public class PDFConversionInvalidPasswordException : PDFConversionException
    {
        public PDFConversionInvalidPasswordException(string friendlyMessage, Exception innerException)
            : base(friendlyMessage, innerException)
        {
        }
    }
}
