/*
 * Shows tray balloon notifications and keeps the current activation message in the shared
 * NotificationState. Init must run first: it takes the TaskbarIcon from the provider and binds it
 * to the notify icon view model. Until then IsMessageValid rejects every message, so balloons and
 * state updates are dropped silently. Each balloon attaches a click handler that runs a caller
 * action (by default launching the main UI) and a closed handler. The validator's ActivateChanged
 * event raises a success balloon for non-silent activations, and Dispose unsubscribes from it and
 * disposes the icon.
 */
using System;
using System.Reflection;
using System.Windows;
using Lornetec.Licensing;
using Hardcodet.Wpf.TaskbarNotification;
using log4net;

namespace Lornetec.CompareTool.Notifications
{
    public class NotificationManager : INotificationManager, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly MainUiLauncher launcher;
        private readonly NotificationState notificationState;
        private readonly NotifyIconViewModel notifyIconViewModel;
        private readonly Validator validator;
        private readonly TaskBarIconProvider taskBarIconProvider;
        private TaskbarIcon icon;
        /// <summary>
        /// The two handlers are kept in fields so that the same delegate instances can later be
        /// removed from the icon.
        /// </summary>
        private RoutedEventHandler iconRemovalHandler;
        private RoutedEventHandler iconClickHandler;

        public NotificationManager(
            NotificationState notificationState,
            NotifyIconViewModel notifyIconViewModel,
            Validator validator,
            MainUiLauncher mainUiLauncher,
            TaskBarIconProvider taskBarIconProvider)
        {
            this.notificationState = notificationState;
            this.notifyIconViewModel = notifyIconViewModel;
            this.validator = validator;
            this.launcher = mainUiLauncher;
            this.taskBarIconProvider = taskBarIconProvider;
            
            // Subscribed before Init, so an activation reported before Init reaches
            // ShowBalloonMessage but is discarded because the icon is still null.
            this.validator.ActivateChanged += ActivationSucceeded;
        }

        public void Init()
        {
            Log.Debug("Initializing the NotificationManager");
            icon = taskBarIconProvider.TaskbarIcon;
            icon.DataContext = notifyIconViewModel;
        }

        public void SetFailedKey(string key)
        {
            // Stored as given, with no validation.
            notificationState.FailedKey = key;
        }

        public void TriggerActivationNotificationChange(string content, string title, NotificationType notificationType)
        {
            var message = new AppNotificationMessage(notificationType, content, title);
            // A blank message, or any call before Init, is discarded and leaves the previous
            // Message in place.
            if (!IsMessageValid(message)) return;
            notificationState.Message = message;
        }

        public void CleanupState()
        {
            notificationState.Message = null;
        }

        public void ShowBalloonMessage(string message, string title, NotificationType notificationType)
        {
            // The default click action launches the main UI through the launcher.
            ShowBalloonMessageWithCustomAction(message, title, notificationType, () => launcher.Launch());
        }

        public void ShowBalloonMessageWithCustomAction(string message, string title, NotificationType notificationType, Action customFunction)
        {
            var m = new AppNotificationMessage(notificationType, message, title);
            addBalloonTip(m,customFunction);
        }

        private void addBalloonTip(AppNotificationMessage m, Action e)
        {
            if (!IsMessageValid(m)) return;
            var icon1 = GetBalloonIcon(m);

            // A new balloon replaces one still shown, so that one's handlers go first.
            RemoveIconClosedEvent();

            // Closing the balloon detaches both handlers, so stale actions never run on a later
            // balloon.
            this.iconRemovalHandler = (sender, args) => RemoveIconClosedEvent();
            this.icon.TrayBalloonTipClosed += this.iconRemovalHandler;

            // A click runs the caller's action and then detaches both handlers; if the action
            // throws, the detach step is skipped.
            this.iconClickHandler = (sender, args) => addIconRemovalEventHandler(e);
            this.icon.TrayBalloonTipClicked += this.iconClickHandler;
            
            this.icon.ShowBalloonTip(m.Title, m.Message, icon1);

            Log.Debug("Balloon Message launched");
        }

        private void addIconRemovalEventHandler(Action action)
        {
            action.Invoke();
            RemoveIconClosedEvent();
        }

        private void RemoveIconClosedEvent()
        {
            this.icon.TrayBalloonTipClosed -= this.iconRemovalHandler;
            this.icon.TrayBalloonTipClicked -= this.iconClickHandler;
        }


        /// <summary>
        /// Any NotificationType other than Info, Warning or Error maps to BalloonIcon.None.
        /// </summary>
        private BalloonIcon GetBalloonIcon(AppNotificationMessage message)
        {
            switch (message.Type)
            {
                case NotificationType.Info:
                    return BalloonIcon.Info;
                case NotificationType.Warning:
                    return BalloonIcon.Warning;
                case NotificationType.Error:
                    return BalloonIcon.Error;
                default:
                    return BalloonIcon.None;
            }
        }

        /// <summary>
        /// A message is valid only when the icon exists and the message text is not null, empty or
        /// whitespace.
        /// </summary>
        private bool IsMessageValid(AppNotificationMessage message)
        {
            return icon != null &&
                   !string.IsNullOrWhiteSpace(message?.Message);
        }

        private void ActivationSucceeded(object sender, ActivationDetailsArgs e)
        {
            
            Log.Debug("Activation attempt registered");
            // Null arguments and inactive results are ignored; silent activations succeed without
            // a balloon.
            if (e == null) return;
            if (!e.IsActive) return;

            if (!e.IsSilent) ShowBalloonMessage("Your key was successfully activated", "Key Activated!", NotificationType.Info);
        }

        public void Dispose()
        {
            if (validator != null)
            {
                validator.ActivateChanged -= ActivationSucceeded;
            }

            icon?.Dispose();
        }
    }
}
