/*
 * Observable holder for the current notification message and the last failed key, written by
 * NotificationManager. Message raises PropertyChanged only when the value differs by ==; FailedKey
 * raises it on every set, even for an equal value.
 */
using GalaSoft.MvvmLight;

namespace Lornetec.CompareTool.Notifications
{
    public class NotificationState : ObservableObject
    {
        private AppNotificationMessage message;
        private string failedKey;

        public AppNotificationMessage Message
        {
            get => message;
            set
            {
                if (message == value) return;
                message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public string FailedKey
        {
            get => failedKey;
            set
            {
                failedKey = value;
                RaisePropertyChanged(nameof(FailedKey));
            }
        }
    }
}
