namespace ElraVan.Interop.FileEntries.heDLJlsiLGES7vK8Jn
{
    /// <summary>
    /// The FILEDESCRIPTOR flags field: a 4-byte value, as the native layout needs.
    /// </summary>
    internal enum uiGVhogt7iLj99Zujh : uint
    {
    }
}
