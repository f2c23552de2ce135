namespace Lornetec.Licensing.v2
{
    /// <summary>
    /// The outcome of an activation; on refusal FriendlyErrorMessage says why, for the user.
    /// </summary>
    public class ActivationResponse
    {
        public ActivationResponse(bool isSuccess, string friendlyErrorMessage, ActivationErrorType errorType)
        {
            IsSuccess = isSuccess;
            FriendlyErrorMessage = friendlyErrorMessage;
            ErrorType = errorType;
        }

        public bool IsSuccess { get; }

        public string FriendlyErrorMessage { get; }

        public ActivationErrorType ErrorType { get; }
    }

    /// <summary>Where the licence of a successful activation is kept.</summary>
    public interface IPersistentLicensePathProvider
    {
        string Get();
    }

    /// <summary>The identifiers of this machine and user that a licence is bound to; empty when unknown.</summary>
    public interface ISystemFingerprintProvider
    {
        string[] Get();
    }
}
