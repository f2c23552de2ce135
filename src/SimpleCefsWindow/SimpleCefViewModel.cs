namespace Lornetec.CompareTool.SimpleCefsWindow
{
	using System;

	using CompareTool.CustomControls;

	using WPF;

	/// <summary>ViewModel for WPF window with <c>WindowsFormsHost</c>  .</summary>
	public class SimpleCefViewModel : LornetecViewModelBase
	{
		/// <summary>
		/// Stays false on Cancel or when the window is closed directly, so only Accept yields true.
		/// </summary>
		private bool _isAccepted;

		/// <summary>The close window event handler.</summary>
		public EventHandler CloseWindowEventHandler;

		/// <summary>Initializes a new instance of the <see cref="SimpleCefViewModel" /> class.</summary>
		public SimpleCefViewModel()
		{
		}

		/// <summary>Gets the accept command.</summary>
		public SafeCommand AcceptCommand => new SafeCommand(this.Accept);

		/// <summary>Gets the cancel command.</summary>
		public SafeCommand CancelCommand => new SafeCommand(this.Close);

		/// <summary>Gets a value indicating whether this instance is accepted.</summary>
		public bool IsAccepted => this._isAccepted;

		/// <summary>Closes this window.</summary>
		private void Close()
		{
			// Throws if CloseWindowEventHandler has no subscriber; CefDialogService attaches one
			// before showing.
			this.CloseWindowEventHandler(this, EventArgs.Empty);
		}

		/// <summary>Accepts the dialog.</summary>
		private void Accept()
		{
			// Set before closing so that the caller of ShowDialog reads true.
			this._isAccepted = true;
			this.Close();
		}
	}
}
