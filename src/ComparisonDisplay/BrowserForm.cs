/*
 * Hosts a Chromium browser control in a maximized form and routes the page's console and status
 * messages into the log. Page errors are also raised to the shared exception handler. A navigation
 * requested before the browser finishes initializing is held as one pending address and loaded
 * when the initialization event fires. Later requests load at once. The context menu is cleared by
 * a custom menu handler, and a drag handler is attached at construction.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Lornetec.ExceptionHandling;
using log4net;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    public class BrowserForm : Form
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ChromiumWebBrowser _browser;
        private bool _isBrowserInitialised;
        private string _deferredAddress;

        public BrowserForm()
        {
            // InitializeComponent must run first, because the browser is added to
            // toolStripContainer's content panel further down.
            InitializeComponent();
            Text = "Comparison";

            WindowState = FormWindowState.Maximized;

            _browser = new ChromiumWebBrowser(Address)
            {
                Dock = DockStyle.Fill,
                MenuHandler = new BrowserFormCustomMenuHandler()
            };
            _browser.StatusMessage += BrowserOnStatus;
            _browser.ConsoleMessage += BrowserOnConsole;

            toolStripContainer.ContentPanel.Controls.Add(_browser);

            // This handler marks the browser ready and loads any address stored while it was not.
            _browser.IsBrowserInitializedChanged += OnIsBrowserInitializedChanged;
            _browser.DragHandler = new DragDropPreventionHandler();
        }

        private void BrowserOnConsole(object a, ConsoleMessageEventArgs e)
        {
            var msg = FormatConsoleMessage(e);
            // Error and Fatal are logged and also raised as a ViewerException, while Warning maps
            // to Warn and Verbose to Debug. Every other level is logged as Info.
            if (e.Level == LogSeverity.Error || e.Level == LogSeverity.Fatal)
            {
                Log.Error(msg);

                var ex = new ViewerException(msg);
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }
            else if (e.Level == LogSeverity.Warning)
            {
                Log.Warn(msg);
            }
            else if (e.Level == LogSeverity.Verbose)
            {
                Log.Debug(msg);
            }
            else
            {
                Log.Info(msg);
            }
        }

        private static string FormatConsoleMessage(ConsoleMessageEventArgs a)
        {
            return $"A message logged by the Chromium compare display: (source: {a.Source}:{a.Line}) {a.Message}";
        }

        private void BrowserOnStatus(object a, StatusMessageEventArgs e)
        {
            Log.Info("A status message sent from the browser to the compare view instance: " + e.Value);
        }

        private void OnIsBrowserInitializedChanged(object a, EventArgs e)
        {
            // Any non-null event args mark the browser ready, and the event's new state is not
            // read.
            if (e != null)
            {
                _isBrowserInitialised = true;
                // The pending address is loaded and then cleared, so it is not loaded again on a
                // later event.
                if (_deferredAddress != null)
                {
                    _browser.Load(_deferredAddress);
                    _deferredAddress = null;
                }
            }
        }

        public ChromiumWebBrowser Browser => _browser;

        /// <summary>
        /// Before initialization the setter only stores the value, so the last write wins and
        /// earlier ones are never loaded. The getter returns only that pending value, so once it
        /// has been loaded it reads null.
        /// </summary>
        public string Address
        {
            get => _deferredAddress;
            set
            {
                if (!_isBrowserInitialised)
                {
                    _deferredAddress = value;
                }
                else
                {
                    _browser.Load(value);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            // Components are disposed only when disposing is true, but the browser control is
            // disposed on every call, before the base form.
            _browser.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private ToolStripContainer toolStripContainer;

        private void InitializeComponent()
        {
            toolStripContainer = new ToolStripContainer();
            toolStripContainer.SuspendLayout();
            SuspendLayout();
            // 
            // toolStripContainer
            // 
            toolStripContainer.ContentPanel.Size = new System.Drawing.Size(730, 465);
            toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            toolStripContainer.LeftToolStripPanelVisible = false;
            toolStripContainer.Location = new System.Drawing.Point(0, 0);
            toolStripContainer.Name = "toolStripContainer";
            toolStripContainer.RightToolStripPanelVisible = false;
            toolStripContainer.Size = new System.Drawing.Size(730, 490);
            toolStripContainer.TabIndex = 0;
            toolStripContainer.Text = "toolStripContainer";
            // 
            // BrowserForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(730, 490);
            Controls.Add(toolStripContainer);
            Name = "BrowserForm";
            Text = "BrowserForm";
            toolStripContainer.ResumeLayout(false);
            toolStripContainer.PerformLayout();
            ResumeLayout(false);
        }
        #endregion

    }

    /// <summary>
    /// Carries the formatted console text of a page error to ExceptionsPubSub.
    /// </summary>
    public class ViewerException : Exception
    {
        public ViewerException(string message)
            : base(message)
        {
        }
    }
}
