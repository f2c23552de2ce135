namespace Lornetec.CompareTool.TermsAndConditions
{
	using System;
	using System.IO;
	using System.Windows;

	using CompareTool.CompareSelector;

	using Utilities.Windows;
	using Debug = System.Diagnostics.Debug;

	/// <summary>Service for showing Terms and Conditions dialog.</summary>
	public class TermsAndConditionsDialogService : ITermsAndConditionsDialogService
	{
		/// <summary>The dispatcher wrapper.</summary>
		private readonly IDispatcherWrapper dispatcherWrapper;

		/// <summary>The dialog service.</summary>
		private readonly IDialogService dialogService;

		/// <summary>The host window.</summary>
		private TermsAndConditionsWindow hostWindow;

		/// <summary>The view model.</summary>
		private TermsAndConditionsViewModel viewModel;

		/// <summary>
		/// Guarded by lockObj; it stays true from Launch until the window's Closed event, so a
		/// second Launch meanwhile does nothing.
		/// </summary>
		private bool isDialogOpen;

		private readonly object lockObj;

		/// <summary>The on user accepted the terms and conditions.</summary>
		public event EventHandler OnUserAcceptedTheTerms;

		/// <summary>Initializes a new instance of the <see cref="TermsAndConditionsDialogService" /> class.</summary>
		/// <param name="dispatcherWrapper">The dispatcher wrapper.</param>
		/// <param name="dialogService">The dialog service.</param>
		public TermsAndConditionsDialogService(
			IDispatcherWrapper dispatcherWrapper,
			IDialogService dialogService)
		{
			this.dispatcherWrapper = dispatcherWrapper;
			this.dialogService = dialogService;
			this.lockObj = new object();
		}

		/// <summary>Opens dialog window.</summary>
		public void Launch()
		{
			lock (this.lockObj)
			{
				if (this.isDialogOpen)
				{
					return;
				}

				this.isDialogOpen = true;

				var termsWordmarkMdFilePath =
					Path.Combine(
						AppDomain.CurrentDomain.BaseDirectory, "Content", "TermsAndConditionsWordmark.md");
				var termsMpWithWordmarkHtmlFilePath =
					Path.Combine(
						AppDomain.CurrentDomain.BaseDirectory, "Content", "TermsAndConditionsWordmark.html");

				// Only checked in debug builds; in release builds a missing file throws from
				// ReadAllText.
				Debug.Assert(File.Exists(termsWordmarkMdFilePath));
				Debug.Assert(File.Exists(termsMpWithWordmarkHtmlFilePath));

				var termsWordmarkMd = File.ReadAllText(termsWordmarkMdFilePath);
				var termsMpWithWordmarkHtml = File.ReadAllText(termsMpWithWordmarkHtmlFilePath);

				var markdown = new HeyRed.MarkdownSharp.Markdown();
				var termsWordmarkInHtml = markdown.Transform(termsWordmarkMd);

				// The HTML template must contain the literal "#{Content}#" marker; without it the
				// Markdown is not inserted.
				var newHtml = termsMpWithWordmarkHtml.Replace("#{Content}#", termsWordmarkInHtml);

				// The window is created through the dispatcher while the lock is still held, so it
				// is bound to the UI thread.
				this.dispatcherWrapper.Run(
					() => { this.OpenDialogWindow(newHtml); });
			}
		}

		/// <summary>Opens the dialog window.</summary>
		/// <param name="html">The HTML.</param>
		private void OpenDialogWindow(string html)
		{
			this.viewModel = new TermsAndConditionsViewModel(this.dialogService);
			this.hostWindow = new TermsAndConditionsWindow(html)
			{
				DataContext = this.viewModel
			};

			this.viewModel.CloseWindowEventHandler += this.hostWindow.CloseWindow;

			this.hostWindow.Show();
			// Subscribed after Show; a window closed during Show would never reset isDialogOpen.
			this.hostWindow.Closed += this.HostWindow_Closed;
		}

		/// <summary>Hosts the window closed.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event handler (unused).</param>
		private void HostWindow_Closed(object sender, EventArgs e)
		{
			lock (this.lockObj)
			{
				if (this.hostWindow != null)
				{
					this.hostWindow.Closed -= this.HostWindow_Closed;
				}

				// viewModel is read after the unsubscribe and before the fields are cleared, so
				// the acceptance result is still available here.
				if (this.viewModel.IsAccepted)
				{
					this.OnUserAcceptedTheTerms?.Invoke(this, EventArgs.Empty);
				}

				this.hostWindow = null;
				this.viewModel = null;
				this.isDialogOpen = false;
			}
		}
	}
}
