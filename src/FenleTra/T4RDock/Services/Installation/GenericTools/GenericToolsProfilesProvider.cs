/*
 * Builds the fixed set of three known generic tool profiles for the version string given at
 * construction. Each call to GetGenericToolsData creates new profile objects, so their GUIDs are
 * looked up again for that version every time.
 */
using FenleTra.T4RDock.Services.Installation.GenericTools.Profiles;
using System.Collections.Generic;

namespace FenleTra.T4RDock.Services.Installation.GenericTools
{
    public class GenericToolsProfilesProvider
    {
        private string _revitVersion;
        public GenericToolsProfilesProvider(string revitVersion)
        {
            _revitVersion = revitVersion;
        }

        public List<IGenericToolsProfile> GetGenericToolsData()
        {
            return new List<IGenericToolsProfile>()
            {
                new GenericToolProfileIxsatoExternalApp2(_revitVersion),
                new GenericToolProfileValrizoT4RBronzeSilverSuite(_revitVersion),
                new GenericToolProfilePelvodorIcs(_revitVersion)
            };
        }
    }
}
