namespace Lornetec.CompareTool.Updater
{
	using System;

	/// <summary>Window with a progress bar for binary update.</summary>
	public partial class UpdateProgressWindow
	{
		/// <summary>Initializes a new instance of the <see cref="UpdateProgressWindow" /> class.</summary>
		public UpdateProgressWindow()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Matches the EventHandler signature so it can be attached to the view model's
		/// CloseWindowEventHandler.
		/// </summary>
		public void CloseWindow(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
