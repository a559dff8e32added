/*
 * Describes one extracted app as a generic tool and writes the two files that register it.
 * IsToolGeneric matches the app's GUID against the known profiles for its version and, on a match,
 * copies that profile's values onto this object. SetAddinDllData derives the assembly and class
 * names from the .addin path. CreateDtxFile and CreateAppIdTxtFile then write into a folder
 * whatever those two calls have set, with empty text for anything still null.
 */
using FenleTra.T4RDock.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenleTra.T4RDock.Services.Logger;

namespace FenleTra.T4RDock.Services.Installation.GenericTools
{
    public class GenericToolsProvider : IGenericToolsProfile
    {
        #region fields 
        private string _appShortName;
        private string _appName;
        private string _revitVersion;
        private string _dllFullPath;
        private string _className;
        private string _assemblyName;
        #endregion fields 

        #region IGenericToolsProfile

        public string AppGuid { get; set; }
        public string PackageGuid { get; set; }
        public string ComponentGuid { get; set; }
        public string Copyright { get; set; }
        public string AddinName { get; set; }
        public string LicenseNameTranslationKey { get; set; }
        public bool RestartAfterInstallRequired { get; set; }
        #endregion IGenericToolsProfile

        /// <summary>
        /// Replace swaps every occurrence of .addin anywhere in the path, not just the extension.
        /// Example: C:\Tools\Foo.addin gives _dllFullPath C:\Tools\Foo.dll, _assemblyName Foo.dll
        /// and _className Foo, with the class name taken from the original path.
        /// </summary>
        public void SetAddinDllData(string dllFullPath)
        {
            _dllFullPath = dllFullPath.Replace(".addin", ".dll");
            _assemblyName = Path.GetFileName(_dllFullPath);
            _className = Path.GetFileNameWithoutExtension(dllFullPath);
        }

        /// <summary>
        /// Takes the short name, name, version and GUID from an extracted AppModel; the other
        /// profile fields stay null until IsToolGeneric finds a match.
        /// </summary>
        public GenericToolsProvider(AppModel extractedApp)
        {
            _appShortName = extractedApp.AppShortName;
            _appName = extractedApp.Name;
            _revitVersion = extractedApp.RevitVersion;
            AppGuid = extractedApp.Guid;
        }

        public GenericToolsProvider(string appShortName, string name, string revitVersion, string guid)
        {
            _appShortName = appShortName;
            _appName = name;
            _revitVersion = revitVersion;
            AppGuid = guid;
        }

        /// <summary>
        /// Builds a fresh list of the known profiles for this app's version on each call; nothing
        /// is cached.
        /// </summary>
        public List<IGenericToolsProfile> GetToolsList()
        {
            GenericToolsProfilesProvider profilesProvider = new GenericToolsProfilesProvider(_revitVersion);
            return profilesProvider.GetGenericToolsData();
        }

        /// <summary>
        /// Returns true when the app's GUID equals the AppGuid of a known profile, and then copies
        /// that profile's values onto this object; otherwise the fields are left unchanged. Any
        /// exception is logged and the flag's current value is returned.
        /// </summary>
        public bool IsToolGeneric()
        {
            bool isGenericTool = false;
            try
            {
                isGenericTool = GetToolsList().Any(x => x.AppGuid == AppGuid);
                if (isGenericTool)
                {
                    // Builds the profile list a second time to fetch the match; the Any check
                    // above guarantees it is found.
                    var tool = GetToolsList().FirstOrDefault(x => x.AppGuid == AppGuid);
                    AppGuid = tool.AppGuid;
                    ComponentGuid = tool.ComponentGuid;
                    PackageGuid = tool.PackageGuid;
                    AddinName = tool.AddinName;
                    Copyright = tool.Copyright;
                    RestartAfterInstallRequired = tool.RestartAfterInstallRequired;
                    LicenseNameTranslationKey = tool.LicenseNameTranslationKey;
                }
                return isGenericTool;
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine("ErrId:ad89f036-504f-4bb3-89c8-96edab7c0591\nUnexpected error occurred", ex, 1);
            }
            return isGenericTool;
        }


