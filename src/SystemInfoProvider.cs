/*
 * Gathers a diagnostic snapshot of the process, the operating system, memory, environment
 * variables, the installed .NET Framework and application settings as label/value pairs, and
 * renders them as aligned text. GetSystemInformationPropertyList builds the pairs, and
 * CreateSystemInformation formats them. SystemInformation computes that text on first read and
 * keeps it for the object's lifetime. GetDotNetVersion probes the registry using the table filled
 * in the constructor, and GetRegistryKeyOfFramework labels which registry view answered.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Lornetec.CompareTool.SettingsWindow;
using Lornetec.ExceptionHandling;
using Lornetec.Licensing;
using Lornetec.Utilities;
using Lornetec.Utilities.Core.Diagnostics;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;

#endregion

namespace Lornetec.CompareTool
{
    public class SystemInfoProvider : ISystemInfoProvider
    {
        private readonly Validator _validator;
        /// <summary>
        /// Null until SystemInformation is first read. After that the cached text is reused, so
        /// later environment or setting changes do not show in it.
        /// </summary>
        private string _systemInfo;
        private readonly Dictionary<string, string> _dotNetVersions;

        public string SystemInformation => _systemInfo ?? (_systemInfo = CreateSystemInformation());

        public SystemInfoProvider(Validator validator)
        {
            _validator = validator;
            // Maps display labels to the registry subkey names that GetDotNetVersion probes. A
            // value may repeat (533325 appears twice) because only keys must be unique, and that
            // value gets special handling in GetDotNetVersion.
            _dotNetVersions = new Dictionary<string, string>
            {
                { ".NET Framework 4.6 (4.6.0)", "393295" },
                { ".NET Framework 4.6.1 (4.6.1)", "394254" },
                { ".NET Framework 4.6.1 (4.6.2)", "394271" },
                { ".NET Framework 4.7 (4.7.0)", "460798" },
                { ".NET Framework 4.7.1 (4.7.1)", "461308" },
                { ".NET Framework 4.7.2 (4.7.2)", "461808" },
                { ".NET Framework 4.8 (4.8.0)", "528040" },
                { ".NET Framework 4.8.1 (4.8.1)", "533320" },
                { ".NET Framework 4.8 (4.8.1)", "533325" },
                { ".NET Framework 4.8.1 (Windows 11)", "533325" },
            };
        }

        public string[,] GetSystemInformationPropertyList()
        {
            var osInfo = Environment.OSVersion;
            var asm = Assembly.GetExecutingAssembly();
            var versionInfo = FileVersionInfo.GetVersionInfo(asm.Location);

            // Both stay "unknown" if ComputerInfo throws, so the report is still built.
            string virtualMem = "unknown";
            string totalMem = "unknown";
            try
            {
                var computerInfo = new ComputerInfo();

                virtualMem = computerInfo.TotalVirtualMemory.ToString();
                totalMem = computerInfo.TotalPhysicalMemory.ToString();
            }
            catch (Exception)
            {
                // ignored
            }

            var dotNetVersion = GetDotNetVersion();

            // Each variable becomes one CRLF-terminated line, with the name padded to 32
            // characters and the value to 64, so this row's value spans many lines. If enumeration
            // throws, the lines appended so far are kept.
            var sb = new StringBuilder();
            try
            {
                foreach (System.Collections.DictionaryEntry de in Environment.GetEnvironmentVariables())
                {
                    sb.AppendFormat("  {0,-32} = {1,-64}\r\n", de.Key, de.Value);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Rows are [label, value]. A value is empty for a 32-bit process or OS, and null when
            // GetDotNetVersion finds no match.
            var ret = new[,]
            {
                { "Process Type", Environment.Is64BitProcess ? "64-Bit" : "" },
                { "OS Platform", osInfo.Platform.ToString() },
                { "OS Service Pack", osInfo.ServicePack },
                { "OS Full Version", osInfo.Version.ToString() },
                { "OS 64-Bit", Environment.Is64BitOperatingSystem ? "64-Bit" : "" },
                { "Environment variables", sb.ToString() },
                { ".NET Full Version", dotNetVersion },
                { "Total virtual memory", virtualMem },
                { "Total physical memory", totalMem },
                { "Product Name", versionInfo.ProductName },
                { "File Version", versionInfo.FileVersion },
                { "Build Version", VersionProvider.Current },
                { "License", _validator.ValidatedName ?? "(none)" },
                { "Debug methods", ExecutionFlags.Instance.RunDebugMethods.ToString() },
                { "Executable path", asm.Location },
                { "Release Channel", ReleaseChannelProvider.Current },
                { "Log Prefix", Settings.LogPrefix.Value },
            };
            return ret;
        }

        private string CreateSystemInformation()
        {
            var infoArray = GetSystemInformationPropertyList();

            // GetUpperBound(0) is the last row index, so adding one gives the row count, e.g. 17
            // for the array built above.
            int numberOfRows = infoArray.GetUpperBound(0) + 1;
            var builder = new StringBuilder();

            for (var row = 0; row < numberOfRows; row++)
            {
                builder.AppendFormat("{0,-24} = {1}\r\n", infoArray[row, 0], infoArray[row, 1]);
            }

            // The user name is appended only when debug methods are enabled.
            if (ExecutionFlags.Instance.RunDebugMethods)
            {
                builder.AppendFormat("{0,-24} = {1}\r\n", "User", Environment.UserName);
            }

            return builder.ToString();
        }

        private string GetDotNetVersion()
        {
            // The first entry in enumeration order whose subkey opens under any of the three paths
            // decides the result. If no entry matches, null is returned.
            foreach (var dotNetVersion in _dotNetVersions)
            {
                const string subKeyV1 = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";
                const string subKeyV2 = @"SOFTWARE\WOW6432Node\Microsoft\NET Framework Setup\NDP\v4\Full\";
                const string subKeyV3 = @"SOFTWARE\Microsoft\Net Framework Setup\NDP\v4\Full\";
                const string subKeySuffix = @"\";
                const string subKeySuffixV3 = @"\";

                // Tries the native path, then the WOW6432Node path, then a differently cased
                // spelling. The first non-null key is used and is disposed at the end of this
                // iteration.
                using var key = Registry.LocalMachine.OpenSubKey(subKeyV1 + dotNetVersion.Value + subKeySuffix)
                          ?? Registry.LocalMachine.OpenSubKey(subKeyV2 + dotNetVersion.Value + subKeySuffix)
                          ?? Registry.LocalMachine.OpenSubKey(subKeyV3 + dotNetVersion.Value + subKeySuffixV3);
                bool suportDotNetFramework462 = key != null;

                if (suportDotNetFramework462)
                {
                    string regKey = GetRegistryKeyOfFramework(key);

                    // Any release other than 533325 returns its label plus the view. For example,
                    // a hit under WOW6432Node on 64-bit Windows for 460798 gives ".NET Framework
                    // 4.7 (4.7.0) (x86".
                    if (suportDotNetFramework462 && dotNetVersion.Value != "533325")
                    {
                        return dotNetVersion.Key + " (" + regKey;
                    }

                    // For 533325 the version comes from the file version of the 64-bit clr.dll,
                    // using the text before the first space. If that file is absent, the loop
                    // moves on to the next entry.
                    if (suportDotNetFramework462 && dotNetVersion.Value == "533325")
                    {
                        string path = @"C:\Windows\Microsoft.NET\Framework64\v4.0.30319\clr.dll";
                        if (File.Exists(path))
                        {
                            var version = new Version(FileVersionInfo.GetVersionInfo(path).FileVersion.Split(' ')[0]);

                            return string.Format(".NET Framework {0}", version) + " (" + regKey;
                        }
                    }
                }
            }
            return null;
        }

        private string GetRegistryKeyOfFramework(RegistryKey key)
        {
            // On 32-bit Windows every key is reported as x86. On 64-bit Windows, only keys whose
            // path contains WOW6432Node (compared case-insensitively through ToUpper) are x86, and
            // all others, including a null key, are 64-Bit.
            if (!Utils.Is64BitWindows())
            {
                return "x86";
            }

            if (key?.Name.ToUpper().Contains("WOW6432NODE") == true)
            {
                return "x86";
            }
            else
            {
                return "64-Bit";
            }
        }
    }
}
