using CefSharp;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    /// <summary>
    /// Stops the page's right-click menu from appearing: the menu model is emptied before display
    /// and no custom menu is run.
    /// </summary>
    public class BrowserFormCustomMenuHandler : IContextMenuHandler
    {
        public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            //We're cowboy'ing CEF into submission because, right now, the CEF owners have not
            //provided any nice mechanism for suppressing the context menu ("right click") on a web page...
            model.Clear();
        }

        /// <summary>
        /// No menu items remain, so no command is handled here.
        /// </summary>
        public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            //N/A because we've slapped down all of the context menu
            return false;
        }

        public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            //N/A because we've slapped down all of the context menu
            return;
        }

        /// <summary>
        /// Returning false leaves display to CEF's default handling, which has nothing to show
        /// because the model was cleared.
        /// </summary>
        public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            //N/A because we've slapped down all of the context menu
            return false;
        }
    }
}
