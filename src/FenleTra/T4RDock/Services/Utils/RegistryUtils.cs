/*
 * Opens registry keys along fixed paths under a hive read through the 64-bit view, and can create
 * them when asked. It also reads and writes string values and reshapes a GUID string. Each path
 * walk goes one level at a time through RetrieveCreateRegisterKey. That method opens each subkey
 * for writing and creates it when asked. On failure it logs, records the message and returns null,
 * which ends the walk with a null result. Intermediate keys held by using declarations are
 * disposed when the method returns. The final key is handed to the caller.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleTra.T4RDock.Services.Utils
{
    public static class RegistryUtils
    {
        /// <summary>
        /// Returns the value's string form. It returns an empty string when the value is missing or
        /// the read throws, which includes the case of a null key.
        /// </summary>
        public static string RetrieveRegisterValue(RegistryKey RegisterKey, string ValueName)
        {
            string ValueFound = "";
            try
            {
                // Read value
                Object returnValue = RegisterKey.GetValue(ValueName);
                if (returnValue != null) { ValueFound = returnValue.ToString(); }
            }
            catch { }
            return ValueFound;
        }
        public static RegistryKey GetBaseRegisterKey(RegistryHive registryHive = RegistryHive.CurrentUser)
        {
            // Registry64 is requested whatever the process bitness, so a 32-bit process still sees
            // the keys that are not redirected.
            return RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64);
        }
        /// <summary>
        /// Walks Software, Owner, LauncherName, Apps, the version key and then the GUID key, and
        /// returns null if any level is missing. Failure messages go to a local string and are
        /// dropped here. GetAppsRegistryKey instead reports them through its ref parameter.
        /// </summary>
        public static RegistryKey GetAppRegistryKey(RegistryHive registryHive,string revitVersion,string AppGuid,bool createIfNotExist)
        {
            string errorMessage = ""; 
            using RegistryKey baseKey = GetBaseRegisterKey(registryHive);
            if (baseKey != null)
            {
                using RegistryKey softwareRegistryKey = RetrieveCreateRegisterKey(
                        baseKey, Ac.Dock.AppRemover.Model.RegistyConstants.Software, createIfNotExist, ref errorMessage);
                if (softwareRegistryKey != null)
                {
                    using RegistryKey ownerRegistryKey = RetrieveCreateRegisterKey(
                        softwareRegistryKey, Ac.Dock.AppRemover.Model.RegistyConstants.Owner, createIfNotExist, ref errorMessage);
                    if (ownerRegistryKey != null)
                    {
                        using RegistryKey launcherRegistryKey = RetrieveCreateRegisterKey(
                            ownerRegistryKey, Ac.Dock.AppRemover.Model.RegistyConstants.LauncherName, createIfNotExist, ref errorMessage);
                        if (launcherRegistryKey != null)
                        {

                            using RegistryKey appsRegistryKey = RetrieveCreateRegisterKey(
                                launcherRegistryKey, Ac.Dock.AppRemover.Model.RegistyConstants.Apps, createIfNotExist, ref errorMessage);
                            if(appsRegistryKey != null)
                            {

                                using RegistryKey revitVersionRegistryKey = RetrieveCreateRegisterKey(
                                appsRegistryKey, revitVersion, createIfNotExist, ref errorMessage);
                                if(revitVersionRegistryKey != null)
                                {

                                    // Only this last key escapes the using scopes, so disposing it
                                    // is left to the caller.
                                    return RetrieveCreateRegisterKey(
                                    revitVersionRegistryKey, AppGuid, createIfNotExist, ref errorMessage);
                                
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        public static RegistryKey GetAppsRegistryKey(RegistryHive registryHive, string revitVersion, bool createIfNotExist, ref string errorMessage)
        {
            using RegistryKey baseKey = GetBaseRegisterKey(registryHive);
            if (baseKey != null)
            {
                using RegistryKey softwareRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(
                        baseKey, Ac.Dock.AppRemover.Model.RegistyConstants.Software, createIfNotExist, ref errorMessage);
                if (softwareRegistryKey != null)
                {
                    using RegistryKey ownerRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(
                        softwareRegistryKey, Ac.Dock.AppRemover.Model.RegistyConstants.Owner, createIfNotExist, ref errorMessage);
                    if (ownerRegistryKey != null)
                    {
                        using RegistryKey launcherRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(
                            ownerRegistryKey, Ac.Dock.AppRemover.Model.RegistyConstants.LauncherName, createIfNotExist, ref errorMessage);
                        if (launcherRegistryKey != null)
                        {
                            using RegistryKey appsRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(
                                launcherRegistryKey, Ac.Dock.AppRemover.Model.RegistyConstants.Apps, createIfNotExist, ref errorMessage);
                            if (appsRegistryKey != null)
                            {
                                // This key is declared without using, so it stays open for the
                                // caller while its parent keys are disposed on return.
                                RegistryKey revitVersionRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(
                                appsRegistryKey, revitVersion, createIfNotExist, ref errorMessage);
                                if (revitVersionRegistryKey != null)
                                {
                                    return revitVersionRegistryKey;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Retrieves the installed tools registry key.
        /// </summary>
        /// <returns></returns>
        public static RegistryKey GetInstalledToolsRegistryKey()
        {
            string errorMessage = "";
            // The hive comes from SettingsModel. Every level is created when absent, because
            // create is always passed as true.
            RegistryKey baseKey = GetBaseRegisterKey(FenleTra.MsiAppInstaller.Models.SettingsModel.GetRegistryHive());
            if (baseKey != null)
            {
                RegistryKey softwareRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(
                        baseKey, Ac.Dock.AppRemover.Model.RegistyConstants.Software, true, ref errorMessage);
                if (softwareRegistryKey != null)
                {
                    // The inner call's result feeds the outer one. If the inner call returns null,
                    // the outer OpenSubKey throws, and RetrieveCreateRegisterKey catches that,
                    // logs it and returns null.
                    RegistryKey installedToolsLogRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(
                       RegistryUtils.RetrieveCreateRegisterKey(
                           softwareRegistryKey, Ac.Dock.AppRemover.Model.RegistyConstants.ToolsInstalledLogFolder, true, ref errorMessage),
                           Ac.Dock.AppRemover.Model.RegistyConstants.ToolsInstalledLogSubFolder, true, ref errorMessage);

                    if (installedToolsLogRegistryKey != null)
                    {
                        // The version number becomes a hexadecimal key name, so "2024" becomes
                        // "7E8". A value that is not numeric makes int.Parse throw out of this
                        // method.
                        RegistryKey revitVersionRegistryKey = RegistryUtils.RetrieveCreateRegisterKey(
                        installedToolsLogRegistryKey, 
                        int.Parse(Ac.Dock.AppRemover.Model.RegistyConstants.CurrentRevitVersion).ToString("X"), true, ref errorMessage);

                        return revitVersionRegistryKey;
                    }
                }
            }
            return null;
        }

        public static RegistryKey RetrieveCreateRegisterKey(RegistryKey BaseKey, string KeyName, bool create, ref string errorMessage)
        {
            RegistryKey returnKey = null;
            try
            {
                // Open current user with base path
                returnKey = BaseKey.OpenSubKey(KeyName, true);
                // When exactly "SOFTWARE" is not found, one more attempt is made with "Software".
                if (returnKey == null && KeyName == "SOFTWARE") returnKey = BaseKey.OpenSubKey("Software", true);
                // The key is created only when both open attempts returned null and create is
                // true.
                if (returnKey == null & create) returnKey = BaseKey.CreateSubKey(KeyName);
            }
            catch (Exception exc) 
            {
                // Failures go to the file log and to CommonMemLog. The second write has its own
                // try, so a failure there cannot escape. The message is also copied to
                // errorMessage for the caller.
                FenleTra.T4RDock.Services.Logger.LoggerInternal.WriteLine("ErrId:89eedb20d1a24346a49cf84ceaebfa54\nUnexpected error occurred", exc, 1);
                try
                {
                    Ac.Logging.CommonMemLog.WriteLine( "Retrieve create registry key." + "Error:\n" + exc.Message);
                }
                catch { }
                errorMessage = exc.Message;
                returnKey = null; 
            }
            return returnKey; 
        }

        /// <summary>
        /// Stores the value as a string, creating the named value or overwriting it. The key must
        /// be open for writing, and exceptions are not caught here.
        /// </summary>
        public static void CreateUpdateValueKey(RegistryKey BaseKey,string KeyName,string value)
        {
            BaseKey.SetValue(KeyName, value);
        }

        /// <summary>
        /// Transform guid to formated hex based string.
        /// Autodesk convertes guid to hex based together with formatting. the format - (part1 + part2) - (part3 + part4) - (part4 + part5)
        /// </summary>
        /// <param name="guid">The guid.</param>
        /// <returns></returns>
        public static string TransformGuidToHexBasedString(string guid)
        {
            string hex = string.Empty;
            try
            {
                // Only the 36-character 8-4-4-4-12 form passes. A braced GUID or one without
                // dashes gives an empty string.
                if (guid.Length != 36)
                {
                    return hex;
                }
                var guidParts = guid.Split('-').ToList();

                if (guidParts.Count != 5)
                {
                    return hex;
                }
                List<System.Numerics.BigInteger> guidBigIntegerList = new List<System.Numerics.BigInteger>();
                foreach (var part in guidParts)
                {
                    // Each part is parsed as hexadecimal. A character that is not hex throws
                    // FormatException, which is caught below and leaves the result empty.
                    System.Numerics.BigInteger bigInteger = System.Numerics.BigInteger.Parse(part, System.Globalization.NumberStyles.HexNumber);

                    guidBigIntegerList.Add(bigInteger);
                }

                if (guidBigIntegerList.Count != 5)
                {
                    return hex;
                }
                // Example: "12345678-1234-1234-1234-123456789012" gives the sums 123468AC, 2468
                // and 12345678A246. These are joined as "123468AC-2468-12345678A246", and the
                // third part sums the zero-based parts 3 and 4.
                System.Numerics.BigInteger hexpart1 = guidBigIntegerList[0] + guidBigIntegerList[1];
                System.Numerics.BigInteger hexpart2 = guidBigIntegerList[2] + guidBigIntegerList[3];
                System.Numerics.BigInteger hexpart3 = guidBigIntegerList[3] + guidBigIntegerList[4];

                hex = hexpart1.ToString("X") + "-" + hexpart2.ToString("X") + "-" + hexpart3.ToString("X");


            }
            catch { }
            return hex;
        }
    }
}
