/*
 * Holds the Dock's program name, manufacturer name, GUID and the paths it reads config from, all
 * set once by the static constructor when the class is first used. The constructor takes the
 * assembly and install locations from PathLocator. It then derives the default config from the
 * install folder and the per-user config under roaming AppData. AssemblyPath and InstallFolder
 * have setters, but assigning them later does not recompute DefaultUserConfig, which has already
 * been derived.
 */
using Ac.Dock.AppRemover.Model;
using FenleTra.T4RDock.Services.Utils;
using System;
using System.IO;
using System.Reflection;

namespace FenleTra.MsiAppInstaller.Models
{
    public static class ConstantsModel
    {
        private static String icProgramName;
        private static String icManufacturerName;
        private static Guid icSmartRevitDockGuid;

        private static Uri icAssemblyPath;
        private static Uri icInstallFolder;
        private static Uri icDefaultUserConfig;
        private static Uri icUserConfig;


        static ConstantsModel()
        {
            icProgramName = "Tools4BimDock";
            icManufacturerName = "Example Vendor";
            icSmartRevitDockGuid = new Guid("{3688F901-5DF7-4251-827B-47976FF5EF5A}");
            icAssemblyPath = PathLocator.GetAssemblyPath();
            icInstallFolder = PathLocator.GetInstallLocation();

            // The relative path resolves by Uri rules, so the install folder Uri needs a trailing
            // separator for Config to sit inside it.
            icDefaultUserConfig = new Uri(icInstallFolder, "Config\\DefaultUserConfig.xml");
            // This must come after icManufacturerName is assigned, because ManufacturerName reads
            // that field. The result is AppData\manufacturer\Tools4BimDock\version\UserConfig.xml,
            // built as an absolute path.
            icUserConfig = new Uri(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + ManufacturerName + "\\" + icProgramName + "\\" + AppInstallConstants.CurrentRevitVersion + "\\UserConfig.xml");
        }

        public static String ProgramName
        {
            get { return icProgramName; }
        }

        public static String ManufacturerName
        {
            get { return icManufacturerName; }
        }

        #region Path and Folder Properties
        /// <summary>
        /// Gets or Sets the Assembly path
        /// </summary>
        public static Uri AssemblyPath
        {
            get { return icAssemblyPath; }
            set { icAssemblyPath = value; }
        }

        /// <summary>
        /// Gets or Sets the installation location
        /// </summary>
        public static Uri InstallFolder
        {
            get { return icInstallFolder; }
            set { icInstallFolder = value; }
        }

        public static Uri DefaultUserConfig
        {
            get { return icDefaultUserConfig; }
        }

        public static Uri UserConfig
        {
            get { return icUserConfig; }
        }

        /// <summary>
        /// Gets the guid of the SmartRevit Dock
        /// </summary>
        public static System.Guid SmartRevitDockGuid
        {
            get { return icSmartRevitDockGuid; }
        }

        #endregion
    }
}
