using System.Runtime.InteropServices;

namespace Lornetec.CompareTool.CompareSelector
{
    /// <summary>
    /// Start of the CF_OFFICE_METAFILE block of an Excel bookmark drag: the number of icons.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ENHMETAHEADER3
    {
        public uint nIcons;
    }

    /// <summary>
    /// The text after the icon count: the name of the bookmarked file, at most MAX_PATH characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct ENHMETAHEADER3EXT1
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string wszAuthor;
    }
}
