namespace App.Gym
{
	/// <summary>The settings page's combo entries.</summary>
	internal static class SettingsBuilder
	{
		/// <summary>The id of the "(none)" entry: not a positive id, so it is saved as no item.</summary>
		public const string ComboItemNone = "0";
	}
}
