using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Lornetec.Utilities.Core
{
    public static class Utils
    {
        /// <summary>
        /// The application's temp folder, emptied at start by TmpDirCleaner.
        /// </summary>
        public static string TempDirectory => Path.Combine(Path.GetTempPath(), "Lornetec", "CompareTool");

        /// <summary>
        /// A path with the given file name in a fresh sub-folder of TempDirectory, so names never clash.
        /// </summary>
        public static string GetTempFilePath(string fileName)
        {
            var folder = Path.Combine(TempDirectory, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }

        public static string WriteBytesToTempFile(string fileName, byte[] bytes)
        {
            var path = GetTempFilePath(fileName);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// Lets native libraries load from the x86 or x64 folder beside the executable.
        /// </summary>
        public static void AddNativeLibrariesToSearchPath()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Environment.Is64BitProcess ? "x64" : "x86");
            SetDllDirectory(folder);
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetDllDirectory(string path);
    }
}
