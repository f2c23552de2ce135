namespace Lornetec.ExceptionHandling
{
    /// <summary>
    /// Describes the machine, the runtime and the product for error and usage reports.
    /// </summary>
    public interface ISystemInfoProvider
    {
        /// <summary>
        /// One "label = value" line per row of GetSystemInformationPropertyList.
        /// </summary>
        string SystemInformation { get; }

        /// <summary>
        /// Rows of [label, value].
        /// </summary>
        string[,] GetSystemInformationPropertyList();
    }
}
