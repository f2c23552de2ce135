/*
 * Sequential Unicode layout of one file's description for interop: flags, a class id, a size and a
 * point, attributes, three FILETIME stamps, the file size split into high and low 32-bit halves
 * (high 1 with low 0 means 4,294,967,296 bytes), and the name in a fixed 260-character inline
 * buffer.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ElraVan.Interop.FileEntries
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct FileDescriptor
    {
        public heDLJlsiLGES7vK8Jn.uiGVhogt7iLj99Zujh Flags;
        public Guid Clsid;
        public Size Sizel;
        public Point Pointl;
        public uint FileAttributes;
        public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime;
        public uint FileSizeHigh;
        public uint FileSizeLow;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string FileName;
    }
}
