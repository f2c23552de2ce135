/*
 * Pairs an item count with an array of FileDescriptor entries in sequential Unicode layout.
 */
using System.Runtime.InteropServices;

namespace ElraVan.Interop.FileGroup
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct FileGroupDescriptor
    {
        public uint ItemCount;

        public ElraVan.Interop.FileEntries.FileDescriptor[] Descriptors;
    }
}
