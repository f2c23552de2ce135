/*
 * Locates CefSharp's browser subprocess and its assemblies in an x64 or x86 Cef folder under the
 * application base, unless a replacement path function is set.
 */
using System;
using System.IO;
using System.Reflection;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    public static class SubprocessPathResolver
    {
        private static Func<string> overwrite;

        public static Func<string> Overwrite
        {
            get => overwrite;
            set => overwrite = value;
        }

        public static string SubprocessPath
        {
            get
            {
                // A set Overwrite wins and its result is used as is. ResolveCefBinaries then
                // searches next to that path.
                if (Overwrite != null)
                {
                    return Overwrite();
                }

                return Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase,
                    Environment.Is64BitProcess ? @"Cef\x64" : @"Cef\x86", "CefSharp.BrowserSubprocess.exe");
            }
        }

        public static Assembly ResolveCefBinaries(object sender, ResolveEventArgs args)
        {
            if (args.Name.StartsWith("CefSharp"))
            {
                // From a name like CefSharp.Core, Version=…, only the part before the first comma
                // is kept, giving CefSharp.Core.dll. Returning null leaves resolution to other
                // handlers.
                var assemblyName = args.Name.Split(new[] { ',' }, 2)[0] + ".dll";
                var cefAssemblyPath = Path.Combine(Path.GetDirectoryName(SubprocessPath), assemblyName);
                if (File.Exists(cefAssemblyPath))
                {
                    return Assembly.LoadFile(cefAssemblyPath);
                }
            }
            return null;
        }
    }
}
