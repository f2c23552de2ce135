/*
 * Registers the desktop application's services with the container. Most types go through the
 * module's RegisterSingleton helper, either as a concrete type or bound to an interface. The
 * compare-window types use Autofac's InstancePerLifetimeScope, and the activation-wizard views and
 * view models use plain Autofac registration. These lifetimes decide which consumers share an
 * instance and its state, so moving a type between groups changes behaviour.
 */
using Lornetec.Utilities.Core.Ioc;
using Lornetec.CompareTool.CustomControls;
using Lornetec.CompareTool.SettingsWindow;
using Lornetec.CompareTool.SimpleCefsWindow;
using Lornetec.CompareTool.TermsAndConditions;
using Lornetec.CompareTool.Updater;
using Lornetec.Utilities.Windows;
using Lornetec.Licensing;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareRunner;
using Lornetec.CompareRunner.PDFCompare;
using Lornetec.CompareTool.ComparisonDisplay;
using Lornetec.CompareTool.Notifications;
using Lornetec.CompareTool.Activation;
using Lornetec.ExceptionHandling;
using Lornetec.PDFConversion;
using Lornetec.Utilities.Core;
using Lornetec.Licensing.v2;
using Autofac;
using Lornetec.AppInsights;

namespace Lornetec.CompareTool
{
    public class CompareToolModule : BaseIocModule
    {
        public override void Register()
        {
            _container.RegisterSingleton<IUpdateProgressDialogService, UpdateProgressDialogService>();
            _container.RegisterSingleton<ITermsAndConditionsDialogService, TermsAndConditionsDialogService>();
            _container.RegisterSingleton<ICefDialogService, CefDialogService>();
            _container.RegisterSingleton<IDialogService, CustomDialogService>();

            _container.RegisterSingleton<SettingsWindowViewModel>();
            _container.RegisterSingleton<ISettingsWindowDialogService, SettingsWindowDialogService>();
            // SquirrelUpdater backs IUpdater; the initializer separately reads "firstrun" from the
            // app-domain activation data.
            _container.RegisterSingleton<IUpdater, SquirrelUpdater>();
            _container.RegisterSingleton<IStartOnStartupService, StartOnStartupService>();
            _container.RegisterSingleton<LogZipper>();

            // IntervalsEmitter turns an Rx timer into Unit signals for consumers of
            // IIntervalsEmitter.
            _container.RegisterSingleton<IIntervalsEmitter, IntervalsEmitter>();
            _container.RegisterSingleton<Launcher>();
            _container.RegisterSingleton<ComparisonRenderingWatch>();
            _container.RegisterSingleton<OfficeUtils>();
            _container.RegisterSingleton<IExcelComparisonLicenseNameProvider, ExcelComparisonLicenseNameProvider>();
            _container.RegisterSingleton<PdfLoader>();
            _container.RegisterSingleton<PdfCache>();

            _container.RegisterSingleton<ICompareSelectorLauncher, CompareSelectorLauncher>();
            _container.RegisterSingleton<UsedTempFilesSink>();

            // This is the only RegisterTransient entry in this method, so this view model is not
            // registered like the singletons around it.
            _container.RegisterTransient<CompareSelectorViewModel>();
            _container.RegisterSingleton<OfficeLauncher>();
            _container.RegisterSingleton<IOfficeLauncherCore, OfficeLauncherCore>();
            _container.RegisterSingleton<RunnersSet>();
            _container.RegisterSingleton<ConfigurationLoader>();
            _container.RegisterSingleton<CompareDesktopConfig>();
            _container.RegisterSingleton<RunnerFactory>();
            _container.RegisterSingleton<IComparisonAfterProcessor, DisplayCompareResultWindowProcessor>();

            _container.RegisterSingleton<CompareWindowLauncher>();
            // This is the CompareSelector IDispatcherWrapper that CompareToolInitializer takes to
            // schedule MainStartup.
            _container.RegisterSingleton<IDispatcherWrapper, DispatcherWrapper>();

            _container.RegisterSingleton<GlobalCefSetup>();
            _container.RegisterSingleton<ComparisonSchemeHandlerFactory>();
            _container.RegisterSingleton<ISaveFileDialogService, SaveFileDialogService>();
            _container.RegisterSingleton<IPrintPdfService, PrintPdfService>();
            _container.RegisterSingleton<IActivationHandler, ActivationHandler>();

            // InstancePerLifetimeScope gives one instance of each of these four types per lifetime
            // scope. Within a scope the window, its view model, browser state and save operation
            // share objects; resolved from the root scope they behave as application-wide.
            _container.Builder.RegisterType<CompareWindowViewModel>().InstancePerLifetimeScope();
            _container.Builder.RegisterType<SaveSideToPdfOperation>().InstancePerLifetimeScope();
            _container.Builder.RegisterType<CompareViewBrowserState>().InstancePerLifetimeScope();
            _container.Builder.RegisterType<CompareWindow>().InstancePerLifetimeScope();

            _container.RegisterSingleton<UpdaterState>();
            _container.RegisterSingleton<NotificationState>();

            _container.RegisterSingleton<ISystemInfoProvider, SystemInfoProvider>();
            _container.RegisterSingleton<IProductNameProvider, ProductNameProvider>();


            _container.RegisterSingleton<IActivationDialogService, ActivationDialogService>();
            // With no lifetime call Autofac uses instance per dependency, so each resolution of
            // these wizard view models and step views builds a new object.
            _container.Builder.RegisterType<ActivationWizardWindowViewModel>();
            _container.Builder.RegisterType<InitialStepView>();
            _container.Builder.RegisterType<TrialStepView>();
            _container.Builder.RegisterType<SummaryStepView>();
            _container.Builder.RegisterType<PurchaseStepView>();
            _container.Builder.RegisterType<InitialStepViewModel>();
            _container.Builder.RegisterType<TrialStepViewModel>();
            _container.Builder.RegisterType<SummaryStepViewModel>();
            _container.Builder.RegisterType<PurchaseStepViewModel>();

            _container.RegisterSingleton<ISettingsFacade, SettingsFacade>();
            _container.RegisterSingleton<MainUiLauncher>();
            _container.RegisterSingleton<NotifyIconViewModel>();
            _container.RegisterSingleton<TaskBarIconProvider>();
            _container.RegisterSingleton<NotificationControlViewModel>();
            // Its constructor receives the notification manager, dispatcher wrapper, activation
            // handler, main UI launcher and license migration handler registered in this method.
            _container.RegisterSingleton<CompareToolInitializer>();

            _container.RegisterSingleton<AppInsightsSender>();
            _container.RegisterSingleton<AppInsightsSystemInfoProvider>();
            // NotificationManager is the manager whose Init runs first in
            // CompareToolInitializer.Setup.
            _container.RegisterSingleton<INotificationManager, NotificationManager>();

            _container.RegisterSingleton<ISystemFingerprintProvider, DesktopSystemFingerprintProvider>();
            _container.RegisterSingleton<IPersistentLicensePathProvider, DesktopPersistentLicensePathProvider>();
            // This is the handler CompareToolInitializer awaits during startup with the current
            // product id; its failures there are logged and ignored.
            _container.RegisterSingleton<LicenseMigrationHandler>();

            // LegacyValidator keeps SetActivation's outcome in instance fields, so how many
            // instances this registration yields decides who sees that outcome.
            _container.RegisterSingleton<LegacyValidator>();
            // The IIdentityProvider registered here is Lornetec.Utilities.Core.IIdentityProvider,
            // the one LegacyValidator's constructor asks for, implemented by
            // Lornetec.Licensing.IdentityProvider.
            _container.RegisterSingleton<IIdentityProvider, IdentityProvider>();
        }
    }
}
