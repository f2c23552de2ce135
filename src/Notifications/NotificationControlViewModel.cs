/*
 * Mirrors the shared NotificationState into the bindable Title, Message, Type and Visibility
 * properties of the notification control. The constructor copies any message already present, then
 * subscribes to the state's PropertyChanged, so later Message changes flow through ChangeState.
 * The hide command only collapses this view and leaves the state's message in place. Each setter
 * raises a change notification even when the value is unchanged.
 */
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight;
using Autofac;
using Lornetec.Utilities.Core.Ioc;
using Lornetec.WPF;


namespace Lornetec.CompareTool.Notifications
{
    public class NotificationControlViewModel : ViewModelBase
    {
        private readonly NotificationState notificationState;
        private string message;
        private Visibility visibility = Visibility.Collapsed;
        private string title;
        private NotificationType type;
        private readonly SafeCommand hideButtonClick;

        public NotificationControlViewModel(NotificationState notificationState)
        {
            this.notificationState = notificationState;
            this.hideButtonClick =new SafeCommand(HideButtonClickHandler);

            // At construction a message is shown only if it exists and its text is not blank, so a
            // message with empty or whitespace text leaves the control collapsed.
            if (this.notificationState.Message != null && !string.IsNullOrWhiteSpace(this.notificationState.Message.Message))
            {
                this.Visibility = Visibility.Visible;
                this.Title = this.notificationState.Message.Title;
                this.Message = this.notificationState.Message.Message;
                this.Type = this.notificationState.Message.Type;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }

            // The handler is attached after the initial copy, so the constructor supplies the
            // first values and each later change arrives through ChangeState.
            this.notificationState.PropertyChanged += this.NotificationStateOnPropertyChanged;
        }

        public string Title
        {
            get => this.title;
            set
            {
                this.title = value;
                // MVVM Light fills in the caller's member name, so this raises the notification
                // for Title.
                this.RaisePropertyChanged();
            }
        }

        public string Message
        {
            get => this.message;
            set
            {
                this.message = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility Visibility
        {
            get => this.visibility;
            set
            {
                this.visibility = value;
                this.RaisePropertyChanged();
            }
        }

        public NotificationType Type
        {
            get => this.type;
            set
            {
                this.type = value;
                this.RaisePropertyChanged();
            }
        }

        public SafeCommand HideButtonClick =>this.hideButtonClick;

        private void HideButtonClickHandler()
        {
            // This hides the control locally only; because the state's Message is not cleared, the
            // next Message change makes the control visible again.
            this.Visibility = Visibility.Collapsed;
        }

        private void ChangeState(PropertyChangedEventArgs args)
        {
            // Changes to other state properties are ignored.
            if (args.PropertyName == nameof(this.notificationState.Message))
            {
                // Unlike the constructor, this shows any non-null message, even one with blank
                // text. A null message collapses the control but keeps the previous Title, Message
                // and Type values.
                if (this.notificationState?.Message != null)
                {
                    this.Visibility = Visibility.Visible;
                    this.Message = this.notificationState.Message.Message;
                    this.Title = this.notificationState.Message.Title;
                    this.Type = this.notificationState.Message.Type;
                }
                else
                {
                    this.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void NotificationStateOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.ChangeState(e);
        }
    }
}
