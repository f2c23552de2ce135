/*
 * Reports the release channel through a swappable static delegate. By default it reads the Channel
 * app setting, or an empty string when that is absent, and a replacement lasts process-wide until
 * reverted.
 */
using System;
using System.Configuration;

namespace Lornetec.CompareTool
{
	public class ReleaseChannelProvider
	{
		public static string Current => _getCurrentChannel.Invoke();

		public static void ReplaceCurrentLogic(Func<string> newLogic)
		{
			_getCurrentChannel = newLogic;
		}

		public static void RevertToDefaultLogic()
		{
			_getCurrentChannel = DefaultFromSettings;
		}

		private static readonly Func<string> DefaultFromSettings = () => ConfigurationManager.AppSettings["Channel"] ?? string.Empty;

		private static Func<string> _getCurrentChannel = DefaultFromSettings;
	}
}
