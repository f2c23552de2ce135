using System.Linq;
using Lornetec.Utilities.Core.Extensions;
using Lornetec.Utilities.Documents;
using Office;

namespace Lornetec.CompareRunner
{
    /// <summary>
    /// Opens two Office documents of one kind in Office to compare them there.
    /// </summary>
    public class OfficeLauncher
    {
        private readonly IOfficeLauncherCore _officeLauncherCore;

        public OfficeLauncher(IOfficeLauncherCore officeLauncherCore)
        {
            _officeLauncherCore = officeLauncherCore;
        }

        /// <summary>
        /// Throws CompareException when the files cannot be compared in Office or Office fails.
        /// </summary>
        public void LaunchOfficeCompare(string leftFilePath, string rightFilePath)
        {
            if (!LauncherRules.CanCompareWithOffice(leftFilePath, rightFilePath))
            {
                throw new CompareException("Only two Word, two Excel or two PowerPoint files can be compared in Office.");
            }

            try
            {
                _officeLauncherCore.LaunchCompare(leftFilePath, rightFilePath);
            }
            catch (OfficeException e)
            {
                throw new CompareException($"The documents could not be opened in Office. {e.Message}");
            }
        }
    }

    public interface IOfficeLauncherCore
    {
        void LaunchCompare(string leftFilePath, string rightFilePath);
    }

    /// <summary>
    /// Hands the compare to the office suite.
    /// </summary>
    public class OfficeLauncherCore : IOfficeLauncherCore
    {
        public void LaunchCompare(string leftFilePath, string rightFilePath)
        {
            OfficeApplication.OpenSideBySide(leftFilePath, rightFilePath);
        }
    }

    public static class LauncherRules
    {
        /// <summary>
        /// True for two Word, two Excel or two PowerPoint files.
        /// </summary>
        public static bool CanCompareWithOffice(string leftFilePath, string rightFilePath)
        {
            return FileExtensions.OfficeKinds.Any(kind => kind.Contains(leftFilePath.GetExtension()) && kind.Contains(rightFilePath.GetExtension()));
        }
    }
}
