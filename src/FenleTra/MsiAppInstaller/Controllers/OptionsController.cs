/*
 * Reads and writes the dock's options as text values under one registry key per version, Software,
 * then RegistyConstants.Owner, then RegistyConstants.LauncherName, then
 * AppInstallConstants.CurrentRevitVersion, then Dock, in the current-user or local-machine hive,
 * and mirrors them in the static SettingsModel. GetDockSettingsKey builds that path through
 * RetrieveCreateRegisterKey, opening or creating each level, and every reader and writer here goes
 * through it. Booleans are stored as True or False and the update option as an UpdateAction name,
 * which are the forms the read helpers parse. Many methods swallow exceptions and fall back to the
 * current SettingsModel value or null, and the optional Windows Installer Session only receives
 * log lines.
 */
using Ac.Dock.AppRemover.Model;
using FenleTra.T4RDock.Services.Utils;
using FenleTra.MsiAppInstaller.Models;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using System;

namespace FenleTra.MsiAppInstaller.Controllers
{
    public class OptionsController
    {
        /// <summary>
        /// Loads the options into SettingsModel in a fixed order: first the local-machine
        /// InstallAppsInProgramData, then the other values from the hive that
        /// SettingsModel.GetRegistryHive() returns. Each read passes the current model value as its
        /// fallback, so a missing or unreadable value leaves the model unchanged.
        /// </summary>
        public static void RetrieveOptionsFromRegister(Session session = null)
        {
            SettingsModel.InstallAppsInProgramData = RetrieveBoolValue(GetDockSettingsKey(false, RegistryHive.LocalMachine), "InstallAppsInProgramData", SettingsModel.InstallAppsInProgramData);
            session?.Log($"TOOlS4BIM DOCK : Extracted from local machine registry settings for Local Machine : {SettingsModel.InstallAppsInProgramData}");

            // The key is requested read-only, but RetrieveCreateRegisterKey still creates any
            // level of the path that does not exist yet.
            var key = GetDockSettingsKey(false, SettingsModel.GetRegistryHive());

            SettingsModel.RunDockOnRevitStartup = RetrieveBoolValue(key, "DockDefaultVisible", SettingsModel.RunDockOnRevitStartup);
            SettingsModel.UseNetworkLicences = RetrieveBoolValue(key, "UseNetworkLicences", SettingsModel.UseNetworkLicences);
            session?.Log($"TOOlS4BIM DOCK : Before extracting from user settings for Local Machine : {SettingsModel.InstallAppsInProgramData}");
            var registrySettingInAppData = RetrieveBoolValue(key, "InstallAppsInProgramData", SettingsModel.InstallAppsInProgramData, session);
            session?.Log($"TOOlS4BIM DOCK : Extracted from user registry settings for Local Machine : {registrySettingInAppData}");

            // The user-hive value can only switch InstallAppsInProgramData on. If the machine
            // value is True and the user value is False, the model stays True, and a missing user
            // value returns the current model value and changes nothing.
            if (registrySettingInAppData)
            {
                SettingsModel.InstallAppsInProgramData = registrySettingInAppData;
            }

            SettingsModel.StoreTabVisible = RetrieveBoolValue(key, "StoreTabVisible", SettingsModel.StoreTabVisible);
            SettingsModel.UpdateActionSetting = RetrieveEnumValue(key, "UpdateSettings", SettingsModel.UpdateActionSetting);
        }

