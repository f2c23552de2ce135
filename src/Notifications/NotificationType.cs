/*
 * Severity levels Info, Warning and Error with explicit values 0, 1 and 2.
 */
namespace Lornetec.CompareTool.Notifications
{
    public enum NotificationType
    {
        Info = 0,
        Warning = 1,
        Error = 2,
    }
}
