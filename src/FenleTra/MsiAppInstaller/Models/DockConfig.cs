/*
 * Holds the dock settings read from installer properties and writes them out through
 * OptionsController and DistributorRepository. Either factory method builds an instance, from
 * custom action data or from the live session, and both parse the same five keys. A missing or
 * unparsable key leaves the field's default. SetDockAppearanceAndBehaviourSettings stores the
 * machine-wide flag in SettingsModel and persists each option. SetNetworkLicensePathAndRegister
 * saves the license server path and turns on network use only if saving worked. Each step catches
 * and logs its own exception, so one failed setting does not stop the next.
 */
using System;
using FenleTra.MsiAppInstaller.Controllers;
using FenleTra.MsiAppInstaller.Services;
using FenleTra.Utilities;
using Microsoft.Deployment.WindowsInstaller;

namespace FenleTra.MsiAppInstaller.Models
{
	public class DockConfig
	{
		/// <summary>
		/// False by default, so tools go per user unless the INSTALLAPPSFORLOCALMACHINE property
		/// parses as true.
		/// </summary>
		private bool _installAppsInProgramData = false;
		public bool InstallAppsInProgramData { get => _installAppsInProgramData; set => _installAppsInProgramData = value; }
		public string NetworkLicensePath { get; set; }
		/// <summary>
		/// These defaults are what a created instance keeps for any key that is absent, blank or
		/// fails to parse.
		/// </summary>
		public bool StartDockOnRevitStartup = true;
		public bool StoreTabVisibility = true;
		public UpdateAction UpdateSettings = UpdateAction.Allow;

		public DockConfig() { }

		/// <summary>
		/// Writes each setting in its own try block, in order, and finishes by deleting cached XML
		/// files. Nothing is rethrown.
		/// </summary>
		public void SetDockAppearanceAndBehaviourSettings(Session session) {
			try {
				session?.Log($"TOOlS4BIM DOCK : Install for Local machine will be set to : {InstallAppsInProgramData}");
				// The in-memory flag is set before persisting, so SettingsModel.GetRegistryHive
				// already reflects it. If OptionsController reports failure, the flag is reset to
				// false, which leaves the hive at CurrentUser.
				SettingsModel.InstallAppsInProgramData = InstallAppsInProgramData;
				if (!OptionsController.SetInstallAppsInProgramData(InstallAppsInProgramData, session)) {
					session?.Log("TOOlS4BIM DOCK : Instal in local machine was not set");
					SettingsModel.InstallAppsInProgramData = false;
				}
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings registry key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
			}

			try {
				// The enum's name is stored as text, for example Allow.
				OptionsController.SetUpdatePermissions(UpdateSettings.ToString());
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings registry key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
			}

			try {
				OptionsController.SetStoreTabVisible(StoreTabVisibility);
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings registry key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
			}

			try {
				OptionsController.SetDockDefaultVisible(StartDockOnRevitStartup);
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings registry key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
			}

			try {
				// Clears the .xml files in the current Revit version's folder under the roaming
				// application data folder. If that folder is missing, GetFiles throws, and the
				// exception is logged like any delete failure.
				string[] files = System.IO.Directory.GetFiles(
					System.IO.Path.Combine(
						Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
						AppInstallConstants.FolderDockTools,
						AppInstallConstants.CurrentRevitVersion),
					"*.xml");
				foreach (string file in files) {
					System.IO.File.Delete(file);
				}
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : Could not delete xlm files. Error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
			}
		}

		/// <summary>
		/// Network license use is switched on only after SetNetworkLicensePath returns true, so a
		/// blank or rejected path leaves it unchanged.
		/// </summary>
		public void SetNetworkLicensePathAndRegister(Session session) {
			try {
				if (SetNetworkLicensePath(session)) {
					SetUseNetworkLicese(session);
				}
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : License server network path set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}\n{ex.ToString()}");
			}
		}

		public static void SetUseNetworkLicese(Session session) {
			try {
				OptionsController.SetUseNetwork(true);
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : Use License server network error:\n{ex.ToString()}");
			}
		}

