/*
 * Runs application startup. Setup initialises notifications, queues the real startup on the thread
 * pool and clears the not-installed flag without waiting for it. The background path calls the
 * validator's startup hook and attempts license migration. It then either hands over to activation
 * handling when the validator is not activated, or schedules MainStartup through the dispatcher
 * wrapper. MainStartup launches the main UI, or, when WantAbout is set, may show a tray balloon
 * instead.
 */
using System;
using System.Linq;
using System.Runtime.Hosting;
using System.Threading.Tasks;
using Lornetec.CompareTool.Activation;
using Lornetec.CompareTool.Notifications;
using Lornetec.ExceptionHandling;
using Lornetec.Licensing;
using log4net;
using Lornetec.Settings;

namespace Lornetec.CompareTool
{
    public class CompareToolInitializer
    {
        private static readonly ILog Log =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);      
        private readonly INotificationManager _notificationManager;
        private readonly Validator _validator;
        private readonly CompareSelector.IDispatcherWrapper _dispatcherWrapper;
        private readonly IActivationHandler _activationHandler;
        private readonly MainUiLauncher _mainUiLauncher;
        private readonly LicenseMigrationHandler _licenseMigrationHandler;
        
        public CompareToolInitializer(INotificationManager notificationManager, Validator validator, CompareSelector.IDispatcherWrapper dispatcherWrapper, IActivationHandler activationHandler, MainUiLauncher mainUiLauncher, LicenseMigrationHandler licenseMigrationHandler)
        {
            _notificationManager = notificationManager;
            _validator = validator;
            _dispatcherWrapper = dispatcherWrapper;
            _activationHandler = activationHandler;
            _mainUiLauncher = mainUiLauncher;
            _licenseMigrationHandler = licenseMigrationHandler;
        }

        public void Setup()
        {
            _notificationManager.Init();

            // Setup does not await this task, so the steps below run concurrently with the caller.
            Task.Run(RealStartup);
            
            // Cleared right after queueing, whether or not activation or launch later succeed.
            Settings.NotInstalled.Value = false;
        }

        private async Task RealStartup()
        {
            Log.Debug("Start of initialization");
            _validator.OnStartup();

            await MigrateLicensesIfNeeded();

            // The Activated check comes after the startup hook and migration, so it sees the state
            // they leave; when false, MainStartup is not scheduled.
            if (_validator.Activated == false)
            {
                _activationHandler.HandleActivation();
                return;
            }

            _dispatcherWrapper.Run(MainStartup);
        }

        private async Task MigrateLicensesIfNeeded()
        {
            try
            {
                string currentProductId = Settings.CurrentProductId.Value;

                await _licenseMigrationHandler.MigrateFromOldLicenseIfNeeded(currentProductId);
            }
            catch (Exception e)
            {
                // Migration failures are logged and reported, then swallowed so startup continues
                // to the activation check.
                Log.Error("Error when trying to migrate licenses, ignoring", e);
                ExceptionsPubSub.Instance.RequestHandling(e);
            }
        }

        private void MainStartup()
        {
            if (Settings.WantAbout.Value == false)
            {
                _mainUiLauncher.Launch();
                return;
            }

            ShowInitAboutNotification();
        }

        private void ShowInitAboutNotification()
        {
            // If first-run detection throws, it returns false, so the balloon is still shown.
            if (IsSquirrelFirstRun() == false)
            {
                _notificationManager.ShowBalloonMessage(Localization.TrayIconTooltipMsg,
                    Localization.AppName, NotificationType.Info);
            }
        }

        private bool IsSquirrelFirstRun()
        {
            try
            {
                ActivationArguments activationArguments = AppDomain.CurrentDomain.SetupInformation.ActivationArguments;
                // Linq Contains on the ActivationData string array matches a whole element equal
                // to "firstrun", not a substring; missing arguments or data yield false.
                return activationArguments?.ActivationData != null && activationArguments.ActivationData.Contains("firstrun");
            }
            catch (Exception e)
            {
                ExceptionsPubSub.Instance.RequestHandling(e);
                return false;
            }
        }
    }
}
