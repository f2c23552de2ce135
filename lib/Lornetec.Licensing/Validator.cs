using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LicenseServer;
using Lornetec.ExceptionHandling;
using Lornetec.Licensing.v2;
using Lornetec.Settings;
using Lornetec.Utilities.Core;
using Newtonsoft.Json;

namespace Lornetec.Licensing
{
    public class ActivationDetailsArgs : EventArgs
    {
        public ActivationDetailsArgs(bool isActive, bool isSilent, string productKey)
        {
            IsActive = isActive;
            IsSilent = isSilent;
            ProductKey = productKey;
        }

        public bool IsActive { get; }

        /// <summary>A silent change opens no window and shows no balloon.</summary>
        public bool IsSilent { get; }

        public string ProductKey { get; }
    }

    /// <summary>
    /// The licence state of this run. A licence the licence server issues is persisted at
    /// IPersistentLicensePathProvider.Get(); it counts at start (and at every re-check) only when it
    /// is for this machine's fingerprint, in date, and the IActivationVerifier confirms it.
    /// </summary>
    public class Validator
    {
        private static readonly TimeSpan RecheckInterval = TimeSpan.FromHours(6);

        private readonly ILicenseServerClient _server;
        private readonly IActivationVerifier _verifier;
        private readonly IPersistentLicensePathProvider _licensePathProvider;
        private readonly ISystemFingerprintProvider _fingerprintProvider;
        private readonly IIntervalsEmitter _intervalsEmitter;
        private PersistedLicense _license;

        public Validator(ILicenseServerClient server, IActivationVerifier verifier,
            IPersistentLicensePathProvider licensePathProvider, ISystemFingerprintProvider fingerprintProvider,
            IIntervalsEmitter intervalsEmitter)
        {
            _server = server;
            _verifier = verifier;
            _licensePathProvider = licensePathProvider;
            _fingerprintProvider = fingerprintProvider;
            _intervalsEmitter = intervalsEmitter;
        }

        public event EventHandler<ActivationDetailsArgs> ActivateChanged;

        public bool Activated => _license != null;

        public string ValidatedName => _license?.ValidatedName;

        public bool IsTrial => _license?.IsTrial ?? false;

        /// <summary>
        /// Days left, a part day counted as whole; null when not activated or the licence does not expire.
        /// </summary>
        public int? LicenseRemaining
        {
            get
            {
                var expires = _license?.Expires;
                return expires == null
                    ? (int?)null
                    : (int)Math.Ceiling(-TimeUtils.SinceUnixTime(DateTimeProvider.UtcNow, expires.Value).TotalDays);
            }
        }

        /// <summary>
        /// Takes up the persisted licence if it checks out, reports the state silently, and re-checks
        /// it every few hours from then on.
        /// </summary>
        public void OnStartup()
        {
            _license = ReadPersisted();
            ActivationChangedTrigger(true);
            _intervalsEmitter.Signals(DateTimeOffset.Now + RecheckInterval, RecheckInterval).Subscribe(_ => Recheck());
        }

        /// <summary>
        /// Asks the licence server to activate the key on this machine; on success the licence is
        /// persisted and ActivateChanged raised, on refusal nothing changes and the response says why.
        /// </summary>
        public Task<ActivationResponse> Activate(string productKey, bool isSilent)
        {
            return ActivateWithServer(ProductInfoProvider.ProductInfo.ProductId, productKey, isSilent);
        }

        /// <summary>
        /// The older form: true on success; a refusal throws LicenseValidationException with the reason.
        /// </summary>
        public bool Activate(string productId, string productKey)
        {
            var response = ActivateWithServer(productId, productKey, false).GetAwaiter().GetResult();
            if (!response.IsSuccess)
            {
                throw new LicenseValidationException(response.FriendlyErrorMessage);
            }

            return true;
        }

        /// <summary>
        /// Asks the licence server for a trial and returns the trial key it issues, or null if refused.
        /// </summary>
        public string StartTrial(string productId, string email, string name)
        {
            var reply = _server.StartTrial(productId, email, name);
            return reply.IsSuccess ? reply.ProductKey : null;
        }

