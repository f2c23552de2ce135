/*
 * Chooses which window each launch shows: the terms dialog until the terms are accepted, then the
 * activation form until the validator is activated, then the compare selector. Accepting the terms
 * runs Launch again, and so does a non-silent change to active, so the user moves through the
 * stages in order.
 */
using System.Reflection;
using Lornetec.CompareTool.Activation;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareTool.TermsAndConditions;
using Lornetec.Licensing;
using log4net;

namespace Lornetec.CompareTool
{
	public class MainUiLauncher
	{
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly Validator _validator;
		private readonly ISettingsFacade _settingsFacade;
		private readonly IActivationDialogService _activationDialogService;
		private readonly ITermsAndConditionsDialogService _termsAndConditionsDialogService;
		private readonly ICompareSelectorLauncher _compareSelectorLauncher;

		public MainUiLauncher(
			Validator validator,
			IActivationDialogService activationDialogService,
			ITermsAndConditionsDialogService termsAndConditionsDialogService,
			ICompareSelectorLauncher compareSelectorLauncher,
			ISettingsFacade settingsFacade)
		{
			_validator = validator;
			_activationDialogService = activationDialogService;
			_termsAndConditionsDialogService = termsAndConditionsDialogService;
			_compareSelectorLauncher = compareSelectorLauncher;
			_settingsFacade = settingsFacade;

			// This lambda is never removed, so every accepted-terms event restarts the launch
			// sequence for as long as this object lives.
			_termsAndConditionsDialogService.OnUserAcceptedTheTerms += (sender, args) => { Launch(); };
		}

		public void Launch()
		{
			Logger.Debug(nameof(Launch));

			if (!_settingsFacade.WasTcAccepted)
			{
				RunStartUpProcessesWhichAcceptSoftwareTerms();
			}
			else if (!_validator.Activated)
			{
				_activationDialogService.ShowActivationForm();
				// The handler is added once however often the activation form is shown while
				// inactive, and is removed once activation succeeds.
				_validator.ActivateChanged -= ValidatorOnActivateChanged;
				_validator.ActivateChanged += ValidatorOnActivateChanged;
			}
			else
			{
				_compareSelectorLauncher.Launch();
			}
		}

		private void RunStartUpProcessesWhichAcceptSoftwareTerms()
		{
			_termsAndConditionsDialogService.Launch();
		}

		private void ValidatorOnActivateChanged(object sender, ActivationDetailsArgs e)
		{
			Logger.Debug(nameof(ValidatorOnActivateChanged));

			// A missing or inactive result leaves the handler attached, so it keeps waiting for a
			// later successful activation.
			if (e == null || !e.IsActive) return;

			_validator.ActivateChanged -= ValidatorOnActivateChanged;

			// A silent activation detaches the handler without opening any window.
			if (!e.IsSilent)
			{
				Launch();
			}
		}
	}
}
