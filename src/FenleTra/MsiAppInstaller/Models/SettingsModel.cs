/*
 * Keeps process-wide installer settings in static fields, with defaults that hold until something
 * assigns them. GetRegistryHive turns the machine-wide flag into the registry hive to use.
 */
using Microsoft.Win32;

namespace FenleTra.MsiAppInstaller.Models
{
  public static class SettingsModel
  {
	private static bool _installAppsInProgramData = false;
	private static bool runDockOnRevitStartup = true;
	private static bool useNetworkLicences = false;
	private static bool storeTabVisible = true;
	private static UpdateAction updatePermissionsSetting = UpdateAction.Allow;

	/// <summary>
	/// This lower-case property and InstallAppsInProgramData below read and write the same field,
	/// so setting either one changes what GetRegistryHive returns.
	/// </summary>
	public static bool installAppsInProgramData { get => _installAppsInProgramData; set => _installAppsInProgramData = value; }
	public static bool UseNetworkLicences { get => useNetworkLicences; set => useNetworkLicences = value; }
	public static bool RunDockOnRevitStartup { get => runDockOnRevitStartup; set => runDockOnRevitStartup = value; }
	public static bool StoreTabVisible { get => storeTabVisible; set => storeTabVisible = value; }
	public static UpdateAction UpdateActionSetting { get => updatePermissionsSetting; set => updatePermissionsSetting = value; }

	public static bool InstallAppsInProgramData { get => installAppsInProgramData; set => installAppsInProgramData = value; }

	/// <summary>
	/// Returns LocalMachine when InstallAppsInProgramData is true, otherwise CurrentUser.
	/// </summary>
	public static RegistryHive GetRegistryHive() {
		if (InstallAppsInProgramData) {
			return RegistryHive.LocalMachine;
		}
		return RegistryHive.CurrentUser;
	}

	/// <summary>
	/// Always returns the fixed text 64-bit.
	/// </summary>
	public static string RevitBitVersion {
		get {
			return "64-bit";
		}
	}
  }
}
