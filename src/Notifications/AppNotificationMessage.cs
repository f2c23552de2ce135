/*
 * Holds one notification's type, text and title as read-only values that are fixed at
 * construction.
 */
namespace Lornetec.CompareTool.Notifications
{
    public class AppNotificationMessage
    {
        private readonly NotificationType type;
        private readonly string message;
        private readonly string title;

        public AppNotificationMessage(NotificationType type, string message, string title)
        {
            this.type = type;
            this.message = message;
            // A null, empty or whitespace-only title is replaced by Localization.AppName, but the
            // message is stored as given, even when it is null.
            if (string.IsNullOrWhiteSpace(title))
                this.title = Localization.AppName;
            else
                this.title = title;
        }

        public NotificationType Type => this.type;

        public string Message => this.message;

        public string Title => this.title;
    }
}