        /// <summary>
        /// Reads the trial expiry LegacyValidator stores (Unix seconds, digits reversed); no stored
        /// expiry means not expired, an unreadable one counts as expired.
        /// </summary>
        public bool IsTrialExpired()
        {
            var stored = new SettingsNamespace("legacyDesktop")
                .String("trialExpiration_" + ProductInfoProvider.ProductInfo.ProductId).Value;
            if (string.IsNullOrEmpty(stored))
            {
                return false;
            }

            return !long.TryParse(string.Concat(stored.Reverse()), out var expires) ||
                   TimeUtils.SinceUnixTime(DateTimeProvider.UtcNow, expires) >= TimeSpan.Zero;
        }

        public void ActivationChangedTrigger(bool isSilent)
        {
            var license = _license;
            ActivateChanged?.Invoke(this, new ActivationDetailsArgs(license != null, isSilent, license?.ProductKey));
        }

        /// <summary>
        /// Takes over a legacy activation that LegacyValidator has verified, persisting it for this machine.
        /// </summary>
        public void ActivateBaseOnLegacyLicenseFile(bool isTrial, int? licenseRemaining, string validatedName,
            string activationString)
        {
            long now = UnixNow();
            SetLicense(new PersistedLicense
            {
                Fingerprint = _fingerprintProvider.Get(),
                ValidatedName = validatedName,
                IsTrial = isTrial,
                Expires = now + licenseRemaining * (long)TimeSpan.FromDays(1).TotalSeconds,
                Issued = now,
                ActivationString = activationString
            }, true);
        }

        private async Task<ActivationResponse> ActivateWithServer(string productId, string productKey, bool isSilent)
        {
            var fingerprint = _fingerprintProvider.Get();
            var reply = await _server.Activate(productId, productKey, fingerprint);
            if (!reply.IsSuccess)
            {
                var errorType = reply.Error switch
                {
                    ServerError.Revoked => ActivationErrorType.RevokedLicense,
                    ServerError.InvalidKey => ActivationErrorType.InvalidKey,
                    _ => ActivationErrorType.ServerUnavailable
                };
                return new ActivationResponse(false, reply.Message, errorType);
            }

            SetLicense(new PersistedLicense
            {
                ProductKey = productKey,
                Fingerprint = fingerprint,
                ValidatedName = reply.ValidatedName,
                IsTrial = reply.IsTrial,
                Expires = reply.Expires,
                Issued = UnixNow(),
                ActivationString = reply.ActivationString
            }, isSilent);
            return new ActivationResponse(true, null, ActivationErrorType.None);
        }

        private void SetLicense(PersistedLicense license, bool isSilent)
        {
            File.WriteAllText(_licensePathProvider.Get(), JsonConvert.SerializeObject(license));
            _license = license;
            ActivationChangedTrigger(isSilent);
        }

        private void Recheck()
        {
            bool wasActivated = Activated;
            _license = ReadPersisted();
            if (Activated != wasActivated)
            {
                ActivationChangedTrigger(true);
            }
        }

        /// <summary>
        /// The persisted licence, or null when there is none or it does not check out (a damaged
        /// file counts as none).
        /// </summary>
        private PersistedLicense ReadPersisted()
        {
            var path = _licensePathProvider.Get();
            if (!File.Exists(path))
            {
                return null;
            }

            PersistedLicense license;
            try
            {
                license = JsonConvert.DeserializeObject<PersistedLicense>(File.ReadAllText(path));
            }
            catch (JsonException)
            {
                return null;
            }

            var fingerprint = _fingerprintProvider.Get();
            var now = DateTimeProvider.UtcNow;
            bool accepted = license?.Fingerprint != null && fingerprint.Length > 0 &&
                            fingerprint.SequenceEqual(license.Fingerprint) &&
                            license.IsCurrent(now) && license.IsWithinGracePeriod(now) &&
                            _verifier.VerifyActivation(license, string.Join("|", fingerprint));
            return accepted ? license : null;
        }

        private static long UnixNow()
        {
            return new DateTimeOffset(DateTimeProvider.UtcNow).ToUnixTimeSeconds();
        }

        /// <summary>The persisted licence: the server's activation plus the key and the machine it is for.</summary>
        private class PersistedLicense : LegacyActivation
        {
            public string ProductKey { get; set; }

            public string[] Fingerprint { get; set; }
        }
    }
}
