/*
 * View model for the activation wizard window. Its constructor makes the shared wizard settings
 * resolve step views through the IoC container, and its close command clears the notification
 * manager's failed key before raising CloseWindowEventHandler.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Lornetec.CompareTool.MvvmWizard.Classes;
using Lornetec.CompareTool.Notifications;
using Lornetec.Utilities.Core.Ioc;
using Lornetec.WPF;

namespace Lornetec.CompareTool.Activation
{
	public class ActivationWizardWindowViewModel
	{
		public delegate ActivationWizardWindowViewModel Factory();

		public EventHandler CloseWindowEventHandler;
		private readonly INotificationManager _notificationManager;
		private readonly SafeCommand _closeCommand;
		public SafeCommand CloseCommand => _closeCommand;

		public ActivationWizardWindowViewModel(Lornetec.CompareTool.Notifications.INotificationManager notificationManager)
		{
			_notificationManager = notificationManager;
			WizardSettings.Instance.ViewResolver = (Func<Type, object>) (type => IocContainer.Instance.Get(type));
			_closeCommand = new SafeCommand(Close);
		}

		private void Close()
		{
			_notificationManager.SetFailedKey(null);
			// Invoke is called without a null check, so a handler must be attached before
			// CloseCommand runs.
			CloseWindowEventHandler.Invoke(this, EventArgs.Empty);
		}
	}
}
