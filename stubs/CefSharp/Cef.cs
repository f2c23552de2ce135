// Stand-in for CefSharp (Chromium Embedded Framework for .NET), which is not served here: the
// global set-up (Cef, settings, custom schemes). There is no browser engine: Initialize only
// records the settings; GetMimeType does its real work.
using System;
using System.Collections.Generic;
using System.IO;

namespace CefSharp
{
    /// <summary>Process-wide CEF entry points.</summary>
    public static class Cef
    {
        private static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "html", "text/html" },
            { "htm", "text/html" },
            { "js", "application/javascript" },
            { "css", "text/css" },
            { "json", "application/json" },
            { "pdf", "application/pdf" },
            { "png", "image/png" },
            { "svg", "image/svg+xml" },
            { "jpg", "image/jpeg" },
            { "jpeg", "image/jpeg" },
            { "gif", "image/gif" },
            { "woff", "font/woff" },
            { "woff2", "font/woff2" },
            { "ico", "image/x-icon" },
            { "txt", "text/plain" }
        };

        public static bool IsInitialized { get; private set; }

        /// <summary>The settings passed to Initialize.</summary>
        public static AbstractCefSettings Settings { get; private set; }

        /// <summary>Records the settings; with no engine to start, it always succeeds.</summary>
        public static bool Initialize(AbstractCefSettings settings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            Settings = settings;
            IsInitialized = true;
            return true;
        }

        /// <summary>The MIME type for a file extension, given with or without its leading dot;
        /// application/octet-stream for an unknown one.</summary>
        public static string GetMimeType(string extension)
        {
            return MimeTypes.TryGetValue((extension ?? string.Empty).TrimStart('.'), out var mimeType) ? mimeType : "application/octet-stream";
        }
    }

    /// <summary>Settings for Cef.Initialize.</summary>
    public abstract class AbstractCefSettings
    {
        public string BrowserSubprocessPath { get; set; }

        public List<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public List<string> CefCommandLineArgs { get; } = new List<string>();

        public void RegisterScheme(CefCustomScheme scheme)
        {
            CefCustomSchemes.Add(scheme);
        }

        /// <summary>Adds the switches CEF advises for off-screen rendering: no GPU, frames on demand.</summary>
        public void SetOffScreenRenderingBestPerformanceArgs()
        {
            CefCommandLineArgs.AddRange(new[] { "disable-gpu", "disable-gpu-compositing", "enable-begin-frame-scheduling", "disable-gpu-vsync" });
        }
    }

    /// <summary>A custom scheme (or a scheme and domain) served by a handler factory.</summary>
    public class CefCustomScheme
    {
        public string SchemeName { get; set; }

        public string DomainName { get; set; }

        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    /// <summary>Process-wide CefSharp options.</summary>
    public static class CefSharpSettings
    {
        public static bool ShutdownOnExit { get; set; } = true;

        public static bool WcfEnabled { get; set; }
    }
}

namespace CefSharp.WinForms
{
    /// <summary>Settings for the WinForms browser.</summary>
    public class CefSettings : AbstractCefSettings
    {
    }
}
