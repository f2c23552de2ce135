namespace Lornetec.CompareTool.Activation
{
    public static class NotificationHelper
    {
        /// <summary>
        /// Shown in the locked key box in place of a key that failed to activate.
        /// </summary>
        public const string ExpiredKeyPlaceholder = "*****-*****-*****-*****-*****";
    }
}