        /// <summary>
        /// Load "InstallAppsInProgramData" from the local machine registry
        /// </summary>
        private static void RetrieveOptionsFromRegisterForLocalMachine()
        {
            try
            {
                var key = GetDockSettingsKey(false, RegistryHive.LocalMachine);

                if (key != null)
                {
                    SettingsModel.InstallAppsInProgramData = RetrieveBoolValue(key, "InstallAppsInProgramData", SettingsModel.InstallAppsInProgramData);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns true only for the exact text True, so any other stored string, including
        /// lowercase true, gives false. A missing value, a null key, or a non-string value whose
        /// cast throws, such as a DWORD, yields settingsModelKey.
        /// </summary>
        private static bool RetrieveBoolValue(RegistryKey baseKey, string keyName, bool settingsModelKey, Session session = null)
        {
            try
            {
                if (baseKey != null)
                {
                    session?.Log("TOOlS4BIM DOCK : Extracting value from " + baseKey.Name + " for key " + keyName);
                    // NotFound is the default that GetValue returns for a missing name, so a value
                    // that actually holds the text NotFound is also treated as missing.
                    var valueStr = (string)baseKey.GetValue(keyName, "NotFound");
                    session?.Log("TOOlS4BIM DOCK : Extracted value for " + keyName + " : " + valueStr);

                    if (valueStr != "NotFound")
                    {
                        if (valueStr == "True")
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return settingsModelKey;
                    }
                }
                else
                {
                    session?.Log($"TOOlS4BIM DOCK :basekey is null");
                }
            }
            catch { }

            return settingsModelKey;
        }

        /// <summary>
        /// Parses the stored text with Enum.TryParse, which matches names case-sensitively and also
        /// accepts numeric text, so 2 gives Auto. Text that does not parse falls through to the
        /// final return and yields SettingsModelKey, as do a missing value and a null key.
        /// </summary>
        private static UpdateAction RetrieveEnumValue(RegistryKey BaseKey, string KeyName, UpdateAction SettingsModelKey)
        {
            try
            {
                if (BaseKey != null)
                {
                    var valueStr = (string)BaseKey.GetValue(KeyName, "NotFound");

                    if (valueStr != "NotFound")
                    {
                        if (Enum.TryParse(valueStr, out UpdateAction parsedValue))
                        {
                            return parsedValue;
                        }
                    }
                    else
                    {
                        return SettingsModelKey;
                    }
                }
            }
            catch { }

            return SettingsModelKey;
        }

        /// <summary>
        /// Writes the options back as text: bool.ToString gives True or False and the enum gives
        /// its name, matching what the read helpers expect. An exception at any step ends the
        /// method silently, so the values after it stay unwritten.
        /// </summary>
        public static void WriteOptionsToRegister()
        {
            try
            {
                var key = GetDockSettingsKey(true, SettingsModel.GetRegistryHive());

                CreateUpdateValueKey(key, "DockDefaultVisible", SettingsModel.RunDockOnRevitStartup.ToString());
                CreateUpdateValueKey(key, "UseNetworkLicences", SettingsModel.UseNetworkLicences.ToString());
                CreateUpdateValueKey(key, "StoreTabVisible", SettingsModel.StoreTabVisible.ToString());
                CreateUpdateValueKey(key, "UpdateSettings", SettingsModel.UpdateActionSetting.ToString());

                // InstallAppsInProgramData is written only to the local-machine key. Without the
                // rights to open or create that key, GetDockSettingsKey returns null and the value
                // is skipped.
                key = GetDockSettingsKey(true, RegistryHive.LocalMachine);
                if (key != null)
                {
                    CreateUpdateValueKey(key, "InstallAppsInProgramData", SettingsModel.InstallAppsInProgramData.ToString());
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets InstallAppsInProgramData in registry
        /// </summary>
        /// <returns>True if successfuly updated</returns>
        public static bool SetInstallAppsInProgramData(bool value, Session session)
        {
            bool result = false;

            try
            {
                // With a null session this call throws, and the outer catch then makes the method
                // return false.
                session.Log($"TOOlS4BIM DOCK : Settings for local machine is set to : {SettingsModel.InstallAppsInProgramData}");
                try
                {
                    session.Log("TOOlS4BIM DOCK : Setting for local machine");
                    var key = GetDockSettingsKey(true, RegistryHive.LocalMachine, session);
                    
                    if (key != null)
                    {
                        CreateUpdateValueKey(key, "InstallAppsInProgramData", value.ToString());
                        // This is set only after SetValue returns, so a write that throws leaves
                        // the result false.
                        result = true;
                    }
                    else
                    {
                        session?.Log("TOOlS4BIM DOCK : SetInstallAppsInProgramData : Could not access LocalMachine registry. In order to change this settings - Administrator rights are required and installation must be \"Run As Administrator\".");
                    }
                }
                catch { }
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Walks down the path with one RetrieveCreateRegisterKey call per level. Each intermediate
        /// key is disposed by its using declaration when the method returns, while the Dock key is
        /// returned undisposed and belongs to the caller. The first level that comes back null is
        /// logged and the method returns null.
        /// </summary>
        public static RegistryKey GetDockSettingsKey(bool writable, RegistryHive registryHive = RegistryHive.CurrentUser, Session session = null)
        {
            try
            {
                using var BaseKey = GetBaseRegisterKey(registryHive);

                if (BaseKey != null)
                {
                    using var SoftwareKey = RetrieveCreateRegisterKey(BaseKey, RegistyConstants.Software, writable, session);

                    if (SoftwareKey != null)
                    {
                        using var VendorKey = RetrieveCreateRegisterKey(SoftwareKey, RegistyConstants.Owner, writable, session);

                        if (VendorKey != null)
                        {
                            using var DockKey = RetrieveCreateRegisterKey(VendorKey, RegistyConstants.LauncherName, writable, session);

                            if (DockKey != null)
                            {
                                using var revitVersionKey = RetrieveCreateRegisterKey(DockKey, AppInstallConstants.CurrentRevitVersion, writable, session);
                                if (revitVersionKey != null)
                                {
                                    return RetrieveCreateRegisterKey(revitVersionKey, "Dock", writable, session);
                                }
                                else
                                {
                                    session?.Log($"TOOlS4BIM DOCK: Dock {AppInstallConstants.CurrentRevitVersion} registry key not found");
                                }
                            }
                            else
                            {
                                session?.Log("TOOlS4BIM DOCK: Dock registry key not found");
                            }
                        }
                        else
                        {
                            session?.Log("TOOlS4BIM DOCK: Vendor registry key not found");
                        }
                    }
                    else
                    {
                        session?.Log("TOOlS4BIM DOCK: Software registry key not found");
                    }
                }
                else
                {
                    session?.Log("TOOlS4BIM DOCK: Base registry key not found");
                }
            }
            catch { }

            return null;
        }

        public static void SetLattestNewsDate(DateTime date)
        {
            try
            {
                // Uses the default CurrentUser hive whatever SettingsModel says, and stores the
                // date in the current culture's ToString format, which the reader parses back with
                // the same culture.
                CreateUpdateValueKey(GetDockSettingsKey(true), "LastNewsDate", date.ToString());
            }
            catch { }
        }

        public static DateTime GetLattestNewsDate()
        {
            try
            {
                var key = GetDockSettingsKey(true);
                // TryParse overwrites this initial value, so callers get the DateTime.Now from the
                // final return when the value is missing or cannot be parsed.
                DateTime value = DateTime.Now;

                if (DateTime.TryParse(RegistryUtils.RetrieveRegisterValue(key, "LastNewsDate"), out value))
                {
                    return value;
                }
            }
            catch { }

            return DateTime.Now;
        }

        public static void SetUseNetwork(bool useNetwork)
        {
            try
            {
                CreateUpdateValueKey(GetDockSettingsKey(true, SettingsModel.GetRegistryHive()), "UseNetworkLicences", useNetwork.ToString());
            }
            catch { }
        }

        /// <summary>
        /// Unlike SetUseNetwork, this setter and the next two have no try block, so a null key or a
        /// failed write reaches the caller as an exception.
        /// </summary>
        public static void SetStoreTabVisible(bool value)
        {
            CreateUpdateValueKey(GetDockSettingsKey(true, SettingsModel.GetRegistryHive()), "StoreTabVisible", value.ToString());
        }

        public static void SetUpdatePermissions(string value)
        {
            // The string is stored unchanged, and RetrieveEnumValue reads it back only if it is an
            // UpdateAction name or number.
            CreateUpdateValueKey(GetDockSettingsKey(true, SettingsModel.GetRegistryHive()), "UpdateSettings", value);
        }

        public static void SetDockDefaultVisible(bool value)
        {
            CreateUpdateValueKey(GetDockSettingsKey(true, SettingsModel.GetRegistryHive()), "DockDefaultVisible", value.ToString());
        }

        /// <summary>
        /// Opens KeyName with the requested access and, if it does not exist, creates it with
        /// CreateSubKey, which opens the new key writable even when writable is false. Exceptions,
        /// such as missing rights on LocalMachine, are logged with their message and stack trace
        /// and give null.
        /// </summary>
        private static RegistryKey RetrieveCreateRegisterKey(RegistryKey BaseKey, string KeyName, bool writable, Session session = null)
        {
            try
            {
                RegistryKey rk = BaseKey.OpenSubKey(KeyName, writable);

                var isFound = rk != null;

                session?.Log($"TOOlS4BIM DOCK : Registry key {KeyName} was found : {isFound}");

                if (rk != null)
                {
                    return rk;
                }

                rk = BaseKey.CreateSubKey(KeyName);

                return rk;
            }
            catch (Exception ex)
            {
                session?.Log("ERROR TOOlS4BIM DOCK : Tools4Bim Dock settings key " + KeyName + " access error:\n" + ex.Message + ".\nStack trace:\n" + ex.StackTrace);
            }

            return null;
        }

        /// <summary>
        /// Chooses the 64-bit registry view only when RevitBitVersion is exactly 64-bit. Otherwise
        /// RegistryView.Default follows the process bitness, so a 32-bit process sees the
        /// redirected 32-bit view.
        /// </summary>
        private static RegistryKey GetBaseRegisterKey(RegistryHive registryHive = RegistryHive.CurrentUser)

        {
            try
            {
                if (SettingsModel.RevitBitVersion == "64-bit")
                {
                    return RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
                }
                else
                {
                    return RegistryKey.OpenBaseKey(registryHive, RegistryView.Default);
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Stores value as a string (REG_SZ) under KeyName, replacing any existing value. BaseKey
        /// must be non-null and opened writable.
        /// </summary>
        public static void CreateUpdateValueKey(RegistryKey BaseKey, string KeyName, string value)
        {
            BaseKey.SetValue(KeyName, value);
        }
    }
}
