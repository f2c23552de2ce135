/*
 * Starts up and shuts down the desktop application. The constructor handles Squirrel installer
 * events and registers an assembly resolver. OnStartup then loads the IoC modules, wires global
 * exception and telemetry routing, and enforces a single running instance through an application
 * mutex keyed by the product name. It also prepares rendering and the CEF runtime, registers a
 * global hot key and runs the update check. Hot key presses and later launches both end in
 * OpenApp, which shows the main window on the dispatcher. OnExit releases the mutex, flushes
 * telemetry, clears temp files and disposes the container last, because the steps before it
 * resolve services from the container.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Lornetec.CompareRunner;
using Lornetec.AppInsights;
using Lornetec.CompareTool.Activation;
using Lornetec.CompareTool.Notifications;
using Lornetec.CompareTool.SettingsWindow;
using Lornetec.ExceptionHandling;
using Lornetec.ExportComparisonAsPdf;
using Lornetec.Licensing;
using Lornetec.PDF.Compare;
using Lornetec.PDF.PDFiumTextExtraction;
using Lornetec.Settings;
using Lornetec.Utilities;
using Lornetec.Utilities.Core;
using Lornetec.Utilities.Core.Ioc;
using Hardcodet.Wpf.TaskbarNotification;
using log4net;
using Squirrel;
using Lornetec.CompareTool.Updater;
using Lornetec.CompareTool.ComparisonDisplay;

namespace Lornetec.CompareTool
{
    public partial class App : Application
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static string productName;
        /// <summary>
        /// Held in a static field so the HotKey object stays referenced for the life of the
        /// process.
        /// </summary>
        private static HotKey registeredHotKey;
        /// <summary>
        /// Stays null if creating the mutex failed with an ApplicationMutexException, so every use
        /// below checks for null first.
        /// </summary>
        private ApplicationMutex applicationMutex;
        private Utilities.Windows.IDialogService dialogService;

        /// <summary>
        /// Read lazily from the executable's version resource and cached; if the resource has no
        /// product name, the null is not cached and the file is read again on the next access.
        /// </summary>
        internal static string ProductName
            => productName ?? (productName = FileVersionInfo.GetVersionInfo(typeof(App).Assembly.Location).ProductName);

        public App()
        {
            // Runs in the constructor, before OnStartup. An installer-driven launch therefore
            // handles its shortcut work before any IoC module or window is set up.
            HandleSquirrelEvents();
            ConfigureProductInfoProvider();

            // Registered here so the resolver is in place before OnStartup loads the CEF
            // assemblies.
            AppDomain.CurrentDomain.AssemblyResolve += SubprocessPathResolver.ResolveCefBinaries;
        }

        private void HandleSquirrelEvents()
        {
            // A missing UpdateUrl key becomes an empty string, so the manager still gets a
            // non-null URL; the shortcut callbacks below do not use it.
            var updateURL = ConfigurationManager.AppSettings["UpdateUrl"] ?? string.Empty;
            using (var manager = new UpdateManager(updateURL))
            {
                SquirrelAwareApp.HandleEvents(
                    onInitialInstall: v => manager.CreateShortcutForThisExe(),
                    onAppUpdate: v => manager.CreateShortcutForThisExe(),
                    onAppUninstall: v => manager.RemoveShortcutForThisExe());
            }
        }

        /// <summary>
        /// Order matters: the container must be loaded before any service is resolved. The dialog
        /// service is fetched before the try so the catch block can show the startup error.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            IocContainer.Instance.LoadAndStart(
                new LicensingModule(),
                new ExceptionsHandlingModule(),
                new PdfiumTextExtractionModule(),
                new PdfCompareModule(),
                new ExportComparisonAsPdfModule(),
                new CompareToolModule());

            dialogService = IocContainer.Instance.Get<Utilities.Windows.IDialogService>();

            Log.Debug($"{nameof(App)}.{nameof(OnStartup)} - START");

            Log.Info($"{nameof(App)}.{nameof(OnStartup)} - working directory: {Environment.CurrentDirectory}.");

            base.OnStartup(e);

            try
            {
                // Catches and logs its own errors, so a failure to record the current version
                // never aborts startup.
                CheckIfLastUpdateWasSuccesful();
                InitializeLogging();
                ControlPanelIcon.Setup();
                InitializeTaskBarIcon();

                // When another instance holds the mutex, Shutdown has already been requested
                // inside the check. Returning here only skips the rest of startup; the tray and
                // control panel setup above has already run.
                if (!IsAnotherApplicationNotRunning())
                {
                    return;
                }

                // Must come before CEF and main UI setup so the render mode applies before
                // anything is drawn.
                InitializeRenderMode();

                Log.Debug($"{nameof(App)}.{nameof(OnStartup)} - create mutex");
                Utilities.Utils.ForceWPFToLoad();
                Utilities.Core.Utils.AddNativeLibrariesToSearchPath();

                var cefInitializer = IocContainer.Instance.Get<GlobalCefSetup>();
                cefInitializer.InitializeCef(e.Args);

                IocContainer.Instance.Get<CompareToolInitializer>().Setup();

                // Both entry points into OpenApp are wired before the update await, so the window
                // can already be opened while the update check is still pending.
                registeredHotKey = TryToRegisterHotKey();
                if (applicationMutex != null)
                {
                    applicationMutex.AnotherApplicationWasStarted += OnAnotherApplicationWasStarted;
                }

                TmpDirCleaner.Run();

                // The await hands control back to the dispatcher, and the start-with-Windows check
                // runs only after the update attempt completes. Errors are caught inside, so they
                // never reach the catch below.
                await CheckForUpdatesAsync();

                StartOnStartupSetup();
            }
            catch (Exception ex)
            {
                Log.Error($"{nameof(App)}.{nameof(OnStartup)}", ex);
                ExceptionsPubSub.Instance.RequestHandling(ex);
                dialogService.Error("Startup Error!");
                Shutdown();
            }
        }

        private static void CheckIfLastUpdateWasSuccesful()
        {
            try
            {
                var updater = IocContainer.Instance.Get<IUpdater>();
                Log.Info("CheckIfLastUpdateWasSuccesful - updater.SetCurrentVersion();");
                updater.SetCurrentVersion();
            }
            catch (Exception ex)
            {
                Log.Error($"{nameof(App)}.{nameof(CheckIfLastUpdateWasSuccesful)}", ex);
            }
        }

        private static async Task CheckForUpdatesAsync()
        {
            try
            {
                var updater = Utilities.Core.Ioc.IocContainer.Instance.Get<IUpdater>();

                if (!updater.IsUpdatePossible())
                {
                    Log.Info($"{nameof(App)}.{nameof(CheckForUpdatesAsync)} not possible.");
                    return;
                }

                Log.Info($"{nameof(App)}.{nameof(CheckForUpdatesAsync)} - updater.IsUpdatePossible() detected new version.");

                // A missing UpdateStrategy key passes null and makes TryParse return false, as
                // does a name that is not an enum member. Both cases take the AutoUpdate fallback.
                if (
                    Enum.TryParse(ConfigurationManager.AppSettings["UpdateStrategy"], out Updater.UpdateStrategy strategy))
                {
                    await updater.TriggerUpdate(strategy);
                }
                else
                {
                    var strategyDefault = UpdateStrategy.AutoUpdate;
                    Log.Info($"{nameof(App)}.{nameof(CheckForUpdatesAsync)} - use fallback AutoUpdate strategy {strategyDefault}.");
                    await updater.TriggerUpdate(strategyDefault);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"{nameof(App)}.{nameof(CheckForUpdatesAsync)}", ex);
            }
        }

        private static void StartOnStartupSetup()
        {
            try
            {
                var startOnStartupService = IocContainer.Instance.Get<IStartOnStartupService>();
                // The null-conditional call skips the check when the container returns no service.
                startOnStartupService?.CheckAndUpdateStartUpWithWindows();
            }
            catch (Exception ex)
            {
                Log.Error($"{nameof(App)}.{nameof(StartOnStartupSetup)}", ex);
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        private static void InitializeRenderMode()
        {
            try
            {
                // Software-only rendering is a process-wide switch, so turning hardware rendering
                // off affects every window.
                if (!Settings.EnableHardwareRendering.Value)
                {
                    RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"{nameof(App)}.{nameof(InitializeRenderMode)}.");
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
        }

        private void InitializeTaskBarIcon()
        {
            // The icon is declared as an application resource; a missing key throws and ends in
            // OnStartup's catch, which shuts the app down.
            var taskbarIcon = (TaskbarIcon)FindResource("TaskbarIcon");
            Utilities.Core.Ioc.IocContainer.Instance.Get<TaskBarIconProvider>().Initialize(taskbarIcon);
        }

        private void ConfigureProductInfoProvider()
        {
            // Set up in the constructor so exception handling can read product information from
            // the very start. The provider receives a factory that returns this same instance each
            // time.
            var productInfo = new Lornetec.ExceptionHandling.ProductInfo
            {
                EuaUrl = "https://www.vendor.example/EULA",
                ObtainUrl = "https://www.vendor.example/download",
                ProductId = "product-name",
                TrialLengthDays = 5
            };

            Lornetec.ExceptionHandling.ProductInfoProvider.Setup(() => productInfo);
        }

        private void InitializeLogging()
        {
            Log.Debug($"{nameof(App)}.{nameof(InitializeLogging)}");
            // These four hooks send unhandled exceptions from the AppDomain, the WPF dispatcher
            // and unobserved tasks into one pub-sub channel. The subscriptions below then decide
            // how each exception is processed.
            AppDomain.CurrentDomain.UnhandledException += (sender, eventArgs) =>
            {
                var exception = (Exception)eventArgs.ExceptionObject;
                ExceptionsPubSub.Instance.RequestHandling(exception);
            };
            DispatcherUnhandledException += (sender, eventArgs) => ExceptionsPubSub.Instance.RequestHandling(eventArgs.Exception);
            System.Windows.Threading.Dispatcher.CurrentDispatcher.UnhandledException += (sender, eventArgs) => ExceptionsPubSub.Instance.RequestHandling(eventArgs.Exception);
            TaskScheduler.UnobservedTaskException += (sender, eventArgs) => ExceptionsPubSub.Instance.RequestHandling(eventArgs.Exception);

            // The processor is resolved once and captured by the handlers, so every routed
            // exception goes to the same instance.
            var exceptionsProcessor = Utilities.Core.Ioc.IocContainer.Instance.Get<ExceptionsProcessor>();
            ExceptionsPubSub.Instance.HandlingRequested += (a, args) => exceptionsProcessor.ProcessException(args.Exception);
            ExceptionsPubSub.Instance.HandlingAccessViolationRequested += (a, args) =>
                exceptionsProcessor.ProcessAccessViolationException(args.Exception as AccessViolationException);

            // The telemetry setting is read only here, at startup.
            TelemetryClientProvider.IsActive = Settings.CollectAppInsights.Value;
            var appInsightsSender = Utilities.Core.Ioc.IocContainer.Instance.Get<AppInsightsSender>();
            TrackInsightsPubSub.Instance.LoggingHandlingRequested += (a, args) => appInsightsSender.ProcessLogging(args.LoggingDto);
            TrackInsightsPubSub.Instance.RefreshSystemInfoRequested += (a, args) =>
                    appInsightsSender.ReloadSystemInfoPropertyDictionary()
            ;

            // Gives the task utilities a callback that sends task failures into the same exception
            // channel.
            TaskUtilities.WithExceptionsHadling(
                exception => ExceptionsPubSub.Instance.RequestHandling(exception));
        }

        private bool IsAnotherApplicationNotRunning()
        {
            Log.Debug($"{nameof(App)}.{nameof(IsAnotherApplicationNotRunning)} - create mutex");

            try
            {
                var productNameProvider = IocContainer.Instance.Get<IProductNameProvider>();
                // On an ApplicationMutexException the error is reported, applicationMutex stays
                // null and true is returned. The app then runs without second-launch detection.
                applicationMutex = new ApplicationMutex(productNameProvider.ProductName);
            }
            catch (AnotherApplicationExistsException)
            {
                Log.Info($"{nameof(App)}.{nameof(IsAnotherApplicationNotRunning)} - shutdowning");
                Shutdown();
                return false;
            }
            catch (ApplicationMutexException e)
            {
                Log.Error($"{nameof(App)}.{nameof(IsAnotherApplicationNotRunning)} - exception occured while accessing application mutex", e);
                ExceptionsPubSub.Instance.RequestHandling(e);
            }

            return true;
        }

        private HotKey TryToRegisterHotKey()
        {
            // Key and modifier come from the settings as they stand at startup; OpenApp(HotKey) is
            // the press callback.
            return new HotKey(
                Settings.WindowHotKeyKey.Value,
                Settings.WindowHotKeyModifier.Value,
                OpenApp,
                true);
        }

        private void OpenApp(HotKey hotKey)
        {
            // The enabled flag is checked on every press, so turning the hot key off takes effect
            // without unregistering it.
            if (Settings.IsHotkeyEnabled.Value)
            {
                // Records the open as a launcher event tagged "HotKey" before the window is shown.
                var line = LoggingDtoBuilder.BuildForLauncherOpen("HotKey");
                TrackInsightsPubSub.Instance.TrackCustomRequest(line);
                OpenApp();
            }
        }

        /// <summary>
        /// A second launch always opens the window, with no settings check or telemetry, unlike the
        /// hot key path.
        /// </summary>
        private void OnAnotherApplicationWasStarted(object sender, EventArgs e)
        {
            OpenApp();
        }

        private void OpenApp()
        {
            var mainWindowLauncher = Utilities.Core.Ioc.IocContainer.Instance.Get<MainUiLauncher>();

            if (mainWindowLauncher == null)
            {
                return;
            }

            // Launch is queued on the application's dispatcher, so it runs on the UI thread
            // whichever thread raised the request.
            SafetyUtils.SafeBeginInvoke(this.Dispatcher, () => mainWindowLauncher.Launch());
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Log.Info($"{nameof(App)}.{nameof(OnExit)}");
            Log.Debug($"{nameof(App)}.{nameof(OnExit)}/NotificationManager");
            Utilities.Core.Ioc.IocContainer.Instance.Get<INotificationManager>()?.Dispose();

            Log.Debug($"{nameof(App)}.{nameof(OnExit)}/ApplicationMutex");

            // The handler is detached before disposal so no second-launch notification arrives
            // during shutdown.
            if (applicationMutex != null)
            {
                applicationMutex.AnotherApplicationWasStarted -= OnAnotherApplicationWasStarted;
                applicationMutex.Dispose();
            }

            Log.Debug($"{nameof(App)}.{nameof(OnExit)}/TelemetryClientProvider.FlushSafely");

            // Flushed before the container is disposed so queued telemetry is not lost.
            TelemetryClientProvider.Flush();

            Log.Debug($"{nameof(App)}.{nameof(OnExit)}/TempFileSweeper");

            IocContainer.Instance.Get<UsedTempFilesSink>().Clear();

            Log.Debug($"{nameof(App)}.{nameof(OnExit)}/ActivationDialogService.CloseActivateForm");

            Utilities.Core.Ioc.IocContainer.Instance.Get<IActivationDialogService>()?.CloseActivateForm();

            Log.Debug($"{nameof(App)}.{nameof(OnExit)}/IocContainer.Instance?.Dispose");

            // Disposed last because every step above resolves its service from the container.
            Utilities.Core.Ioc.IocContainer.Instance?.Dispose();

            base.OnExit(e);
        }
    }
}
