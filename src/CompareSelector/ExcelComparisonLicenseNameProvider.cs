namespace Lornetec.CompareTool.CompareSelector
{

    /// <summary>
    /// Amended to allow the Excel compare to be enabled based on the expected full license name
    /// </summary>
    public class ExcelComparisonLicenseNameProvider : IExcelComparisonLicenseNameProvider
    {
        /// <summary>
        /// While this is null, the Excel licence check always fails and spreadsheets are never
        /// compared in Office.
        /// </summary>
        public string Value => null; // Set this to a relevant license name to restrict support to a particular named license
    }
}
