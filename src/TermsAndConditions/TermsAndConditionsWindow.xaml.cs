namespace Lornetec.CompareTool.TermsAndConditions
{
	using System;
	using System.Windows.Forms;

	using CefSharp;

	using ComparisonDisplay;

	/// <summary>Terms and conditions window.</summary>
	public partial class TermsAndConditionsWindow
	{
		/// <summary>The browser form.</summary>
		private BrowserForm browserForm;
		/// <summary>
		/// Stored until the browser reports it is initialised, because loading earlier would have
		/// no browser to load into.
		/// </summary>
		private readonly string initialHtml;

		/// <summary>Initializes a new instance of the <see cref="TermsAndConditionsWindow" /> class.</summary>
		/// <param name="param">The parameter.</param>
		public TermsAndConditionsWindow(string param)
		{
			this.InitializeComponent();
			this.initialHtml = param;
			this.InitBrowser();
			// The XAML also attaches Closed to CloseWindow, so it can run more than once; Dispose
			// is repeated each time.
			this.Closed += this.CloseWindow;
		}

		/// <summary>Initializes the browser.</summary>
		private void InitBrowser()
		{
			this.browserForm = new BrowserForm { KeyPreview = true, TopLevel = false, FormBorderStyle = FormBorderStyle.None};

			this.winFormsHost.Child = this.browserForm;
			this.browserForm.Browser.IsBrowserInitializedChanged += this.Browser_IsBrowserInitializedChanged;
			// The custom handler takes over CefSharp's popup and new-window handling for this
			// browser.
			this.browserForm.Browser.LifeSpanHandler = new CustomLifeSpanHandler();
		}

		/// <summary>Browser is initialized. Load the HTML.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event handler.</param>
		private void Browser_IsBrowserInitializedChanged(object sender, EventArgs e)
		{
			if (e == null)
			{
				return;
			}

			// Loads the HTML as text; "terms" is the URL it is given inside the browser.
			this.browserForm.Browser.LoadHtml(this.initialHtml, "terms");
		}

		/// <summary>Closes this window programmatically.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event handler.</param>
		public void CloseWindow(object sender, EventArgs e)
		{
			this.browserForm.Browser.IsBrowserInitializedChanged -=
				this.Browser_IsBrowserInitializedChanged;

			// The browser form is disposed before the window closes so that the hosted browser is
			// released with the window.
			this.browserForm.Dispose();
			this.Close();
		}
	}
}
