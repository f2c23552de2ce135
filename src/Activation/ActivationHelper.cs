/*
 * Opens a web page with an https prefix added when missing, and falls back to Internet Explorer if
 * a direct start fails.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Lornetec.CompareTool.Activation
{
    public static class ActivationHelper
    {
        public static void OpenOrderWebpage(string url)
        {   
            try
            {
                // Every failure, including a null url, is swallowed, so this method does not throw
                // to its caller.
                OpenBrowser(AugmentWithProtocol(url));
            }
            catch
            {
                // Nothing
            }
        }

        private static void OpenBrowser(string url)
        {
            try
            {
                // A Win32Exception from starting the url directly triggers the IExplore.exe
                // fallback.
                Process.Start(url);   
            }
            catch (Win32Exception)
            {
                //otherwise just open window
                Process.Start("IExplore.exe", url);
            }
        }

        private static string AugmentWithProtocol(string url)
        {
            string protocol = "https://";
            if (url.StartsWith(protocol))
                return url;

            return protocol + url;
        }
    }
}
