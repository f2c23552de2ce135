/*
 * Registers the licensing services as singletons, so each container shares one Validator and one
 * server client.
 */
using LicenseServer;
using Lornetec.Utilities.Core;
using Lornetec.Utilities.Core.Ioc;

namespace Lornetec.Licensing
{
    public class LicensingModule : BaseIocModule
    {
        public override void Register()
        {
            _container.RegisterSingleton<Validator>();
            _container.RegisterSingleton<LegacyActivationStore>();
            _container.RegisterSingleton<IActivationVerifier, ActivationVerifier>();
            _container.RegisterSingleton<IIdentityProvider, IdentityProvider>();
            // Validator and ActivationVerifier both take ILicenseServerClient, so they share this
            // one instance.
            _container.RegisterSingleton<ILicenseServerClient, LicenseServerClient>();
        }
    }
}
