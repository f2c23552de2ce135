/*
 * Declares a single Launch method with no arguments and no result.
 */
namespace Lornetec.CompareTool.CompareSelector
{
    public interface ICompareSelectorLauncher
    {
        void Launch();
    }
}
