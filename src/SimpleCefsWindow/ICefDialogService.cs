/*
 * Launches content from HTML text or from a URL, each call returning a bool.
 */
namespace Lornetec.CompareTool.SimpleCefsWindow
{
    public interface ICefDialogService
    {
        bool LaunchHtml(string html);
        bool LaunchUrl(string url);
    }
}
