/*
 * Shared base for activation wizard steps that take a product key. The key setter raises change
 * notifications, and NextCmd is enabled only while the key passes IsProductKeyValid. A derived
 * step calls Activate during a transition: the validator activates the key, the timing goes to
 * telemetry, and the step either jumps to the summary step or aborts.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Lornetec.AppInsights;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareTool.MvvmWizard.Classes;
using Lornetec.ExceptionHandling;
using Lornetec.Licensing;
using Lornetec.Licensing.v2;
using Lornetec.Utilities.Windows;
using Lornetec.WPF;
using log4net;

namespace Lornetec.CompareTool.Activation
{
	public class BaseActivationStep : StepViewModelBase
	{
		private readonly ILog _logger;
		private readonly Validator _validator;
		private readonly IDispatcherWrapper _dispatcherWrapper;
		private readonly IDialogService _dialogService;
		private bool _licenseValid;
		private string _productKey;
		private readonly SafeCommand _nextCmd;
		private readonly SafeCommand _backCmd;

		protected BaseActivationStep(Validator validator, IDispatcherWrapper dispatcherWrapper, IDialogService dialogService)
		{
			_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
			_validator = validator;
			_dispatcherWrapper = dispatcherWrapper;
			_dialogService = dialogService;
			_nextCmd = new SafeCommand(Next, CanExecuteNext);
			_backCmd = new SafeCommand(Back);
		}

		protected bool IsProductKeyValid(string productKey)
		{
			// Needs at least 29 characters and no trailing "XXXXX". For example, a 28-character
			// key fails, and so does a 29-character key ending in "XXXXX".
			return !string.IsNullOrWhiteSpace(productKey) && productKey.Length >= 29 && !productKey.EndsWith("XXXXX");
		}

		private bool CanExecuteNext()
		{
			return IsProductKeyValid(ProductKey);
		}

		public string ProductKey
		{
			get { return _productKey; }
			set
			{
				_productKey = value;
				RaisePropertyChanged(nameof(ProductKey));
				// Also notifies a "BackProductKey" property, so bindings on that name refresh
				// whenever the key changes.
				RaisePropertyChanged("BackProductKey");
			}
		}
		public SafeCommand NextCmd => _nextCmd;

		public SafeCommand BackCmd => _backCmd;

		private void Next()
		{
			TransitionController.NextStepCommand.Execute(this);
		}

		private void Back()
		{
			TransitionController.PreviousStepCommand.Execute(this);
		}

		/// <summary>
		/// A blank key aborts the transition and returns true, after already calling the base
		/// OnTransitedFrom. Every other path returns false, after writing the details (new ones if
		/// none were passed) into the shared context under ActivationDetailsKey.
		/// </summary>
		protected async Task<bool> Activate(TransitionContext transitionContext, string productKey, ActivationDetails activationDetails = null)
		{
			if (string.IsNullOrWhiteSpace(productKey))
			{
				transitionContext.AbortTransition = true;
				await base.OnTransitedFrom(transitionContext);
				return true;
			}
			if (activationDetails == null)
			{
				activationDetails = new ActivationDetails();
			}
			using (var _ = new TelemetryBenchmark(TrackActivationTime))
			{
				// TrackActivationTime also reads _licenseValid for its telemetry record.
				_licenseValid = await ValidateAndActivateLicense(productKey);
			}
			if (_licenseValid)
			{
				activationDetails.ProductKey = productKey;
				activationDetails.ProductFor = _validator.ValidatedName;
				activationDetails.IsTrial = _validator.IsTrial;
				activationDetails.LicenseRemaining = _validator.LicenseRemaining;
				// First throws if no step index maps to the SummaryStep name.
				transitionContext.TransitToStep = transitionContext.StepIndices.First(x => x.Value == ActivationFlow.SummaryStep.ToString()).Key;
			}
			else
			{
				// On failure the wizard stays on this step. The details still get stored, without
				// the validator's values.
				transitionContext.AbortTransition = true;
			}
			transitionContext.SharedContext[ActivationDialogHelper.ActivationDetailsKey] = activationDetails;
			return false;
		}

		private void TrackActivationTime(TimeSpan time)
		{
			try
			{
				TrackInsightsPubSub.Instance.RefreshSystemInfo();
				var loggingDto =
					LoggingDtoBuilder.BuildForActivation(Settings.Name.Value, time.TotalSeconds, _licenseValid);
				// Telemetry errors are handed to the exception pub-sub, so they never escape into
				// the activation flow.
				TrackInsightsPubSub.Instance.TrackCustomRequest(loggingDto);
			}
			catch (Exception ex)
			{
				ExceptionsPubSub.Instance.RequestHandling(ex);
			}
		}

		private async Task<bool> ValidateAndActivateLicense(string productKey)
		{
			try
			{
				var activationResponse = await _validator.Activate(productKey, true);
				if (!activationResponse.IsSuccess)
				{
					// A rejected key shows the response's FriendlyErrorMessage as a warning; the
					// result stays false.
					_dispatcherWrapper.Run(() => _dialogService.Warn(activationResponse.FriendlyErrorMessage, GetType()));
				}
				return activationResponse.IsSuccess;
			}
			catch (Exception e)
			{
				// A thrown exception is logged and reported, then treated as a failed activation.
				_logger.Error("ValidateAndActivateLicense failed", e);
				ExceptionsPubSub.Instance.RequestHandling(e);
			}
			return false;
		}
	}
}