        /// <summary>
        /// Creates or truncates Package.dtx in path and writes a package description with one
        /// component. The directory must exist, otherwise File.Create throws.
        /// </summary>
        public void CreateDtxFile(string path)
        {
            string fileName = "Package.dtx";
            string filePath = Path.Combine(path, fileName);

            // Creating and closing the stream first empties any existing file, so the appending
            // writer below starts from zero bytes instead of adding to old content.
            FileStream fs = File.Create(filePath);
            fs.Close();

            if (File.Exists(filePath))
            {
                using (var file = new StreamWriter(filePath, true))
                {
                    file.WriteLine("<?xml version=\"1.0\"?>");
                    file.WriteLine("<Package Title=\"" + _appShortName + "\" VersionMinor=\"15\" VersionBuild=\"11026\">");
                    // VersionMajor drops the first two characters of the version, so 2024 gives
                    // 24; a version shorter than two characters makes Substring throw.
                    file.WriteLine($"  <Definition Id=\"{PackageGuid}\" Owner=\"EXAMPLEVENDOR\" Solution=\"Tools 4 Revit\" Name=\"{_appName}\" VersionMajor=\"{_revitVersion.Substring(2)}\" />");
                    file.WriteLine("  <Parameters>");
                    file.WriteLine("    <Parameter Key=\"ContactSupportEmail\" Value=\"support@partner.example\" />");
                    file.WriteLine("    <Parameter Key=\"CopyrightLabel\" Value=\"" + Copyright + "\" />");
                    file.WriteLine("    <Parameter Key=\"ContactResellersUrl\" Value=\"www.partner.example\" />");
                    file.WriteLine("    <Parameter Key=\"tools4RevitLogo\" Value=\"False\" />");
                    file.WriteLine("    <Parameter Key=\"ContactWebUrl\" Value=\"www.partner.example\" />");
                    file.WriteLine("    <Parameter Key=\"LogoFileName\" Value=\"\" />");
                    file.WriteLine("    <Parameter Key=\"RegistrationEmail\" Value=\"activate@partner.example\" />");
                    file.WriteLine("    <Parameter Key=\"ContactEmail\" Value=\"info@partner.example\" />");
                    file.WriteLine("  </Parameters>");
                    file.WriteLine("  <Components>");
                    file.WriteLine("    <Component Title=\"" + _appShortName + "\" VersionMinor=\"15\" VersionBuild=\"11026\">");
                    file.WriteLine($"      <Definition Id=\"{ComponentGuid}\" Name=\"{_appName}\" VersionMajor=\"{_revitVersion.Substring(2)}\" />");
                    file.WriteLine("      <Parameters>");
                    file.WriteLine("        <Parameter Key=\"RibbonTabName\" Value=\"Not In Use\" />");
                    file.WriteLine("        <Parameter Key=\"AppShortName\" Value=\"" + _appShortName + "\" />");
                    file.WriteLine("        <Parameter Key=\"AppGuid\" Value=\"" + AppGuid + "\" />");
                    file.WriteLine("        <Parameter Key=\"DocableMenuClass\" Value=\"\" />");
                    // The class and assembly names come from SetAddinDllData and stay empty if it
                    // was not called first.
                    file.WriteLine("        <Parameter Key=\"ClassName\" Value=\"" + _className + "\" />");
                    file.WriteLine("        <Parameter Key=\"Assembly\" Value=\"" + _assemblyName + "\" />");
                    file.WriteLine("        <Parameter Key=\"DocableIcon\" Value=\"\" />");
                    // Status is Release followed by the full version, for example Release2024.
                    file.WriteLine("        <Parameter Key=\"Status\" Value=\"Release" + _revitVersion + "\" />");
                    file.WriteLine("      </Parameters>");
                    file.WriteLine("    </Component>");
                    file.WriteLine("  </Components>");
                    file.WriteLine("</Package>");
                }
            }
        }

        /// <summary>
        /// Creates or truncates AppId.txt in path and writes ComponentGuid followed by a line
        /// break, using the same empty-then-append steps as CreateDtxFile.
        /// </summary>
        public void CreateAppIdTxtFile(string path)
        {
            string fileName = "AppId.txt";
            string filePath = Path.Combine(path, fileName);

            FileStream fs = File.Create(filePath);
            fs.Close();

            if (File.Exists(filePath))
            {
                using (StreamWriter file = new StreamWriter(filePath, true))
                {
                    file.Write(string.Empty);
                    file.WriteLine(ComponentGuid);
                }
            }
        }
    }
}
