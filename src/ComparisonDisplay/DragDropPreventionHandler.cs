/*
 * Refuses every drag that enters the embedded browser, and logs a warning whenever the page
 * reports changed draggable regions.
 */
using CefSharp;
using CefSharp.WinForms;
using log4net;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    /// <summary>
    /// This handler prevents CEF from dragging the empty HTML.
    /// Cf. https://stackoverflow.com/questions/37177618/chromium-embedded-framework-prevent-drag-n-drop
    /// </summary>
    public class DragDropPreventionHandler : IDragHandler
    {
        private static readonly ILog LOG = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        bool IDragHandler.OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, CefSharp.Enums.DragOperationsMask mask)
        {
            // The drag data is not used further, so it is disposed here. Returning true tells CEF
            // to cancel the drag.
            dragData.Dispose();
            return true;
        }

        public void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, System.Collections.Generic.IList<DraggableRegion> regions)
        {
            LOG.Warn("The draggable regions were changed");
        }
    }
}
