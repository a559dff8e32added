// Stand-in for the maker's Ac.Dock.AppRemover library: the Dock's registry names and the install-info file an uninstall reads.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Ac.Dock.AppRemover.Model
{
    public static class RegistyConstants
    {
        public const string CurrentRevitVersion = "2021";
        public const string Vendor = "PELRELIA";
        public const string Software = "SOFTWARE";
        public const string Owner = Vendor;
        public const string LauncherName = "Tools4BimDock";
        public const string Apps = "Apps";
        public const string PathToKeys = Software + "\\" + Owner + "\\" + LauncherName + "\\" + Apps + "\\" + CurrentRevitVersion;
        public const string ToolsInstalledLogFolder = "Autodesk";
        public const string ToolsInstalledLogSubFolder = "Revit";
    }
}

namespace Ac.Dock.AppRemover.Model.Install
{
    public class InstallInfo
    {
        public const string FileName = "InstallInfo.xml";

        public List<string> CopiedFiles { get; set; } = new List<string>();
        public List<string> UsedRootFolders { get; set; } = new List<string>();
        public List<string> UsedRootRegistryKeys { get; set; } = new List<string>();
        public List<string> AddedRegistryKeys { get; set; } = new List<string>();

        /// <summary>Loads the install info of a file or of a folder; with lookupInFolder, a folder without one is described by its files.</summary>
        public static InstallInfo Load(string path, bool lookupInFolder, out string infoFile)
        {
            infoFile = Directory.Exists(path) ? Path.Combine(path, FileName) : path;
            if (File.Exists(infoFile))
            {
                using (var stream = File.OpenRead(infoFile))
                    return (InstallInfo)new XmlSerializer(typeof(InstallInfo)).Deserialize(stream);
            }
            return lookupInFolder && Directory.Exists(path) ? LookupForInfo(path) : null;
        }

        /// <summary>The install info of an installed folder: its own file, or all the files it holds.</summary>
        public static InstallInfo LookupForInfo(string folder)
        {
            if (!Directory.Exists(folder)) return null;
            var found = Directory.GetFiles(folder, FileName, SearchOption.AllDirectories).FirstOrDefault();
            if (found != null) return Load(found, false, out _);
            var info = new InstallInfo { UsedRootFolders = { folder } };
            info.CopiedFiles.AddRange(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
            info.CopiedFiles.Add(Path.Combine(folder, FileName));
            return info;
        }

        public void Save(string infoFile)
        {
            using (var stream = File.Create(infoFile))
                new XmlSerializer(typeof(InstallInfo)).Serialize(stream, this);
        }
    }
}
