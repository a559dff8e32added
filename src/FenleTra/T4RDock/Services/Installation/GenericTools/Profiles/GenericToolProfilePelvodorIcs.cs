using FenleTra.T4RDock.Services.Installation.GenericTools;
using System.Collections.Generic;

namespace FenleTra.T4RDock.Services.Installation.GenericTools.Profiles
{
    public class GenericToolProfilePelvodorIcs : GenericToolsProfileBase
    {
        /// <summary>
        /// If the version has no row in the table, PackageGuid and ComponentGuid remain null, but
        /// the fixed fields are set all the same.
        /// </summary>
        public GenericToolProfilePelvodorIcs(string revitVersion)
            : base(revitVersion, GetGuidList())
        {
            InitializeData();
        }

        private void InitializeData()
        {
            AppGuid = "62822f68-62c9-4dcd-ad85-5e8c8359e6a1";
            Copyright = "Copyright ©  2022 ExampleVendor";
            AddinName = "510.Ac.Revit.InfiniClassifier.addin";
            LicenseNameTranslationKey = "labelPelvodorLicense";
            RestartAfterInstallRequired = false;
        }

        /// <summary>
        /// This list is static and shared by all instances of this profile.
        /// </summary>
        private static List<GenericToolGuidsModel> _guidList = new List<GenericToolGuidsModel>();
        /// <summary>
        /// Appends the table rows to the shared list and hands it to the base constructor to search
        /// by version.
        /// </summary>
        private static List<GenericToolGuidsModel> GetGuidList()
        {
            _guidList.Add(new GenericToolGuidsModel() { RevitVersion = "2020", PackageGuid = "b86d357a-bc76-4004-87df-d437e2861099", ComponentGuid = "3457efa9-6878-42e7-943d-ca95671d8578" });
            _guidList.Add(new GenericToolGuidsModel() { RevitVersion = "2021", PackageGuid = "2637d898-7297-44df-940f-86685ece593c", ComponentGuid = "b414ae98-9b73-4411-8b1b-e4b700af1123" });
            _guidList.Add(new GenericToolGuidsModel() { RevitVersion = "2022", PackageGuid = "fbfbd273-a6d5-4a06-b7ed-903717b1c46e", ComponentGuid = "6eff365d-a4ef-4693-b5d4-d50a0fe73cc8" });
            _guidList.Add(new GenericToolGuidsModel() { RevitVersion = "2023", PackageGuid = "b25bb0d5-c175-43d4-93e3-aa640f378592", ComponentGuid = "6bc8fd38-c54c-4238-92fc-69de90a52d18" });
            _guidList.Add(new GenericToolGuidsModel() { RevitVersion = "2024", PackageGuid = "b20e75c2-35a3-467e-adbc-aeee616ae10c", ComponentGuid = "47f7c297-3411-4a36-b7bb-447ea4b356a5" });
            _guidList.Add(new GenericToolGuidsModel() { RevitVersion = "2025", PackageGuid = "e2c7a42d-bb1a-4505-bc17-b10671dbeb45", ComponentGuid = "1cb702f0-cb3e-44c8-a529-ff52f37d7c86" });
            return _guidList;
        }
    }
}
