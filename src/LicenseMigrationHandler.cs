/*
 * Moves an unactivated installation off a persisted legacy activation. Given a product key, it
 * tries the current activation and deletes the legacy record only if the server accepts it. Given
 * no key, it activates the validator from the legacy licence details instead.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Lornetec.ExceptionHandling;
using log4net;

namespace Lornetec.CompareTool
{
	public class LicenseMigrationHandler
	{
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly Lornetec.Licensing.LegacyActivationStore _legacyActivationStore;
		private readonly Lornetec.Licensing.Validator _validator;
		private readonly LegacyValidator _legacyValidator;

		public LicenseMigrationHandler(
			Lornetec.Licensing.LegacyActivationStore activationStore,
			Lornetec.Licensing.Validator validator,
			LegacyValidator legacyValidator)
		{
			_legacyActivationStore = activationStore;
			_validator = validator;
			_legacyValidator = legacyValidator;
		}

		public async Task MigrateFromOldLicenseIfNeeded(string productKey)
		{
			// Nothing is migrated once the validator is activated, and the legacy record is left
			// untouched.
			if (_validator.Activated) return;

			if (_legacyActivationStore.GetPersisted() != null)
			{
				Lornetec.Licensing.v2.ActivationResponse response = null;
				if (!string.IsNullOrWhiteSpace(productKey))
				{
					try
					{
						response = await _validator.Activate(productKey, true);
					}
					catch (Exception ex)
					{
						Logger.Error("LICENSE_MIGRATION Activation failed", ex);
						ExceptionsPubSub.Instance.RequestHandling(ex);
					}
				}

				// A null response means either no key was given or Activate threw; in both cases
				// the legacy record stays for a later retry.
				if (response != null && response.IsSuccess)
				{
					_legacyActivationStore.DestroyPersisted();
				}
				else if (response != null)
				{
					Logger.Warn("LICENSE_MIGRATION Activation was not accepted by server: " + response.FriendlyErrorMessage);
				}

				// The legacy file is used only when there is no key, so a failed key activation
				// gets no fallback.
				if (string.IsNullOrWhiteSpace(productKey) && _legacyValidator.SetActivation())
				{
					_validator.ActivateBaseOnLegacyLicenseFile(_legacyValidator.IsTrial, _legacyValidator.LicenseRemaining,
						_legacyValidator.ValidatedName, _legacyValidator.ActivationString);
				}
			}
		}
	}
}
