/*
 * Applies the dock settings and app options loaded from a configuration file in a fixed order:
 * appearance and behaviour first, then the license path, then app install and visibility.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;

namespace FenleTra.MsiAppInstaller.Models
{
    public class InstallOptions
    {
		public DockConfig DockConfiguration { get; set; }
		public DockAppOpt DockAppOptions { get; set; }

		public InstallOptions() {}

		public void ProceedOptions(Session session, string configPathReadFrom, bool installInProgramData) {
			try {
				// Nothing runs when the file path has no folder part; for example, config.xml
				// gives an empty directory. Settings go first because the app step reads
				// SettingsModel.InstallAppsInProgramData, which
				// SetDockAppearanceAndBehaviourSettings sets.
				string configDir = Path.GetDirectoryName(configPathReadFrom);
				if (!string.IsNullOrWhiteSpace(configDir)) {
					session?.Log($"TOOlS4BIM DOCK : Configuration file directory : {configDir}");
					DockConfiguration?.SetDockAppearanceAndBehaviourSettings(session);
					DockConfiguration?.SetNetworkLicensePathAndRegister(session);
					DockAppOptions?.ProceedDockAppOptions(session, configDir, installInProgramData);
					if(DockAppOptions == null && DockConfiguration == null) {
						session?.Log("ERROR TOOlS4BIM DOCK : Configuration file seems to be empty");
					}
				}
			} catch (Exception ex) {
				session?.Log($"ERROR TOOlS4BIM DOCK : Installing additional apps error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
			}
		}
	}
}
