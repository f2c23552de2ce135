/*
 * Exposes one read-only string through its Value property.
 */
namespace Lornetec.CompareTool.CompareSelector
{
    public interface IExcelComparisonLicenseNameProvider
    {
        string Value { get; }
    }
}
