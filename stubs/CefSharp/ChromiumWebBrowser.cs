// Stand-in for CefSharp.WinForms (Chromium Embedded Framework for .NET), which is not served here:
// ChromiumWebBrowser is an empty WinForms control with no engine behind it. It records what it is
// asked to show and run (address, html, scripts, objects bound for scripts); it never finishes
// initialising, so IsBrowserInitialized stays false and none of its events is raised.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CefSharp
{
    /// <summary>Options for an object bound to the page's scripts.</summary>
    public class BindingOptions
    {
    }

    /// <summary>The .NET objects the page's scripts can reach, by name.</summary>
    public class JavascriptObjectRepository
    {
        public Dictionary<string, object> Objects { get; } = new Dictionary<string, object>();

        /// <summary>Binds the object under the name; a name can be bound once.</summary>
        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
        {
            Objects.Add(name, objectToBind);
        }
    }
}

namespace CefSharp.WinForms
{
    /// <summary>The browser control.</summary>
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public ChromiumWebBrowser(string address)
        {
            Address = address;
        }

        public event EventHandler IsBrowserInitializedChanged;

        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public event EventHandler<StatusMessageEventArgs> StatusMessage;

        /// <summary>The address last loaded.</summary>
        public string Address { get; private set; }

        /// <summary>The html last given to LoadHtml.</summary>
        public string Html { get; private set; }

        /// <summary>The scripts sent to the page, in order.</summary>
        public List<string> ExecutedScripts { get; } = new List<string>();

        public int ReloadCount { get; private set; }

        public bool DevToolsShown { get; private set; }

        /// <summary>Always false: there is no engine to initialise.</summary>
        public bool IsBrowserInitialized => false;

        public IContextMenuHandler MenuHandler { get; set; }

        public IDragHandler DragHandler { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public JavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public void Load(string url)
        {
            Address = url;
        }

        /// <summary>Shows the html as the page at url.</summary>
        public bool LoadHtml(string html, string url)
        {
            Html = html;
            Load(url);
            return true;
        }

        public void ExecuteScriptAsync(string script)
        {
            ExecutedScripts.Add(script);
        }

        public void Reload()
        {
            ReloadCount++;
        }

        public void ShowDevTools()
        {
            DevToolsShown = true;
        }
    }
}
