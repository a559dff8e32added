/*
 * Builds paths to files in a per-version folder under the user's roaming application data, and
 * creates that folder when it is missing. When the named file already exists, the FileExistsAction
 * decides what happens: delete it, pick a free numbered name, or trim it to its newest lines.
 * GetFileFullPath first strips angle brackets with PrepareFileName and uses DeleteFile for plain
 * deletion, which logs failures instead of throwing them. Any failure while building the path ends
 * in an empty string, so callers must check for it.
 */
using FenleTra.MsiAppInstaller;
using FenleTra.T4RDock.Models.Constants;

namespace FenleTra.T4RDock.Services.Utils
{
    public static class ApplicationDataUtils
    {
        /// <summary>
        /// Returns the chosen full path, which may differ from the requested name when an indexed
        /// name is picked, or returns an empty string on failure.
        /// </summary>
        public static string GetFileFullPath(string fileName, FileExistsAction fileExistsAction)
        {
            try
            {
                // A null fileName throws here, which the outer catch turns into an empty string.
                fileName = PrepareFileName(fileName);
                //path 
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), DockConstant.FolderDockTools);
                // Each CurrentRevitVersion value gets its own subfolder, so versions never share
                // files.
                path = Path.Combine(path, AppInstallConstants.CurrentRevitVersion);

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                var fullFileName = Path.Combine(path, fileName);
                // If the file does not exist, the action is ignored and the plain path is
                // returned.
                if (File.Exists(fullFileName))
                {
                    switch (fileExistsAction)
                    {
                        case FileExistsAction.Delete:
                            // DeleteFile swallows errors, so the returned path can still point at
                            // an existing file.
                            DeleteFile(fullFileName);
                            break;
                        case FileExistsAction.DeleteOrAddIndex:
                            Boolean fileAvailable = false;
                            try
                            {
                                // The indexed-name search below only runs when deletion throws; a
                                // successful delete keeps the original name.
                                File.Delete(fullFileName);
                            }
                            catch (Exception ex)
                            {
                                Logger.LoggerInternal.WriteLine("ErrId:6208021ffe8c446fb3da3bb48058d5c6\nUnexpected error occurred", ex);
                                Int32 index = 1;
                                while (fileAvailable == false)
                                {
                                    // For "log.txt" this tries "log1.txt", "log2.txt" and so on,
                                    // stopping at the first name that does not exist.
                                    var newFileName = Path.GetFileNameWithoutExtension(fileName) + index.ToString() + Path.GetExtension(fileName);
                                    fullFileName = Path.Combine(path, newFileName);
                                    index++;
                                    fileAvailable = !File.Exists(fullFileName);
                                }
                            }
                            break;
                        case FileExistsAction.AddIndex:
                            {
                                Int32 index = 1;
                                // fileAvailable is declared in the previous case's section, and
                                // that declaration's initializer does not run when this case is
                                // taken, so it must be assigned here.
                                fileAvailable = false;
                                while (fileAvailable == false)
                                {
                                    var newFileName = Path.GetFileNameWithoutExtension(fileName) + index.ToString() + Path.GetExtension(fileName);
                                    fullFileName = Path.Combine(path, newFileName);
                                    index++;
                                    fileAvailable = !File.Exists(fullFileName);
                                }
                            }
                            break;
                        case FileExistsAction.RemoveOlderLines:
                            try
                            {
                                if (File.Exists(fullFileName))
                                {
                                    Int32 maxLinesCount = 40000;
                                    Int32 lines = 20000;
                                    Int32 remainingLines = 0;

                                    // Lines are counted by streaming, and the whole file is read
                                    // into memory only when it needs trimming.
                                    Int32 fileLinesCount = File.ReadLines(fullFileName).Count();
                                    if (fileLinesCount > maxLinesCount)
                                    {
                                        // This value is the number of lines skipped: 45,000 lines
                                        // gives 25,000 skipped, which keeps the last 20,000. A
                                        // file of 40,000 lines or fewer is left untouched.
                                        remainingLines = fileLinesCount - lines;
                                        String[] file = File.ReadAllLines(fullFileName);
                                        File.WriteAllLines(fullFileName, file.Skip(remainingLines));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.LoggerInternal.WriteLine("ErrId:e570ee46b-35f4-439f-9d02-383a7a4d7708\nRemove overflow logFile lines error", ex);
                            }
                            break;
                    }
                }
                return fullFileName;
            }
            catch
            {
            }

            // This is reached only through the empty catch above.
            return string.Empty;
        }

        public static string PrepareFileName(string fileName) => fileName.Replace("<", "").Replace(">", "");


        public static void DeleteFile(string fullFileName)
        {
            try
            {
                File.Delete(fullFileName);
            }
            catch (Exception ex)
            {
                Logger.LoggerInternal.WriteLine("ErrId:71fc135c80374244b39ed01150268003\nUnexpected error occurred", ex);
            }
        }
    }
}
