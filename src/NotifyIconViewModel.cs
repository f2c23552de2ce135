/*
 * Backs the tray icon. Its commands open the settings dialog, shut down the app, or call
 * MainUiLauncher, which picks the terms, activation or compare window. It subscribes to the
 * validator's activation changes, stores a new product key in a session setting, and raises change
 * notifications for the tooltip and visibility properties, which read the validator's Activated
 * flag. Dispose removes that subscription.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Lornetec.CompareTool.SettingsWindow;
using Lornetec.ExceptionHandling;
using Lornetec.Licensing;
using Lornetec.WPF;
using GalaSoft.MvvmLight;

namespace Lornetec.CompareTool
{
    public class NotifyIconViewModel : ObservableObject, IDisposable
    {
	    private readonly ISettingsWindowDialogService _settingsWindowDialogService;
	    private readonly Validator _validator;
	    private readonly MainUiLauncher _mainUiLauncher;

		public NotifyIconViewModel(
			ISettingsWindowDialogService settingsWindowDialogService,
			Validator validator,
			MainUiLauncher mainUiLauncher)
		{
			_settingsWindowDialogService = settingsWindowDialogService;
			_validator = validator;
			_mainUiLauncher = mainUiLauncher;

			LaunchSelectorCommand = new SafeCommand(OpenComparisonSelectorWindow);
			// Clicking the icon and the selector command share one handler, and the activator
			// command also just calls Launch, so the launcher decides which window appears.
			ClickCommand = new SafeCommand(OpenComparisonSelectorWindow);
			LaunchActivatorCommand = new SafeCommand(OpenActivatorWindow);
			LaunchSettingsCommand = new SafeCommand(_settingsWindowDialogService.Launch);

			_validator.ActivateChanged += ValidatorOnActivateChanged;
		}

		public ICommand LaunchSelectorCommand { get; }
	    public ICommand LaunchSettingsCommand { get; }
	    public ICommand LaunchActivatorCommand { get; }
	    public ICommand ClickCommand { get; }

		private ICommand _exitApplication;
		public ICommand ExitApplicationCommand
		{
			// The command is created on first read, so Application.Current is looked up only when
			// a binding asks for it.
			get { return _exitApplication ?? (_exitApplication = new SafeCommand(Application.Current.Shutdown)); }
		}

	    public string ToolTip => _validator.Activated ? Localization.TrayIconTooltipMsg : Localization.TrayIconNotActivatedTooltipMsg;
	    public bool ActivateStateVisible => !_validator.Activated;
	    public bool CompareStateVisible => _validator.Activated;

		public void Dispose()
		{
			if (_validator != null)
			{
				_validator.ActivateChanged -= ValidatorOnActivateChanged;
			}
		}

		private void UpdateProperties()
		{
			RaisePropertyChanged(nameof(ToolTip));
			RaisePropertyChanged(nameof(CompareStateVisible));
			RaisePropertyChanged(nameof(ActivateStateVisible));
		}
        
		private void OpenComparisonSelectorWindow()
		{
			LoggingDto builtRequest = LoggingDtoBuilder.BuildForLauncherOpen(".AppLauncher");
			TrackInsightsPubSub.Instance.TrackCustomRequest(builtRequest);

			_mainUiLauncher.Launch();
		}
		
		private void ValidatorOnActivateChanged(object sender, ActivationDetailsArgs eventArgs)
	    {
		    // Blank keys are ignored, and the setting is written only when the key differs from
		    // the stored one; the properties are refreshed either way.
		    if (!string.IsNullOrWhiteSpace(eventArgs.ProductKey) &&
		        Lornetec.CompareTool.Settings.OldInputLicense.Value != eventArgs.ProductKey)
		    {
			    Lornetec.CompareTool.Settings.OldInputLicense.Value = eventArgs.ProductKey;
		    }
		    
		    UpdateProperties();
	    }

	    private void OpenActivatorWindow()
	    {
		    _mainUiLauncher.Launch();
	    }
    }
}
