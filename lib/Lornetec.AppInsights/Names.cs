namespace Lornetec.AppInsights
{
    /// <summary>
    /// Names of the windows that usage events refer to.
    /// </summary>
    public enum CompareUiWindowName
    {
        CompareFilePickerView
    }

    /// <summary>
    /// Names of the views that usage events report as shown.
    /// </summary>
    public enum StatisticsEventName
    {
        ComparisonView
    }
}
