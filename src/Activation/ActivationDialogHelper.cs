namespace Lornetec.CompareTool.Activation
{
    public static class ActivationDialogHelper
    {
        /// <summary>
        /// Key of the ActivationDetails entry that the wizard steps share.
        /// </summary>
        public const string ActivationDetailsKey = "ActivationDetails";
    }
}
