/*
 * Decides whether two files should be compared in Office. Both must be Excel workbooks, and the
 * persisted license's validated name must contain the configured license name.
 */
using Lornetec.Licensing;
using Lornetec.Utilities.Core.Extensions;

namespace Lornetec.CompareTool.CompareSelector
{
    public class OfficeUtils
    {
        private readonly LegacyActivationStore outdatedLicenseActivationStore;
        private readonly IExcelComparisonLicenseNameProvider excelComparisonLicenseNameProvider;

        public OfficeUtils(LegacyActivationStore activationStore, IExcelComparisonLicenseNameProvider excelComparisonLicenseNameProvider)
        {
            this.outdatedLicenseActivationStore = activationStore;
            this.excelComparisonLicenseNameProvider = excelComparisonLicenseNameProvider;
        }

        public bool ShouldCompareInOffice(string filePathLeft, string filePathRight)
        {
            var isExcelFileA = filePathLeft.IsExcelWorkbook();
            var isExcelFileB = filePathRight.IsExcelWorkbook();
            // The && short-circuits, so the license store is read only when both files are
            // workbooks.
            return isExcelFileA && isExcelFileB && IsLicenseValidForExcelEditions();
        }

        /// <summary>
        /// Example: configured name "Pro" and validated name "Compare Pro Edition" give true; the
        /// match is a case-sensitive substring test. A null or blank configured name, as from
        /// ExcelComparisonLicenseNameProvider, always gives false.
        /// </summary>
        private bool IsLicenseValidForExcelEditions()
        {
            if (string.IsNullOrWhiteSpace(excelComparisonLicenseNameProvider?.Value) || this.outdatedLicenseActivationStore == null)
                return false;

            var licenseData = this.outdatedLicenseActivationStore.GetPersisted();

            return licenseData != null
                && !string.IsNullOrWhiteSpace(licenseData.ValidatedName)
                && licenseData.ValidatedName.Contains(excelComparisonLicenseNameProvider.Value);
        }
    }
}
