/*
 * Checks the persisted legacy desktop activation and records the outcome on the instance.
 * SetActivation loads the stored activation and verifies it against the identifiers for the
 * current product id. It then requires the activation to be current and within its grace period;
 * each failed check sets Activated to false and returns false. Trial and remaining-days values and
 * a stored trial expiration are written before the grace check, so they change even when that
 * check fails.
 */
using System;
using System.Linq;
using Lornetec.ExceptionHandling;
using Lornetec.Licensing;
using Lornetec.Settings;
using Lornetec.Utilities.Core;
using log4net;
using IIdentityProvider = Lornetec.Utilities.Core.IIdentityProvider;

namespace Lornetec.CompareTool
{
    public class LegacyValidator
    {
        private readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Settings made through this namespace sit under "legacyDesktop", which holds the saved
        /// trial expiration.
        /// </summary>
        private readonly SettingsNamespace _settingsNamespace = new SettingsNamespace("legacyDesktop");
        private readonly LegacyActivationStore _activationStore;
        private readonly IActivationVerifier _activationVerifier;
        private readonly IIdentityProvider _identityProvider;
        private bool _activated;
        private bool _isTrial;
        private string _validatedName;
        private string _activationString;
        private int? _licenseRemaining;

        public bool Activated
        {
            get => _activated;
            set => _activated = value;
        }

        public bool IsTrial
        {
            get => _isTrial;
            set => _isTrial = value;
        }

        public string ValidatedName
        {
            get => _validatedName;
            set => _validatedName = value;
        }

        public string ActivationString
        {
            get => _activationString;
            set => _activationString = value;
        }

        public int? LicenseRemaining
        {
            get => _licenseRemaining;
            set => _licenseRemaining = value;
        }
        
        public LegacyValidator(LegacyActivationStore activationStore, IActivationVerifier activationVerifier, IIdentityProvider identityProvider)
        {
            _activationStore = activationStore;
            _activationVerifier = activationVerifier;
            _identityProvider = identityProvider;
        }
        
        public bool SetActivation()
        {
            string productId = ProductInfoProvider.ProductInfo.ProductId;

            var persisted = _activationStore.GetPersisted();
            if (persisted == null)
            {
                Activated = false;
                return false;
            }

            string identifiers = _identityProvider.GetIdentifiers(productId);
            bool activationValid = _activationVerifier.VerifyActivation(persisted, identifiers);
            if (!activationValid)
            {
                _log.Debug("activation is not verified");
                Activated = false;
                return false;
            }

            bool isCurrent = persisted.IsCurrent(DateTimeProvider.UtcNow);
            if (!isCurrent)
            {
                _log.Debug("activation is not current");
                Activated = false;
                return false;
            }

            SetRemainingLicense(persisted.Expires, persisted.IsTrial);

            if (persisted.IsTrial && persisted.Expires != null)
            {
                SaveTrialExpiration(productId, persisted.Expires.Value);
            }

            bool isWithinGrace = persisted.IsWithinGracePeriod(DateTimeProvider.UtcNow);
            if (!isWithinGrace)
            {
                _log.Debug("activation is not within grace period");
                Activated = false;
                return false;
            }

            // ValidatedName and ActivationString are written only on success; failing paths leave
            // their previous values in place.
            ValidatedName = persisted.ValidatedName;
            ActivationString = persisted.ActivationString;
            Activated = true;

            return true;
        }
        
        private void SetRemainingLicense(long? expires, bool isTrial)
        {
            IsTrial = isTrial;

            // No expiry leaves LicenseRemaining null, which is distinct from 0 remaining.
            if (expires == null)
            {
                LicenseRemaining = null;
                return;
            }

            TimeSpan expirationDate = TimeUtils.SinceUnixTime(DateTimeProvider.UtcNow, expires.Value);
            // The span's days are negated and rounded up: a span of -2.3 days gives 3, and a span
            // of +0.5 days gives Math.Ceiling(-0.5), which is 0.
            LicenseRemaining = (int)Math.Ceiling(-expirationDate.TotalDays);
        }
        
        private void SaveTrialExpiration(string productId, long expiration)
        {
            var setting = GetExpirationSetting(productId);
            // An existing non-empty value is kept, so the first expiration saved for a product is
            // not overwritten later.
            if (!string.IsNullOrEmpty(setting.Value))
            {
                return;
            }

            // The digits are stored in reverse order: an expiration of 1234 is saved as "4321".
            string value = string.Concat(expiration.ToString().Reverse());
            setting.Value = value;
        }

        private StringSetting GetExpirationSetting(string productId)
        {
            const string trialExpirationPrefix = "trialExpiration_";
            // The key is "trialExpiration_" followed by the product id, giving one setting per
            // product.
            return _settingsNamespace.String(trialExpirationPrefix + productId);
        }
    }
}
