using LicenseServer;

namespace Lornetec.Licensing
{
    /// <summary>
    /// Asks the licence server whether it issued the activation for these identifiers.
    /// </summary>
    public class ActivationVerifier : IActivationVerifier
    {
        private readonly ILicenseServerClient _server;

        public ActivationVerifier(ILicenseServerClient server)
        {
            _server = server;
        }

        public bool VerifyActivation(LegacyActivation activation, string identifiers)
        {
            return _server.Verify(activation.ActivationString, activation.ValidatedName, activation.IsTrial,
                activation.Expires, identifiers);
        }
    }
}
