namespace Lornetec.CompareTool.TermsAndConditions
{
	/// <summary>Gives access to the stored terms and conditions settings.</summary>
	internal class SettingsFacade : ISettingsFacade
	{
		/// <summary>Gets a value indicating whether the terms and conditions were accepted.</summary>
		public bool WasTcAccepted => Settings.TcHasBeenAccepted.Value;
	}
}
