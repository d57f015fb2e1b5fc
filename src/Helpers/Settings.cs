using Refractored.Xam.Settings;
using Refractored.Xam.Settings.Abstractions;

namespace BillApp.Helpers
{
	/// <summary>
	/// This is the Settings static class that can be used in your Core solution or in any
	/// of your client applications. All settings are laid out the same exact way with getters
	/// and setters. 
	/// </summary>
	public static class Settings
	{
		private static ISettings AppSettings
		{
			get
			{
				// Resolved on every access, never cached here.
				return CrossSettings.Current;
			}
		}

		#region Setting Constants

		private const string SettingsKey = "settings_key";
		private static readonly string SettingsDefault = string.Empty;

		#endregion


		public static string GeneralSettings
		{
			get
			{
				// Gives an empty string when nothing is stored under "settings_key".
				return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
			}
			set
			{
				// Overwrites any earlier value stored under the same key.
				AppSettings.AddOrUpdateValue(SettingsKey, value);
			}
		}

	}
}
