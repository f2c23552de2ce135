/*
 * Returns the path of Producer.license inside a Lornetec folder under local application data. It
 * creates the folder first; if that fails, the error is reported and the path is still returned.
 */
using System;
using System.IO;
using Lornetec.ExceptionHandling;
using Lornetec.Licensing.v2;

namespace Lornetec.CompareTool.Activation
{
	public class DesktopPersistentLicensePathProvider : IPersistentLicensePathProvider
	{
		public string Get()
		{
			var directoryPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Lornetec");
			try
			{
				Directory.CreateDirectory(directoryPath);
			}
			catch (Exception ex)
			{
				ExceptionsPubSub.Instance.RequestHandling(ex);
			}
			return Path.Combine(directoryPath, "Producer.license");
		}
	}
}
