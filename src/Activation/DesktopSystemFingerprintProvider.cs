/*
 * Gives the licensing code a system fingerprint of two strings: the registry machine GUID, then
 * the current Windows user's SID. Any failure is logged and reported, and the result is then an
 * empty array rather than a partial one.
 */
using System;
using System.Reflection;
using System.Security.Principal;
using Lornetec.ExceptionHandling;
using Lornetec.Licensing.v2;
using log4net;
using Microsoft.Win32;

namespace Lornetec.CompareTool.Activation
{
	public class DesktopSystemFingerprintProvider : ISystemFingerprintProvider
	{
		private readonly ILog _logger;

		public string[] Get()
		{
			try
			{
				var machineGuid = GetMachineGuid();
				var userSid = WindowsIdentity.GetCurrent().User.Value;
				return new string[] {machineGuid, userSid};
			}
			catch (Exception exception)
			{
				_logger.Error("Cannot get SystemFingerprint", exception);
				ExceptionsPubSub.Instance.RequestHandling(exception);
			}
			return new string[0];
		}

		private string GetMachineGuid()
		{
			using (var key = Registry.LocalMachine?.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography", false))
			{
				// A missing MachineGuid value yields the empty-string default. A missing
				// Cryptography key leaves key null, so this line throws and Get catches it.
				return key.GetValue("MachineGuid", string.Empty)?.ToString();
			}
		}

		public DesktopSystemFingerprintProvider()
		{
			_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		}
	}
}
