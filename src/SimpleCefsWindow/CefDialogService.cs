namespace Lornetec.CompareTool.SimpleCefsWindow
{
	/// <summary>Provides dialog service for opening html window in a dialog window.</summary>
	public class CefDialogService : ICefDialogService
	{
		/// <summary>Launches the HTML dialog.</summary>
		/// <param name="html">The HTML.</param>
		/// <returns>Returns true if user accepted dialog window.</returns>
		public bool LaunchHtml(string html)
		{
			var viewModel = new SimpleCefViewModel();
			var dialogWindow = new SimpleCefWindow(html, true) { DataContext = viewModel };
			viewModel.CloseWindowEventHandler += dialogWindow.CloseWindow;

			// ShowDialog blocks until CloseWindow runs, so IsAccepted is final when it is read
			// below.
			dialogWindow.ShowDialog();

			return viewModel.IsAccepted;
		}

		/// <summary>Launches the URL dialog.</summary>
		/// <param name="url">The URL.</param>
		/// <returns>Returns true if user accepted dialog window.</returns>
		public bool LaunchUrl(string url)
		{
			var viewModel = new SimpleCefViewModel();
			// false tells the window to treat the string as a URL; LaunchHtml passes true for raw
			// HTML.
			var dialogWindow = new SimpleCefWindow(url, false) { DataContext = viewModel };
			viewModel.CloseWindowEventHandler += dialogWindow.CloseWindow;

			dialogWindow.ShowDialog();

			return viewModel.IsAccepted;
		}
	}
}
