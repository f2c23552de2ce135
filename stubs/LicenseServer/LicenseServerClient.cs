// Stand-in for the vendor's licence server and its client: the server cannot be had, so this
// client refuses every activation, trial and verification request with a friendly message. No
// key, setting, date or argument changes that answer.
using System.Threading.Tasks;

namespace LicenseServer
{
    /// <summary>Why the server did not accept a request.</summary>
    public enum ServerError
    {
        None,
        Unreachable,
        InvalidKey,
        Revoked
    }

    /// <summary>
    /// The server's answer: on success the licence it issued (ActivationString is its signed
    /// record of name, trial flag, expiry and machine); otherwise the error and a message for the user.
    /// </summary>
    public class ServerResponse
    {
        public bool IsSuccess { get; set; }

        public ServerError Error { get; set; }

        public string Message { get; set; }

        public string ProductKey { get; set; }

        public string ValidatedName { get; set; }

        public bool IsTrial { get; set; }

        /// <summary>Unix seconds; null for a licence that does not expire.</summary>
        public long? Expires { get; set; }

        public string ActivationString { get; set; }
    }

    /// <summary>The requests the licensing library sends to the licence server.</summary>
    public interface ILicenseServerClient
    {
        Task<ServerResponse> Activate(string productId, string productKey, string[] fingerprint);

        /// <summary>Asks for a trial; on success the response's ProductKey is the trial key.</summary>
        ServerResponse StartTrial(string productId, string email, string name);

        /// <summary>True when the server confirms it issued this activation for these identifiers.</summary>
        bool Verify(string activationString, string validatedName, bool isTrial, long? expires, string identifiers);
    }

    public class LicenseServerClient : ILicenseServerClient
    {
        private const string ActivationRefused =
            "The licence server cannot be reached from this build, so the product key could not be activated.";

        private const string TrialRefused =
            "The licence server cannot be reached from this build, so a trial could not be started.";

        public Task<ServerResponse> Activate(string productId, string productKey, string[] fingerprint)
        {
            return Task.FromResult(Refuse(ActivationRefused));
        }

        public ServerResponse StartTrial(string productId, string email, string name)
        {
            return Refuse(TrialRefused);
        }

        public bool Verify(string activationString, string validatedName, bool isTrial, long? expires, string identifiers)
        {
            return false;
        }

        private static ServerResponse Refuse(string message)
        {
            return new ServerResponse { IsSuccess = false, Error = ServerError.Unreachable, Message = message };
        }
    }
}
