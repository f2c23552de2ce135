// Stand-in for CefSharp (Chromium Embedded Framework for .NET), which is not served here: the
// handler interfaces, enums and event arguments that ElraVan implements or reads, with only the
// members its code uses. Nothing raises these; there is no browser engine behind them.
using System;
using System.Collections.Generic;

namespace CefSharp
{
    /// <summary>A browser control, as handed to the handlers.</summary>
    public interface IWebBrowser : IDisposable
    {
    }

    public interface IBrowser
    {
    }

    public interface IFrame
    {
    }

    public interface IBrowserSettings
    {
    }

    public interface IBrowserProcessHandler
    {
    }

    public interface IPopupFeatures
    {
    }

    public interface IWindowInfo
    {
    }

    public interface IContextMenuParams
    {
    }

    public interface IRunContextMenuCallback
    {
    }

    public interface IDragData : IDisposable
    {
    }

    /// <summary>The items of a context menu.</summary>
    public interface IMenuModel
    {
        /// <summary>Removes every item; true on success.</summary>
        bool Clear();
    }

    /// <summary>A request for a resource, as passed to a scheme handler factory.</summary>
    public interface IRequest
    {
        string Url { get; }
    }

    /// <summary>Serves the response to one request.</summary>
    public interface IResourceHandler
    {
    }

    /// <summary>Makes the handler for a request to a registered custom scheme.</summary>
    public interface ISchemeHandlerFactory
    {
        /// <summary>Returns the handler for the request, or null to leave it unhandled.</summary>
        IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);

        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);

        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);

        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);

        void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser);

        bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser);

        void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public interface IDragHandler
    {
        bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, Enums.DragOperationsMask mask);

        void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IList<DraggableRegion> regions);
    }

    public struct DraggableRegion
    {
    }

    public enum CefMenuCommand
    {
        NotFound = -1
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0
    }

    public enum WindowOpenDisposition
    {
        Unknown,
        CurrentTab,
        NewPopup,
        NewWindow
    }

    public enum LogSeverity
    {
        Default,
        Verbose,
        Info,
        Warning,
        Error,
        Fatal
    }

    /// <summary>A message the page wrote to its console.</summary>
    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(LogSeverity level, string message, string source, int line)
        {
            Level = level;
            Message = message;
            Source = source;
            Line = line;
        }

        public LogSeverity Level { get; }

        public string Message { get; }

        public string Source { get; }

        public int Line { get; }
    }

    /// <summary>The status text the page would show (for instance a link's address).</summary>
    public class StatusMessageEventArgs : EventArgs
    {
        public StatusMessageEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    /// <summary>A frame finished loading.</summary>
    public class FrameLoadEndEventArgs : EventArgs
    {
    }
}

namespace CefSharp.Enums
{
    [Flags]
    public enum DragOperationsMask : uint
    {
        None = 0,
        Copy = 1,
        Move = 16,
        Every = uint.MaxValue
    }
}
