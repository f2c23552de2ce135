using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Lornetec.Utilities.Documents
{
    /// <summary>
    /// Kept apart from IDocument so that documents load where WPF is absent.
    /// </summary>
    public static class DocumentExtensions
    {
        /// <summary>
        /// The shell icon of the document's file, or null when it cannot be had.
        /// </summary>
        public static ImageSource LargeIcon(this IDocument document)
        {
            try
            {
                using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(document.FileLocation))
                {
                    if (icon == null)
                    {
                        return null;
                    }

                    var source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    source.Freeze();
                    return source;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
