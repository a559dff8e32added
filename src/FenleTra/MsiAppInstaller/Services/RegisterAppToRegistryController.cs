/*
 * Records installed Dock apps in the Windows registry from an installer session and keeps each
 * app's install-info file in step. RegisterApp writes the app's key under Software, Owner,
 * LauncherName, Apps, version and GUID, then records the keys it used in the app's InstallInfo.
 * Errors in either step are logged to the optional session rather than thrown. The static helpers
 * change existing keys: one sets a single visibility value, and another walks the app keys under
 * RegistyConstants.PathToKeys and turns on favourites or ribbon visibility for the apps named in
 * two lists.
 */
using Ac.Dock.AppRemover.Model;
using Ac.Dock.AppRemover.Model.Install;
using FenleTra.T4RDock.Services.Utils;
using FenleTra.Dock.Api.Interfaces;
using FenleTra.Dock.Api.Model.Apps;
using FenleTra.MsiAppInstaller.Models;
using FenleTra.T4RDock.Models;
using FenleTra.Utilities;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FenleTra.MsiAppInstaller.Services
{
    public class RegisterAppToRegistryController : IRegisterApp
    {
        /// <summary>
        /// Used only for logging; it may be null, in which case every log call is skipped.
        /// </summary>
        public Session session { get; set; }

        public RegisterAppToRegistryController()
        {
        }
        /// <summary>
        /// Registry values are written before the install info, so if the registry step throws, the
        /// install info is not updated. The message and stack trace are logged instead.
        /// </summary>
        public void RegisterApp(SmartRevitAppBase app)
        {
            try
            {
                CreateUpdateAppRegistryValues(app);
                UpdateAppInstallInfo(app);
            }
            catch (Exception ex)
            {
                session?.Log($"ERROR TOOlS4BIM DOCK : App install error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
            }
        }

        private void UpdateAppInstallInfo(Dock.Api.Model.Apps.SmartRevitAppBase app)
        {
            string appInstallInfoFile = "";
            // Load returns the file path through the out parameter; when it returns null, a new
            // InstallInfo is started and saved to that same path.
            InstallInfo appInstallInfo = InstallInfo.Load(app.AppConfigLocation, true, out appInstallInfoFile);
            if (appInstallInfo is null)
                appInstallInfo = new InstallInfo();

            // Lists the parent keys the app's key sits under, while AddedRegistryKeys gets the
            // app's own GUID key.
            appInstallInfo.UsedRootRegistryKeys.Add(RegistyConstants.Software);
            appInstallInfo.UsedRootRegistryKeys.Add(RegistyConstants.Owner);
            appInstallInfo.UsedRootRegistryKeys.Add(RegistyConstants.LauncherName);
            appInstallInfo.UsedRootRegistryKeys.Add(RegistyConstants.Apps);
            appInstallInfo.UsedRootRegistryKeys.Add(AppInstallConstants.CurrentRevitVersion);
            appInstallInfo.AddedRegistryKeys.Add(app.AppGUID.ToString());
            appInstallInfo.Save(appInstallInfoFile);
        }

        private void CreateUpdateAppRegistryValues(SmartRevitAppBase app)
        {
            string appKey = "";
            using RegistryKey baseRegKey = RegistryUtils.GetBaseRegisterKey(SettingsModel.GetRegistryHive());
            // A failed log call is swallowed so that it cannot stop registration.
            try
            {
                session?.Log($"TOOlS4BIM DOCK : Registering app {app.AppName} in {baseRegKey.Name}");
            }
            catch { }
            using RegistryKey softwareReg = RegistryUtils.RetrieveCreateRegisterKey(baseRegKey, RegistyConstants.Software, true, ref appKey);
            using RegistryKey ownerKey = RegistryUtils.RetrieveCreateRegisterKey(softwareReg, RegistyConstants.Owner, true, ref appKey);
            using RegistryKey launcherReg = RegistryUtils.RetrieveCreateRegisterKey(ownerKey, RegistyConstants.LauncherName, true, ref appKey);
            using RegistryKey appsReg = RegistryUtils.RetrieveCreateRegisterKey(launcherReg, RegistyConstants.Apps, true, ref appKey);
            using RegistryKey versionReg = RegistryUtils.RetrieveCreateRegisterKey(appsReg, app.RevitVersion, true, ref appKey);
            using RegistryKey keyReg = RegistryUtils.RetrieveCreateRegisterKey(versionReg, app.AppGUID.ToString(), true, ref appKey);
            // Each level is opened or created writable in turn. The using declarations dispose
            // every key at the end of the method, after the values are written.
            UpdateAppRegistryKeyValues(keyReg, app);
        }

        /// <summary>
        /// Writes one string value per property, with booleans and enums stored through ToString.
        /// Groups, EHelpUrl and Description are written only when present, so when they are absent
        /// any earlier value under those names stays as it is.
        /// </summary>
        private static void UpdateAppRegistryKeyValues(RegistryKey keyReg, SmartRevitAppBase app)
        {
            RegistryUtils.CreateUpdateValueKey(keyReg, "AppName", app.AppName);
            RegistryUtils.CreateUpdateValueKey(keyReg, "Version", app.Version.ToString());
            RegistryUtils.CreateUpdateValueKey(keyReg, "Status", app.Status.ToString());
            RegistryUtils.CreateUpdateValueKey(keyReg, "AppCommerceType", app.AppCommerceType.ToString());
            RegistryUtils.CreateUpdateValueKey(keyReg, "AppConfiguration", app.AppLocation);
            RegistryUtils.CreateUpdateValueKey(keyReg, "AssemblyName", app.AssemblyName);
            if (app.Groups != null)
                RegistryUtils.CreateUpdateValueKey(keyReg, "Groups", app.Groups.ToString());
            RegistryUtils.CreateUpdateValueKey(keyReg, "IsVisibleInAppWindow", app.IsVisibleInAppWindow.ToString());
            RegistryUtils.CreateUpdateValueKey(keyReg, "RevitToolbarIsVisible", app.IsVisibleInRevitRibbon.ToString());
            if (!String.IsNullOrWhiteSpace(app.HelpUrl))
                RegistryUtils.CreateUpdateValueKey(keyReg, "EHelpUrl", app.HelpUrl);
            if (!String.IsNullOrWhiteSpace(app.Description))
                RegistryUtils.CreateUpdateValueKey(keyReg, "Description", app.Description);
            RegistryUtils.CreateUpdateValueKey(keyReg, "ToolGroup", app.ToolGroup.ToString());
        }

        /// <summary>
        /// Opens the app's key under the current-user hive; any failure, including a missing key,
        /// is swallowed.
        /// </summary>
        public static void SetAppVisibility(SmartRevitAppBase app)
        {
            try
            {
                RegistryKey appRegKey = GetAppRegistryKey(app);
                RegistryUtils.CreateUpdateValueKey(appRegKey, "IsVisibleInAppWindow", app.IsVisibleInAppWindow.ToString());
            }
            catch { }
        }
        private static RegistryKey GetAppRegistryKey(SmartRevitAppBase app)
        {
            return RegistryUtils.GetAppRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, app.RevitVersion, app.AppGUID.ToString(), true);
        }


        /// <summary>
        /// For each app key under PathToKeys with a non-blank AppName, sets IsVisibleInAppWindow to
        /// "true" when the name is in the favourites list and RevitToolbarIsVisible to "true" when
        /// it is in the ribbon list. Values are never set to false, so unlisted apps keep theirs.
        /// For example, an app named in both lists gets both values and one log line.
        /// </summary>
        public static void SetVisibleInFavoritesAndRibbonMenu(Session session, List<App> visibleToolsInFavorites, List<App> visibleToolsInRevitRibbonMenu)
        {
            try
            {
                using RegistryKey baseRegKey = RegistryUtils.GetBaseRegisterKey(SettingsModel.GetRegistryHive());
                using RegistryKey pathKeys = baseRegKey.OpenSubKey(RegistyConstants.PathToKeys);
                if (pathKeys != null)
                {
                    var appKeys = pathKeys.GetSubKeyNames();
                    if (appKeys != null && appKeys.Length>0)
                    {
                        foreach (var keyName in appKeys)
                        {
                            try
                            {
                                // Opened writable because values may be written to it.
                                using var appKey = pathKeys.OpenSubKey(keyName, true);
                                var appName = RegistryUtils.RetrieveRegisterValue(appKey, "AppName");
                                if (!String.IsNullOrWhiteSpace(appName))
                                {
                                    if (session != null)
                                    {
                                        // Logs only apps that are about to be changed.
                                        if (!CollectionUtils.IsNullOrEmptyIList(visibleToolsInFavorites) && visibleToolsInFavorites.Any(x => x.Name == appName) ||
                                            !CollectionUtils.IsNullOrEmptyIList(visibleToolsInRevitRibbonMenu) && visibleToolsInRevitRibbonMenu.Any(x => x.Name == appName))
                                        {
                                            session.Log($"TOOlS4BIM DOCK : Reading app {appName}");
                                        }
                                    }
                                    if (!CollectionUtils.IsNullOrEmptyIList(visibleToolsInFavorites) && visibleToolsInFavorites.Any(x => x.Name == appName))
                                    {
                                        RegistryUtils.CreateUpdateValueKey(appKey, "IsVisibleInAppWindow", "true");
                                    }
                                    if (!CollectionUtils.IsNullOrEmptyIList(visibleToolsInRevitRibbonMenu) && visibleToolsInRevitRibbonMenu.Any(x => x.Name == appName))
                                    {
                                        RegistryUtils.CreateUpdateValueKey(appKey, "RevitToolbarIsVisible", "true");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure on one key is logged and the loop moves on to the next
                                // key.
                                session?.Log($"ERROR : Set visible in favorites and ribbon menu error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                session?.Log($"ERROR : Set visible in favorites and ribbon menu error message:\n{ex.Message}.\nStack trace:\n{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Returns null for a blank path or for any load failure instead of throwing.
        /// </summary>
        public static Assembly LoadAssembly(string AssemblyLocation)
        {
            Assembly AssemblyRef = null;
            if (!String.IsNullOrWhiteSpace(AssemblyLocation))
            {
                try
                {
                    AssemblyRef = Assembly.LoadFrom(AssemblyLocation);
                }
                catch
                {
                    AssemblyRef = null;
                }
            }
            return AssemblyRef;
        }
    }
}
