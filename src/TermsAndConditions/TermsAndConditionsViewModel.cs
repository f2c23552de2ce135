namespace Lornetec.CompareTool.TermsAndConditions
{
	using System;
	using System.Windows.Input;

	using CompareTool.CustomControls;

	using Utilities.Windows;

	using WPF;

	/// <summary>The view model class for terms and conditions window.</summary>
	public class TermsAndConditionsViewModel : LornetecViewModelBase
	{
		/// <summary>The dialog service.</summary>
		private readonly IDialogService dialogService;

		/// <summary>The AcceptButtonEnabled.</summary>
		private bool _acceptButtonEnabled;

		/// <summary>The is accepted.</summary>
		private bool isAccepted;

		/// <summary>The decline command.</summary>
		private readonly ICommand declineCommand;

		/// <summary>The close window event handler.</summary>
		public EventHandler CloseWindowEventHandler;

		/// <summary>Gets a value indicating whether this instance is accepted.</summary>
		public bool IsAccepted => this.isAccepted;

		/// <summary>Gets the decline command.</summary>
		public ICommand DeclineCommand => this.declineCommand;

		/// <summary>Initializes a new instance of the <see cref="TermsAndConditionsViewModel" /> class.</summary>
		public TermsAndConditionsViewModel(IDialogService dialogService)
		{
			this.dialogService = dialogService;
			// Accept starts disabled; nothing in this class enables it.
			this.AcceptButtonEnabled = false;

			// Declining is one shared instance, while AcceptCommand builds a new command on each
			// get.
			this.declineCommand = new SafeCommand(this.Decline);
		}

		/// <summary>Gets or sets a value indicating whether Accept Button is enabled.</summary>
		public bool AcceptButtonEnabled
		{
			get => this._acceptButtonEnabled;

			set
			{
				this._acceptButtonEnabled = value;
				this.RaisePropertyChanged(() => this.AcceptButtonEnabled);
			}
		}

		/// <summary>Gets the accept command.</summary>
		public SafeCommand AcceptCommand => new SafeCommand(this.AcceptTerms);

		/// <summary>Closes this window.</summary>
		private void Close()
		{
			// Throws if the host has not attached a close handler.
			this.CloseWindowEventHandler(this, EventArgs.Empty);
		}

		/// <summary>Declines user and closes application afterwards.</summary>
		private void Decline()
		{
			var isReject = this.dialogService.AskYesNoQuestion(
				"This initial release is for testing purposes only and is not to be considered a final product." + Environment.NewLine + @"Are you sure you want to reject the test and exit the application?",
				this.GetType());
			// On "no" the dialog stays open; declining itself never sets IsAccepted.
			if (isReject)
			{
				this.Close();
			}
		}

		/// <summary>Accepts the terms.</summary>
		private void AcceptTerms()
		{
			// Persisted before closing so that the accepted state survives even if the Closed
			// handling fails.
			Settings.TcHasBeenAccepted.Value = true;

			this.isAccepted = true;

			this.Close();
		}
	}
}
