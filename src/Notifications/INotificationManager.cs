/*
 * Declares calls that show balloon messages, optionally running a supplied Action, record a failed
 * key, signal activation changes, and initialize, reset and dispose the manager.
 */
using System;

namespace Lornetec.CompareTool.Notifications
{
    public interface INotificationManager
    {
        void ShowBalloonMessage(string message, string title, NotificationType notificationType);
        void ShowBalloonMessageWithCustomAction(string message, string title, NotificationType notificationType,
            Action customFunction);
        void SetFailedKey(string key);
        void TriggerActivationNotificationChange(string content, string title,
            NotificationType notificationType);
        void CleanupState();
        void Init();
        void Dispose();
    }
}
