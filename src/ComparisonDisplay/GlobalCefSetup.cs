using CefSharp;
using CefSharp.WinForms;
using log4net;
using System.IO;
using System.Linq;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    /// <summary>
    /// Sets up CEF once per process; the static flag makes later calls from any instance no-ops.
    /// </summary>
    public class GlobalCefSetup
    {
        private static readonly ILog LOG = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ComparisonSchemeHandlerFactory _schemeHandlerFactory;

        private static bool _isInitialized = false;

        private bool _showCefDebugTools;
        public bool ShowCefDebugTools {
            get => _showCefDebugTools;
            private set
            {
                _showCefDebugTools = value;
            }

        }

        public GlobalCefSetup(ComparisonSchemeHandlerFactory schemeHandlerFactory)
        {
            _schemeHandlerFactory = schemeHandlerFactory;
        }

        /// <summary>
        /// Cef.Initialize may run only once per process, hence the guard.
        /// </summary>
        public void InitializeCef(string[] cmdLineArgs)
        {
            if (_isInitialized)
            {
                LOG.Warn($"Cef is already initialized, discarding repeated calls");
                return;
            }

            // The scheme must be registered on the settings before Cef.Initialize, because custom
            // schemes cannot be added afterwards.
            var settings = new CefSettings();

            // Set BrowserSubprocessPath based on app bitness at runtime
            settings.BrowserSubprocessPath = SubprocessPathResolver.SubprocessPath;

            settings.RegisterScheme(new CefCustomScheme
            {
                SchemeName = CefStrings.SchemeName,
                DomainName = CefStrings.DomainName,
                SchemeHandlerFactory = _schemeHandlerFactory
            });

            // Offscreen rendering requires Accelerated Compositing to be enabled. Accelerated compositing
            // is required for WebGL and 3D CSS to work and is enabled by default in Chrome but that's not
            // true for CEF. There is currently a potential issue with large canvas elements using
            // Accelerated Compositing disabled (the default value) in offscreen rendering - http://magpcss.org/ceforum/viewtopic.php?f=6&t=15115
            settings.SetOffScreenRenderingBestPerformanceArgs();

            // Required as described in https://github.com/cefsharp/CefSharp/wiki/General-Usage#important-notes
            CefSharpSettings.ShutdownOnExit = false;
            CefSharpSettings.WcfEnabled = true;

            var localFilesRoot = CefStrings.LocalFilesRoot;
            // Registers the shared directory name so requests whose first path segment matches it
            // resolve under the local files root.
            _schemeHandlerFactory.RegisterDirectory(CefStrings.SharedDir, Path.Combine(localFilesRoot, CefStrings.SharedDir));

            // Debug tools are enabled only when the startup argument appears exactly among the
            // command-line args.
            ShowCefDebugTools = cmdLineArgs.Contains(CefStrings.CefDebugStartupArg);

            Cef.Initialize(settings, performDependencyCheck: true, browserProcessHandler: null);

            // Set only after Initialize returns, so a throwing Initialize leaves the flag false.
            _isInitialized = true;
        }
    }
}
