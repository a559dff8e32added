/*
 * Gives each generic tool profile its per-version package and component GUIDs. A derived profile
 * hands a version string and its GUID table to the base constructor, which copies the first
 * matching entry's GUIDs before the derived constructor sets the other fields.
 */
using FenleTra.T4RDock.Services.Installation.GenericTools.Profiles;
using System.Collections.Generic;
using System.Linq;

namespace FenleTra.T4RDock.Services.Installation.GenericTools
{
    /// <summary>
    /// One row of a GUID table: the version it applies to and that version's package and component
    /// GUIDs.
    /// </summary>
    public class GenericToolGuidsModel
    {
        public string RevitVersion { get; set; }
        public string PackageGuid { get; set; }
        public string ComponentGuid { get; set; }
    }

    public class GenericToolsProfileBase : IGenericToolsProfile
    {
        public string AppGuid { get; set; }
        public string PackageGuid { get; set; }
        public string ComponentGuid { get; set; }
        public string Copyright { get; set; }
        public string AddinName { get; set; }
        public string LicenseNameTranslationKey { get; set; }
        public bool RestartAfterInstallRequired { get; set; }

        private List<GenericToolGuidsModel> _guidList = new List<GenericToolGuidsModel>();
        public GenericToolsProfileBase(string revitVersion, List<GenericToolGuidsModel> guidList)
        {
            SetGuidsForCurrentRevitVersion(revitVersion, guidList);
        }

        /// <summary>
        /// Uses an exact string match and the first hit wins; with no match both GUIDs keep their
        /// prior values, which are null right after construction.
        /// </summary>
        public void SetGuidsForCurrentRevitVersion(string revitVersion, List<GenericToolGuidsModel> guidList)
        {
            GenericToolGuidsModel guids = guidList.FirstOrDefault(x => x.RevitVersion == revitVersion);
            if (guids != null)
            {
                PackageGuid = guids.PackageGuid;
                ComponentGuid = guids.ComponentGuid;
            }
        }
    }
}
