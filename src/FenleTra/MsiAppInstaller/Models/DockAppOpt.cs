/*
 * Applies the app section of the dock configuration during installation. It resolves each listed
 * tool's file and tags the tool with its product group and product. It hands the tools it found to
 * AppInstallerFromConfig, then passes the favorites and ribbon lists to
 * RegisterAppToRegistryController. ProceedDockAppOptions is the entry point and runs installation
 * before visibility. Failures are logged to the installer session, when one is given, and are not
 * rethrown, so a bad entry does not stop the rest of the install.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FenleTra.MsiAppInstaller.Services;
using FenleTra.Utilities;
using Microsoft.Deployment.WindowsInstaller;

namespace FenleTra.MsiAppInstaller.Models
{
    public class DockAppOpt
    {
		/// <summary>
		/// Three levels deep: each group holds products and each product holds tools. Only tools
		/// whose file is found end up installed.
		/// </summary>
		public List<ProductGroup> InstallProductGroups { get; set; }
		public List<App> VisibleToolsInFavorites { get; set; }
		public List<App> VisibleToolsInRevitRibbonMenu { get; set; }

		public DockAppOpt() { }

		/// <summary>
		/// Visibility is applied even when there are no tools to install, because
		/// SetVisibleInFavoritesAndRibbonMenu does its own empty check.
		/// </summary>
		internal void ProceedDockAppOptions(Session session, string directory, bool installInProgramData) {
			if (!InstallProductGroups.IsNullOrEmptyIList()) {
				session?.Log("TOOlS4BIM DOCK : Reading tools for additional installation");
				InstallToolsFromList(session, directory, installInProgramData);
			}
			SetVisibleInFavoritesAndRibbonMenu(session, directory);
	    }

		private void SetVisibleInFavoritesAndRibbonMenu(Session session, string directory) {
			// Runs only when at least one list has items. The controller gets both lists, so
			// either of them may be null or empty at that call.
			if (!VisibleToolsInFavorites.IsNullOrEmptyIList() || !VisibleToolsInRevitRibbonMenu.IsNullOrEmptyIList()) {
				if (session != null) {
					if (!VisibleToolsInFavorites.IsNullOrEmptyIList() && !VisibleToolsInRevitRibbonMenu.IsNullOrEmptyIList()) {
						session.Log("TOOlS4BIM DOCK : Setting apps visible in 'Favorite Tools' and 'Revit ribbon menu'");
					} else if (!VisibleToolsInFavorites.IsNullOrEmptyIList()) {
						session.Log("TOOlS4BIM DOCK : Setting apps visible in 'Favorite Tools'");
					} else if (!VisibleToolsInRevitRibbonMenu.IsNullOrEmptyIList()) {
						session.Log("TOOlS4BIM DOCK : Setting apps visible in 'Revit ribbon menu'");
					}
				}

				// An error from the registry write is logged, with a message naming the lists
				// being set, and swallowed.
				try {
					RegisterAppToRegistryController.SetVisibleInFavoritesAndRibbonMenu(session, VisibleToolsInFavorites, VisibleToolsInRevitRibbonMenu);
				} catch (Exception ex) {
					if (!VisibleToolsInFavorites.IsNullOrEmptyIList() && !VisibleToolsInRevitRibbonMenu.IsNullOrEmptyIList()) {
						session?.Log($"TOOlS4BIM DOCK : Setting apps visibility in 'Favorite Tools' and 'Revit ribbon menu' error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
					} else if (!VisibleToolsInFavorites.IsNullOrEmptyIList()) {
						session?.Log($"TOOlS4BIM DOCK : Setting apps visibility in 'Favorite Tools' error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
					} else if (!VisibleToolsInRevitRibbonMenu.IsNullOrEmptyIList()) {
						session?.Log($"TOOlS4BIM DOCK : Setting apps visibility in 'FRevit ribbon menu' error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
					}
				}
			}
		}

		private void InstallToolsFromList(Session session, string configDirectory, bool installInProgramData) {
			if (!InstallProductGroups.IsNullOrEmptyIList()) {
				try {
					List<App> appsToInstall = new List<App>();
					foreach (ProductGroup productGroup in InstallProductGroups) {
						foreach (Product product in productGroup.InstallProducts) {
							foreach (App tool in product.InstallTools) {
								// Entries that are null or have no file name are skipped without a
								// log entry.
								if (tool != null && !string.IsNullOrEmpty(tool.File)) {
									string toolDir = "";
									try {
										session?.Log($"TOOlS4BIM DOCK : Reading File - {tool.File}");
										// A path that does not exist as given is retried relative
										// to the configuration file's folder. For example,
										// Tools\a.msi with folder C:\cfg becomes
										// C:\cfg\Tools\a.msi. When no folder is known, only the
										// path as given is checked.
										if (!File.Exists(tool.File) && !string.IsNullOrWhiteSpace(configDirectory)) {
											toolDir = Path.Combine(configDirectory, tool.File);
											if (File.Exists(toolDir)) {
												session?.Log($"TOOlS4BIM DOCK : Adding File - {toolDir} for install");
												tool.FinalLocation = toolDir;
												// A tool object listed under several products is
												// added once per listing and collects every group
												// and product name it appears under.
												tool.BelongsToProductGroups.Add(productGroup.Name);
												tool.BelongsToProducts.Add(product.Name);
												appsToInstall.Add(tool);
											}
										} else if (File.Exists(tool.File)) {
											session?.Log($"TOOlS4BIM DOCK : Adding File - {tool.File} for install");
											tool.FinalLocation = tool.File;
											tool.BelongsToProductGroups.Add(productGroup.Name);
											tool.BelongsToProducts.Add(product.Name);
											appsToInstall.Add(tool);
										}
									} catch (Exception ex) {
										session?.Log($"ERROR TOOlS4BIM DOCK : Additional app read error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
									}
								}
							}
						}
					}
					if (!appsToInstall.IsNullOrEmptyIList()) {
						// Installs machine-wide if either the global setting or the caller's flag
						// is true.
						AppInstallerFromConfig.InstallApps(SettingsModel.InstallAppsInProgramData | installInProgramData, appsToInstall, new RegistryController(), session);
					}
				} catch (Exception ex) {
					session?.Log($"ERROR TOOlS4BIM DOCK : Installing additional apps error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
				}
			}
		}
	}
}