		/// <summary>
		/// Returns true only when the path is non-blank, passes UriUtils.IsValidDistributorUrl and
		/// is saved by DistributorRepository. A blank path returns false without a log entry; the
		/// other failures are logged.
		/// </summary>
		public bool SetNetworkLicensePath(Session session) {
			try {
				if (!string.IsNullOrWhiteSpace(NetworkLicensePath)) {
					session?.Log($"TOOlS4BIM DOCK : Trying to set license server network path {NetworkLicensePath}");
					if (UriUtils.IsValidDistributorUrl(NetworkLicensePath)) {
						session?.Log($"TOOlS4BIM DOCK : License server network path {NetworkLicensePath} is valid");
						if (DistributorRepository.SaveWithoutCheck(NetworkLicensePath, session)) {
							return true;
						} else {
							session?.Log($"TOOlS4BIM DOCK : License server network path {NetworkLicensePath} was not set");
						}
					} else {
						session?.Log($"ERROR TOOlS4BIM DOCK : License server network path {NetworkLicensePath} is invalid");
					}
				}
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : License server network path set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}\n{ex.ToString()}");
			}
			return false;
		}

		/// <summary>
		/// Builds an instance from custom action data. Each key is read in its own try block, so a
		/// failing lookup only skips that key.
		/// </summary>
		public static DockConfig CreateFromWixCustomActionData(CustomActionData data, Session session) {
			var instance = new DockConfig();
			try {
				session.Log("TOOlS4BIM DOCK : Parsing installer key : STARTDOCKONREVITSTARTUP");
				try {
					var propValue = data["STARTDOCKONREVITSTARTUP"];
					if (!string.IsNullOrWhiteSpace(propValue)) {
						bool boolValue = true;
						// bool.TryParse accepts only true or false, in any letter case. A value
						// such as 1 or yes fails, and the field keeps its default of true.
						if(bool.TryParse(propValue, out boolValue)) {
							instance.StartDockOnRevitStartup = boolValue;
							session.Log($"TOOlS4BIM DOCK : STARTDOCKONREVITSTARTUP key set to : {boolValue}");
						}
					}
				} catch (Exception ex) {
					session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
				}

				session.Log("TOOlS4BIM DOCK : Parsing installer key : STORETABVISIBILITY");
				try {
					var propValue = data["STORETABVISIBILITY"];
					if (!string.IsNullOrWhiteSpace(propValue)) {
						bool boolValue = true;
						if (bool.TryParse(propValue, out boolValue)) {
							instance.StoreTabVisibility = boolValue;
							session.Log($"TOOlS4BIM DOCK : STORETABVISIBILITY key set to : {boolValue}");
						}
					}
				} catch (Exception ex) {
					session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
				}

				session.Log("TOOlS4BIM DOCK : Parsing installer key : INSTALLAPPSFORLOCALMACHINE");
				try {
					var propValue = data["INSTALLAPPSFORLOCALMACHINE"];
					if (!string.IsNullOrWhiteSpace(propValue)) {
						// The local boolValue is only an out target; a failed parse leaves the
						// instance field at its false default.
						bool boolValue = false;
						if (bool.TryParse(propValue, out boolValue)) {
							instance.InstallAppsInProgramData = boolValue;
							session.Log($"TOOlS4BIM DOCK : INSTALLAPPSFORLOCALMACHINE key set to : {boolValue}");
						}
					}
				} catch (Exception ex) {
					session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
				}

				session.Log("TOOlS4BIM DOCK : Parsing installer key : UPDATESTATE");
				try {
					var propValue = data["UPDATESTATE"];
					if (!string.IsNullOrWhiteSpace(propValue)) {
						UpdateAction enumValue = UpdateAction.Allow;
						// Parsing ignores case, so allow matches UpdateAction.Allow. On failure
						// UpdateSettings stays Allow.
						if (Enum.TryParse<UpdateAction>(propValue, true, out enumValue)) {
							instance.UpdateSettings = enumValue;
							session.Log($"TOOlS4BIM DOCK : UPDATESTATE key set to : {enumValue}");
						}
					}
				} catch (Exception ex) {
					session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
				}

				session.Log("TOOlS4BIM DOCK : Parsing installer key : NETWORKLICENSEPATH");
				try {
					string propValue = data["NETWORKLICENSEPATH"];
					// The path is stored exactly as given, without trimming surrounding spaces.
					if (!string.IsNullOrWhiteSpace(propValue) && !string.IsNullOrWhiteSpace(propValue.Trim())) {
						instance.NetworkLicensePath = propValue;
						session.Log($"TOOlS4BIM DOCK : NETWORKLICENSEPATH key set to : {propValue}");
					}
				} catch (Exception ex) {
					session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
				}
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
			}
			return instance;
		}

		/// <summary>
		/// Uses the same five keys and defaults as CreateFromWixCustomActionData, but reads them
		/// directly as session properties.
		/// </summary>
		public static DockConfig CreateFromWixSession(Session session) {
			var instance = new DockConfig();
			try {
				session.Log("TOOlS4BIM DOCK : Parsing installer key : STARTDOCKONREVITSTARTUP");
				try {
					var propValue = session["STARTDOCKONREVITSTARTUP"];
					if (!string.IsNullOrWhiteSpace(propValue)) {
						bool boolValue = true;
						if(bool.TryParse(propValue, out boolValue)) {
							instance.StartDockOnRevitStartup = boolValue;
							session.Log($"TOOlS4BIM DOCK : STARTDOCKONREVITSTARTUP key set to : {boolValue}");
						}
					}
				} catch (Exception ex) {
					session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
				}

				session.Log("TOOlS4BIM DOCK : Parsing installer key : STORETABVISIBILITY");
				try {
					var propValue = session["STORETABVISIBILITY"];
					if (!string.IsNullOrWhiteSpace(propValue)) {
						bool boolValue = true;
						if (bool.TryParse(propValue, out boolValue)) {
							instance.StoreTabVisibility = boolValue;
							session.Log($"TOOlS4BIM DOCK : STORETABVISIBILITY key set to : {boolValue}");
						}
					}
				} catch (Exception ex) {
					session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
				}

				session.Log("TOOlS4BIM DOCK : Parsing installer key : INSTALLAPPSFORLOCALMACHINE");
				try {
					var propValue = session["INSTALLAPPSFORLOCALMACHINE"];
					if (!string.IsNullOrWhiteSpace(propValue)) {
						bool boolValue = false;
						if (bool.TryParse(propValue, out boolValue)) {
							instance.InstallAppsInProgramData = boolValue;
							session.Log($"TOOlS4BIM DOCK : INSTALLAPPSFORLOCALMACHINE key set to : {boolValue}");
						}
					}
				} catch (Exception ex) {
					session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
				}

				session.Log("TOOlS4BIM DOCK : Parsing installer key : UPDATESTATE");
				try {
					var propValue = session["UPDATESTATE"];
					if (!string.IsNullOrWhiteSpace(propValue)) {
						UpdateAction enumValue = UpdateAction.Allow;
						if (Enum.TryParse<UpdateAction>(propValue, true, out enumValue)) {
							instance.UpdateSettings = enumValue;
							session.Log($"TOOlS4BIM DOCK : UPDATESTATE key set to : {enumValue}");
						}
					}
				} catch (Exception ex) {
					session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
				}

				session.Log("TOOlS4BIM DOCK : Parsing installer key : NETWORKLICENSEPATH");
				try {
					string propValue = session["NETWORKLICENSEPATH"];
					if (!string.IsNullOrWhiteSpace(propValue) && !string.IsNullOrWhiteSpace(propValue.Trim())) {
						instance.NetworkLicensePath = propValue;
						session.Log($"TOOlS4BIM DOCK : NETWORKLICENSEPATH key set to : {propValue}");
					}
				} catch (Exception ex) {
					session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
				}
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings set error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
			}
			return instance;
		}

		/// <summary>
		/// Returns false when the property is blank, missing or not a boolean, because
		/// bool.TryParse sets its out value to false on failure. For example, TRUE returns true and
		/// 1 returns false.
		/// </summary>
		public static bool GetBoolValueFromSession(Session session, string propertyId) {
			bool boolValue = false;
			session.Log($"TOOlS4BIM DOCK : Parsing installer key : {propertyId}");
			try {
				var propValue = session[propertyId];
				if (!string.IsNullOrWhiteSpace(propValue)) {
					if (bool.TryParse(propValue, out boolValue)) {
						session.Log($"TOOlS4BIM DOCK : {propertyId} key set to : {boolValue}");
					}
				}
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key {propertyId} get error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
			}
			return boolValue;
		}

		/// <summary>
		/// Follows the same rules as GetBoolValueFromSession, but looks the key up in the session's
		/// CustomActionData.
		/// </summary>
		public static bool GetBoolValueFromCustomActionDataByPropertyId(Session session, string propertyId) {
			bool boolValue = false;
			session.Log($"TOOlS4BIM DOCK : Parsing installer key : {propertyId}");
			try {
				var propValue = session.CustomActionData[propertyId];
				if (!string.IsNullOrWhiteSpace(propValue)) {
					if (bool.TryParse(propValue, out boolValue)) {
						session.Log($"TOOlS4BIM DOCK : {propertyId} key set to : {boolValue}");
					}
				}
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key {propertyId} get error:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
			}
			return boolValue;
		}
	}
}
