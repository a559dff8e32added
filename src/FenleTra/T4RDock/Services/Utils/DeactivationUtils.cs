/*
 * Keeps deactivated license keys in a per-version .dat file under common application data, stored
 * as one continuous string with dashes removed. AddLicenseKeyToFile appends a key's dashless form.
 * RemoveLicenseKeyFromFile deletes every occurrence of that form. GetDeactivatedLicensesKeys cuts
 * the text into 25-character keys and rebuilds each as five dash-separated groups.
 */
using FenleTra.T4RDock.Models.Constants;

namespace FenleTra.T4RDock.Services.Utils
{
    public static class DeactivationUtils
    {
        //deactivated licenses key stored in a file

        private static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PELRELIA", DockConstant.FolderDockTools, DockConstant.CurrentRevitVersion, $"{DockConstant.CurrentRevitVersion}" + ".dat");

        public static List<string> GetDeactivatedLicensesKeys()
        {
            var licenseKeys = new List<string>();
            try
            {
                if (!File.Exists(path)) return licenseKeys;

                string content = File.ReadAllText(path);
                if (string.IsNullOrEmpty(content)) return licenseKeys;

                // A length of 50 gives 2 keys. A length of 51 fails the check, so the problem is
                // logged and an empty list is returned.
                var contentLength = content.Length / 25;
                if (content.Length == 25 * contentLength)
                {
                    var keys = SplitStringToGroups(content, 25);
                    foreach (var key in keys)
                    {
                        // A 25-character key becomes five 5-character groups joined with dashes,
                        // for example "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE".
                        string licenseKey = String.Join("-", SplitStringToGroups(key, 5));
                        licenseKeys.Add(licenseKey);
                    }
                }
                else
                {
                    Logger.LoggerInternal.WriteLine("ErrId:96f46ac0-34e4-4ce1-82a9-65a0da391a77\nError in creating Deactivated licenses list");
                }
            }
            catch (Exception ex)
            {
                //catch any error
                Logger.LoggerInternal.WriteLine("ErrId:6a2688ab-ebad-41e4-8c87-908bae32e85e\nError when creating Deactivated licenses list", ex);
            }
            return licenseKeys;
        }
        private static IEnumerable<string> SplitStringToGroups(string str, int chunkSize)
        {
            // Integer division drops any trailing characters shorter than one chunk.
            return Enumerable.Range(0, str.Length / chunkSize)
            .Select(i => str.Substring(i * chunkSize, chunkSize));
        }

        public static void AddLicenseKeyToFile(string licenseKey)
        {
            // Only the file is created here, so the folder must already exist or File.Create
            // throws.
            if (!File.Exists(path))
                File.Create(path).Close();

            string content = File.ReadAllText(path) + licenseKey.Replace("-", string.Empty);
            if (File.Exists(path))
            {
                File.WriteAllText(path, content);
            }
        }

        public static void RemoveLicenseKeyFromFile(string licenseKey)
        {
            if (!File.Exists(path))
                return;

            string content = File.ReadAllText(path);

            if (File.Exists(path))
            {
                // Every occurrence of the dashless key is removed, not just the first.
                File.WriteAllText(path, content.Replace(licenseKey.Replace("-", string.Empty), string.Empty));
            }
        }
    }
}
