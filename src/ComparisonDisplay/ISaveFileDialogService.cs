/*
 * Returns a save path after asking with a window title, an initial file name and an extension to
 * force.
 */
namespace Lornetec.CompareTool.ComparisonDisplay
{
    public interface ISaveFileDialogService
    {
        string GetPathFromDialog(string windowTitle, string initialFilename, string forceExtension);
    }
}
