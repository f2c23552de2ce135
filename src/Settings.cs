using System.Windows.Input;

using Lornetec.Settings;

namespace Lornetec.CompareTool
{
	internal static class Settings
	{
		/// <summary>
		/// All settings below share this namespace, so renaming it would orphan previously stored
		/// values.
		/// </summary>
		private static readonly SettingsNamespace Namespace = new SettingsNamespace("Lornetec.CompareTool");

		/// <summary>
		/// Specifies that this is the first time the app has been run since installation or reset.
		/// </summary>
		public static readonly BooleanSetting IsFirstRun = Namespace.Bool("Lornetec.CompareTool.FirstRun", true, SettingsType.SessionOnly);

		/// <summary>
		/// Specifies whether the user has accepted the terms and conditions.
		/// </summary>
		public static readonly BooleanSetting TcHasBeenAccepted =
			Namespace.Bool("Lornetec.CompareTool.TcHasBeenAccepted", false,
				SettingsType.LocalAllUsers, SettingsType.LocalCurrentUserOnly, SettingsType.SessionOnly);

		/// <summary>
		/// Specifies whether to launch the app when the user logs on to the OS.
		/// </summary>
		public static readonly BooleanSetting LaunchOnLogin = Namespace.Bool("Lornetec.CompareTool.LaunchOnLogin", true);

		/// <summary>
		/// Specifies whether to report exceptions and usage statistics.
		/// </summary>
		public static readonly BooleanSetting ReportExceptionsAndUsage = Namespace.Bool("Lornetec.CompareTool.ReportExceptionsAndUsage");

		/// <summary>
		/// Specifies whether to skip LICENSE_MIGRATION step because of OptIn selected.
		/// </summary>
		public static readonly BooleanSetting LicenseMigrationSkipped = Namespace.Bool("Lornetec.CompareTool.LicenseMigrationSkipped", true);

		/// <summary>
		/// Specifies what input license was previously used.
		/// </summary>
		public static readonly StringSetting OldInputLicense = Namespace.String("Lornetec.CompareTool.OldInputLicense", "", SettingsType.SessionOnly);

		/// <summary>
		/// Specifies whether to show the "don't remind me" prompt when updating licence terms and condition string.
		/// </summary>
		public static readonly BooleanSetting ShowTermsConditionsChangeReminder = Namespace.Bool(
			"Lornetec.CompareTool.ShowTermsConditionsChangeReminder", true,
			SettingsType.LocalAllUsers, SettingsType.LocalCurrentUserOnly, SettingsType.SessionOnly);

		/// <summary>
		/// Default hotkey is Ctrl+Shift+F12; the modifier is a flags combination.
		/// </summary>
		public static readonly EnumSetting<KeyModifier> WindowHotKeyModifier = Namespace.Enum<KeyModifier>("Lornetec.CompareTool.WindowHotKeyModifier", KeyModifier.Ctrl | KeyModifier.Shift);
		public static readonly EnumSetting<Key> WindowHotKeyKey = Namespace.Enum<Key>("Lornetec.CompareTool.WindowHotKeyKey", Key.F12);
		public static readonly BooleanSetting UsePreRelease = Namespace.Bool("Lornetec.CompareTool.UsePreRelease", true);
	}
}
