using System;
using System.Windows.Forms;
using CefSharp;
using Lornetec.CompareTool.ComparisonDisplay;

namespace Lornetec.CompareTool.SimpleCefsWindow
{
    /// <summary>
    /// Shows one HTML text or one address in a browser, with OK and Cancel bound to
    /// SimpleCefViewModel.
    /// </summary>
    public partial class SimpleCefWindow
    {
        private readonly BrowserForm browserForm;
        private readonly string htmlOrUrl;

        /// <param name="htmlOrUrl">The HTML to show, or the address to load.</param>
        /// <param name="isHtml">true when htmlOrUrl is HTML text, false when it is an address.</param>
        public SimpleCefWindow(string htmlOrUrl, bool isHtml)
        {
            InitializeComponent();
            this.htmlOrUrl = htmlOrUrl;

            browserForm = new BrowserForm { KeyPreview = true, TopLevel = false, FormBorderStyle = FormBorderStyle.None };
            winFormsHost.Child = browserForm;
            browserForm.Browser.LifeSpanHandler = new CustomLifeSpanHandler();
            if (isHtml)
            {
                // HTML can only be loaded once the browser exists; an address is held by BrowserForm
                // until then.
                browserForm.Browser.IsBrowserInitializedChanged += Browser_IsBrowserInitializedChanged;
            }
            else
            {
                browserForm.Address = htmlOrUrl;
            }

            Closed += (sender, e) => browserForm.Dispose();
        }

        private void Browser_IsBrowserInitializedChanged(object sender, EventArgs e)
        {
            browserForm.Browser.IsBrowserInitializedChanged -= Browser_IsBrowserInitializedChanged;
            browserForm.Browser.LoadHtml(htmlOrUrl, "simple");
        }

        /// <summary>Closes the window; attached to SimpleCefViewModel.CloseWindowEventHandler.</summary>
        public void CloseWindow(object sender, EventArgs e)
        {
            Close();
        }
    }
}
