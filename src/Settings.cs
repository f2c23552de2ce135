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

		/// <summary>
		/// Specifies whether WPF may render with the graphics hardware.
		/// </summary>
		public static readonly BooleanSetting EnableHardwareRendering = Namespace.Bool("Lornetec.CompareTool.EnableHardwareRendering", true);

		/// <summary>
		/// Specifies whether to send usage statistics; error reports follow ReportExceptionsAndUsage.
		/// </summary>
		public static readonly BooleanSetting CollectAppInsights = Namespace.Bool("Lornetec.CompareTool.CollectAppInsights");

		/// <summary>
		/// Specifies whether the global hotkey opens the app.
		/// </summary>
		public static readonly BooleanSetting IsHotkeyEnabled = Namespace.Bool("Lornetec.CompareTool.IsHotkeyEnabled", true);

		/// <summary>
		/// Specifies that the app has not yet completed a start since installation.
		/// </summary>
		public static readonly BooleanSetting NotInstalled = Namespace.Bool("Lornetec.CompareTool.NotInstalled", true);

		/// <summary>
		/// Specifies whether a start shows the about balloon instead of opening the main window.
		/// </summary>
		public static readonly BooleanSetting WantAbout = Namespace.Bool("Lornetec.CompareTool.WantAbout");

		/// <summary>
		/// Specifies the product key of the current licence, used to migrate a legacy activation.
		/// </summary>
		public static readonly StringSetting CurrentProductId = Namespace.String("Lornetec.CompareTool.CurrentProductId", "");

		/// <summary>
		/// Specifies the prefix reported with the log files.
		/// </summary>
		public static readonly StringSetting LogPrefix = Namespace.String("Lornetec.CompareTool.LogPrefix", "");

		/// <summary>
		/// Specifies a product key set by hand, tried first by background activation.
		/// </summary>
		public static readonly StringSetting UserKey = Namespace.String("Lornetec.CompareTool.UserKey", "");

		/// <summary>
		/// Specifies the user's name, reported with activation statistics.
		/// </summary>
		public static readonly StringSetting Name = Namespace.String("Lornetec.CompareTool.Name", "");

		/// <summary>
		/// Key of the app setting that holds the update feed address; empty turns updates off.
		/// </summary>
		public const string UpdateUrl = "UpdateUrl";
	}
}
