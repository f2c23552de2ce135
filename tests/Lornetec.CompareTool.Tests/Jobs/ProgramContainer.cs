/*
 * Builds the application's container for the job tests around a fresh temp folder, and records
 * what the program would show: dialog messages, balloons, opened windows and finished comparisons.
 * The constructor points the settings stores into the folder, loads the library modules and
 * ProgramModule, then points the legacy activation store at a file in the folder. ProgramModule
 * registers the program's classes, then the recording objects, and last the caller's replace
 * action, so a test can override any of them. Every Get goes through IocContainer.Instance, which
 * is process-wide, so a test must dispose its ProgramContainer before the next one is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using Lornetec.AppInsights;
using Lornetec.CompareRunner;
using Lornetec.CompareRunner.Messages;
using Lornetec.CompareRunner.PDFCompare;
using Lornetec.CompareTool.Activation;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareTool.ComparisonDisplay;
using Lornetec.CompareTool.Notifications;
using Lornetec.CompareTool.SettingsWindow;
using Lornetec.CompareTool.SimpleCefsWindow;
using Lornetec.CompareTool.TermsAndConditions;
using Lornetec.CompareTool.Updater;
using Lornetec.ExceptionHandling;
using Lornetec.ExportComparisonAsPdf;
using Lornetec.Licensing;
using Lornetec.Licensing.v2;
using Lornetec.PDF.Compare;
using Lornetec.PDF.PDFiumTextExtraction;
using Lornetec.PDFConversion;
using Lornetec.Settings;
using Lornetec.Utilities.Core;
using Lornetec.Utilities.Core.Ioc;
using Lornetec.Utilities.Windows;
using Xunit;

// The container, the settings stores and the pub-subs are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lornetec.CompareTool.Tests.Jobs
{
    /// <summary>
    /// The container as App.OnStartup loads it: the library modules as they are, and the program's
    /// classes registered as CompareToolModule registers them. Mono cannot load a class that holds a
    /// window, so those services are the recording fakes below; the licence server stand-in refuses.
    /// Settings are kept in a fresh temp folder.
    /// </summary>
    public sealed class ProgramContainer : IDisposable
    {
        /// <summary>
        /// A GUID per instance, so settings, the activation file and generated PDFs never meet
        /// another test's.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "Lornetec.Tests", Guid.NewGuid().ToString("N"));
        public readonly FakeDialogService Dialogs = new FakeDialogService();
        public readonly FakeNotificationManager Notifications = new FakeNotificationManager();
        public readonly FakeWindows Windows = new FakeWindows();
        /// <summary>
        /// The same list is handed to every RecordingProcessor, so each comparison that is handed
        /// on lands here in order.
        /// </summary>
        public readonly List<(ComparisonLaunchContext Context, CompareResponse Response)> Comparisons =
            new List<(ComparisonLaunchContext, CompareResponse)>();

        /// <summary>
        /// When given, replace receives the builder after every other registration.
        /// </summary>
        public ProgramContainer(Action<ContainerBuilder> replace = null)
        {
            // Created first, since the settings stores and test files all live under it.
            Directory.CreateDirectory(Folder);
            // As App's constructor does before the container is loaded.
            ProductInfoProvider.Setup(() => new ProductInfo { ProductId = "ElraVan.Tests" });
            // Both stores point into the new folder, so each container starts with no saved
            // settings.
            SettingsStore.RootFolder = Path.Combine(Folder, "User");
            SettingsStore.AllUsersFolder = Path.Combine(Folder, "AllUsers");
            IocContainer.Instance.LoadAndStart(
                new LicensingModule(),
                new ExceptionsHandlingModule(),
                new PdfiumTextExtractionModule(),
                new PdfCompareModule(),
                new ExportComparisonAsPdfModule(),
                new ProgramModule(this, replace));
            // Resolved only after the container is started; the legacy activation file is then
            // read and written inside the test folder.
            Get<LegacyActivationStore>().FilePath = PathOf("CompareTool.activation");
        }

        /// <summary>
        /// Every lookup goes to the global container, not to one owned by this instance.
        /// </summary>
        public T Get<T>() => IocContainer.Instance.Get<T>();

        public string PathOf(string name) => Path.Combine(Folder, name);

        public void Dispose()
        {
            // Disposes the process-wide container itself, so the next ProgramContainer loads a new
            // one.
            IocContainer.Instance.Dispose();
        }

        private sealed class ProgramModule : BaseIocModule
        {
            private readonly ProgramContainer _program;
            private readonly Action<ContainerBuilder> _replace;

            public ProgramModule(ProgramContainer program, Action<ContainerBuilder> replace)
            {
                _program = program;
                _replace = replace;
            }

            /// <summary>
            /// Registrations take effect in the order written, so the recording objects below
            /// override any earlier registration of the same services.
            /// </summary>
            public override void Register()
            {
                // As in CompareToolModule, less the classes that hold a window.
                // No class implementing IUpdateProgressDialogService loads under Mono (its method
                // names a window), so the settings window gets none, and is built anew for each Get
                // so that a test can read the settings back through a new one.
                _container.Builder.Register(c => new SettingsWindowViewModel(c.Resolve<IUpdater>(), c.Resolve<UpdaterState>(), null,
                    c.Resolve<IStartOnStartupService>(), c.Resolve<LogZipper>(), c.Resolve<ISaveFileDialogService>(),
                    c.Resolve<IDialogService>()));
                // Singletons live as long as the container, so one test sees one instance of each
                // across all its Get calls.
                _container.RegisterSingleton<IUpdater, SquirrelUpdater>();
                _container.RegisterSingleton<IStartOnStartupService, StartOnStartupService>();
                _container.RegisterSingleton<LogZipper>();
                _container.RegisterSingleton<IIntervalsEmitter, IntervalsEmitter>();
                _container.RegisterSingleton<Launcher>();
                _container.RegisterSingleton<ComparisonRenderingWatch>();
                _container.RegisterSingleton<OfficeUtils>();
                _container.RegisterSingleton<IExcelComparisonLicenseNameProvider, ExcelComparisonLicenseNameProvider>();
                _container.RegisterSingleton<PdfLoader>();
                _container.RegisterSingleton<PdfCache>();
                _container.RegisterSingleton<UsedTempFilesSink>();
                // Transient, so each Get returns a new selector with no documents chosen.
                _container.RegisterTransient<CompareSelectorViewModel>();
                _container.RegisterSingleton<OfficeLauncher>();
                _container.RegisterSingleton<IOfficeLauncherCore, OfficeLauncherCore>();
                _container.RegisterSingleton<RunnersSet>();
                _container.RegisterSingleton<ConfigurationLoader>();
                _container.RegisterSingleton<CompareDesktopConfig>();
                _container.RegisterSingleton<RunnerFactory>();
                _container.RegisterSingleton<DisplayCompareResultWindowProcessor>();
                _container.RegisterSingleton<CompareWindowLauncher>();
                _container.RegisterSingleton<GlobalCefSetup>();
                _container.RegisterSingleton<ComparisonSchemeHandlerFactory>();
                _container.RegisterSingleton<IPrintPdfService, PrintPdfService>();
                _container.RegisterSingleton<IActivationHandler, ActivationHandler>();
                // One instance per lifetime scope: each compare window scope has its own view
                // model, save operation and browser state.
                _container.Builder.RegisterType<CompareWindowViewModel>().InstancePerLifetimeScope();
                _container.Builder.RegisterType<SaveSideToPdfOperation>().InstancePerLifetimeScope();
                _container.Builder.RegisterType<CompareViewBrowserState>().InstancePerLifetimeScope();
                _container.RegisterSingleton<UpdaterState>();
                _container.RegisterSingleton<NotificationState>();
                _container.RegisterSingleton<ISystemInfoProvider, SystemInfoProvider>();
                _container.RegisterSingleton<IProductNameProvider, ProductNameProvider>();
                // With no lifetime given, the wizard and its steps are new on every resolve, so
                // each Wizard call builds fresh steps.
                _container.Builder.RegisterType<ActivationWizardWindowViewModel>();
                _container.Builder.RegisterType<InitialStepViewModel>();
                _container.Builder.RegisterType<TrialStepViewModel>();
                _container.Builder.RegisterType<SummaryStepViewModel>();
                _container.Builder.RegisterType<PurchaseStepViewModel>();
                _container.RegisterSingleton<ISettingsFacade, SettingsFacade>();
                _container.RegisterSingleton<MainUiLauncher>();
                _container.RegisterSingleton<NotifyIconViewModel>();
                _container.RegisterSingleton<CompareToolInitializer>();
                _container.RegisterSingleton<AppInsightsSender>();
                _container.RegisterSingleton<AppInsightsSystemInfoProvider>();
                _container.RegisterSingleton<ISystemFingerprintProvider, DesktopSystemFingerprintProvider>();
                // When ActivationTests passes a Server, replace registers it later for this same
                // service.
                _container.RegisterSingleton<IPersistentLicensePathProvider, DesktopPersistentLicensePathProvider>();
                _container.RegisterSingleton<LicenseMigrationHandler>();
                _container.RegisterSingleton<LegacyValidator>();
                _container.RegisterSingleton<IIdentityProvider, IdentityProvider>();
                _container.RegisterSingleton<ICefDialogService, CefDialogService>();

                // The window-bound services, and the compare window's processor, as recording fakes.
                var builder = _container.Builder;
                // These are the very objects the tests read through Dialogs and Notifications.
                builder.RegisterInstance(_program.Dialogs).As<IDialogService>();
                builder.RegisterInstance(_program.Notifications).As<INotificationManager>();
                // One FakeWindows object answers six services, so every window opened lands in the
                // single Opened list in call order.
                builder.RegisterInstance(_program.Windows).As<IActivationDialogService>()
                    .As<ITermsAndConditionsDialogService>().As<ICompareSelectorLauncher>()
                    .As<ISettingsWindowDialogService>().As<ISaveFileDialogService>().As<IDispatcherWrapper>();
                // A new object per resolve, but each one writes to the same Windows list.
                builder.Register<IUpdateProgressDialogService>(c => new FakeUpdateDialog(_program.Windows));
                builder.Register(c => new RecordingProcessor(_program.Comparisons)).As<IComparisonAfterProcessor>();
                // Runs last, so under Autofac's last-registration-wins rule the caller's
                // registrations replace those above.
                _replace?.Invoke(builder);
            }
        }

        /// <summary>
        /// Stands where DisplayCompareResultWindowProcessor would open the compare window: keeps
        /// what the comparison hands on.
        /// </summary>
        private sealed class RecordingProcessor : IComparisonAfterProcessor
        {
            /// <summary>
            /// The container's own list, not a copy.
            /// </summary>
            private readonly List<(ComparisonLaunchContext, CompareResponse)> _runs;

            public RecordingProcessor(List<(ComparisonLaunchContext, CompareResponse)> runs)
            {
                _runs = runs;
            }

            public void Run(ComparisonLaunchContext ctx, CompareResponse response) => _runs.Add((ctx, response));
        }
    }

    public sealed class FakeDialogService : IDialogService
    {
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// False unless a test sets it; every yes/no question gets this answer.
        /// </summary>
        public bool Answer { get; set; }

        /// <summary>
        /// Each kind is recorded with its own prefix, so one list keeps the order of all dialogs.
        /// </summary>
        public void Info(string msg, Type parentType = null) => Messages.Add("Info: " + msg);
        public void Error(string msg, Type parentType = null) => Messages.Add("Error: " + msg);
        public void Warn(string msg, Type parentType = null) => Messages.Add("Warn: " + msg);

        public bool AskYesNoQuestion(string msg, Type parentType = null)
        {
            // Recorded before answering, so the question appears in Messages whatever the answer.
            Messages.Add("Ask: " + msg);
            return Answer;
        }
    }

    public sealed class FakeNotificationManager : INotificationManager
    {
        public readonly List<string> Balloons = new List<string>();

        /// <summary>
        /// The title comes first: title "Success" and message "Extracted PDF has been saved
        /// successfully." give the entry CompareWindowTests expects.
        /// </summary>
        public void ShowBalloonMessage(string message, string title, NotificationType notificationType) =>
            Balloons.Add(title + ": " + message);
        public void ShowBalloonMessageWithCustomAction(string message, string title, NotificationType notificationType, Action customFunction) =>
            Balloons.Add(title + ": " + message);
        /// <summary>
        /// Recorded in the same list as balloons, as "Failed key: " followed by the key, for
        /// example "Failed key: AAAAA".
        /// </summary>
        public void SetFailedKey(string key) => Balloons.Add("Failed key: " + key);
        public void TriggerActivationNotificationChange(string content, string title, NotificationType notificationType) =>
            Balloons.Add(title + ": " + content);
        /// <summary>
        /// Nothing to set up or clear, as state lives only in Balloons.
        /// </summary>
        public void CleanupState() { }
        public void Init() { }
        public void Dispose() { }
    }

    /// <summary>
    /// Every window the program would open, recorded by name; the dispatcher runs work at once, and
    /// the save dialog answers SavePath.
    /// </summary>
    public sealed class FakeWindows : IActivationDialogService, ITermsAndConditionsDialogService, ICompareSelectorLauncher,
        ISettingsWindowDialogService, ISaveFileDialogService, IDispatcherWrapper
    {
        public readonly List<string> Opened = new List<string>();
        /// <summary>
        /// Every save dialog returns this path; it is null until a test sets it.
        /// </summary>
        public string SavePath { get; set; }
        public event EventHandler OnUserAcceptedTheTerms;

        /// <summary>
        /// Lets a test raise OnUserAcceptedTheTerms as the terms window would.
        /// </summary>
        public void AcceptTerms() => OnUserAcceptedTheTerms?.Invoke(this, EventArgs.Empty);

        public void ShowActivationForm() => Opened.Add("Activation");
        public void CloseActivateForm() => Opened.Add("Activation closed");
        /// <summary>
        /// Three interfaces each declare Launch, so each is implemented explicitly under its own
        /// window name.
        /// </summary>
        void ITermsAndConditionsDialogService.Launch() => Opened.Add("Terms");
        void ICompareSelectorLauncher.Launch() => Opened.Add("Selector");
        void ISettingsWindowDialogService.Launch() => Opened.Add("Settings");

        public string GetPathFromDialog(string windowTitle, string initialFilename, string forceExtension)
        {
            // Recorded before the answer, so a dialog counts as opened even when SavePath is null.
            Opened.Add("Save " + forceExtension);
            return SavePath;
        }

        /// <summary>
        /// Work runs at once on the calling thread, so a command's dispatched steps have finished
        /// when Execute returns.
        /// </summary>
        public T Run<T>(Func<T> a) => a();
        public void Run(Action a) => a();
    }

    /// <summary>
    /// Apart from FakeWindows: its method names a WPF window, which Mono cannot load.
    /// </summary>
    public sealed class FakeUpdateDialog : IUpdateProgressDialogService
    {
        private readonly FakeWindows _windows;

        public FakeUpdateDialog(FakeWindows windows)
        {
            _windows = windows;
        }

        /// <summary>
        /// Writes to the shared Opened list, so an update appears among the other windows.
        /// </summary>
        public void UpdateAndRestart(System.Windows.Window parentWindow = null) => _windows.Opened.Add("Update");
    }
}
