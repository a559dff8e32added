/*
 * Reverses an installation recorded in an InstallInfo. It deletes the copied files, then removes
 * the folders and registry keys the install used, but only once they are empty. Info is set once
 * at construction. The folder and registry steps return an InstallResult and store a text in
 * ErrorMessage on the first error they do not ignore, while per-file failures are only logged. A
 * separate static helper removes older version folders of a tool and swallows every error.
 */
using Ac.Dock.AppRemover.Model;
using Ac.Dock.AppRemover.Model.Install;
using Ac.Logging;
using FenleTra.T4RDock.Services.Logger;
using FenleTra.T4RDock.Services.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace FenleTra.T4RDock.Services.Installation
{
    public class UninstallService
    {
        /// <summary>
        /// Record of what the install added; when it is null, UninstallApp does nothing.
        /// </summary>
        public InstallInfo Info;
        private string ErrorMessage;
        public UninstallService() { }

        /// <summary>
        /// Loads the record from pathToUninstallInfo; when that yields null and a folder is given,
        /// it falls back to looking the record up in installedAppVersionFolder.
        /// </summary>
        public UninstallService(string pathToUninstallInfo, string installedAppVersionFolder)
        {
            string errMessage = "";
            Info = InstallInfo.Load(pathToUninstallInfo, true, out errMessage);
            if (Info == null && !string.IsNullOrWhiteSpace(installedAppVersionFolder))
                Info = InstallInfo.LookupForInfo(installedAppVersionFolder);
        }

        public UninstallService(InstallInfo installInfo)
        {
            Info = installInfo;
        }

        /// <summary>
        /// Deletes files, then folders, then registry keys, with errors not ignored. Files go first
        /// so their folders can be empty when the folder step checks them. The registry step runs
        /// whatever the folder step returns, and localMachineMode picks the machine-wide or the
        /// per-user hive.
        /// </summary>
        public void UninstallApp(List<string> foldersToDelete, bool localMachineMode)
        {
            if (Info != null)
            {
                bool ignoreErrors = false;

                DeleteCopiedFiles();
                DeleteUsedRootFolders(ignoreErrors);

                DeleteRegistryInformation(ignoreErrors, localMachineMode, Info.AddedRegistryKeys, Info.UsedRootRegistryKeys);

                CommonMemLog.WriteLine(".UnInstall() completing.");
            }
        }

        /// <summary>
        /// Deletes each recorded file that still exists; a failure is logged and the loop moves on,
        /// so one locked file does not stop the rest.
        /// </summary>
        private void DeleteCopiedFiles()
        {
            foreach (string copiedFile in Info.CopiedFiles)
            {
                try
                {
                    if (File.Exists(copiedFile))
                    {
                        File.Delete(copiedFile);
                        CommonMemLog.WriteLine(".DeleteCopiedFiles() deleted file '" + copiedFile + "'.");
                    }
                }
                catch (Exception exception)
                {
                    LoggerInternal.WriteLine("ErrId:b24ca864c77d4502a8d9814e7310b370\nUnexpected error occurred.\nDeleteCopiedFiles() failed to delete file " + copiedFile, exception, 1);
                    CommonMemLog.WriteLine(".DeleteCopiedFiles() failed to delete file '" + copiedFile + "'.");
                    CommonMemLog.WriteLine(".DeleteCopiedFiles() exception " + exception.ToString() + ".");
                }
            }
        }

        /// <summary>
        /// Cleans each recorded root folder in order and stops at the first one that does not
        /// complete, returning its result and leaving later folders untouched.
        /// </summary>
        private InstallResult DeleteUsedRootFolders(bool ignoreErrors)
        {
            CommonMemLog.WriteLine(".DeleteUsedRootFolders('" + ignoreErrors.ToString() + "').");
            foreach (string path in Info.UsedRootFolders)
            {
                InstallResult result = DeleteEmptyFolders(path, ignoreErrors);
                if (result != InstallResult.Completed) return result;
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// Removes path and its subfolders only where they hold no files, children first. Example:
        /// in root\a\b, where b is empty and a holds only b, it deletes b, then a, then root if
        /// root is now empty; a folder holding a file stays, and so do all its ancestors.
        /// </summary>
        private InstallResult DeleteEmptyFolders(string path, bool ignoreErrors)
        {
            CommonMemLog.WriteLine(".DeleteEmptyFolders('" + path + "','" + ignoreErrors.ToString() + "').");
            try
            {
                if (Directory.Exists(path))
                {
                    string[] directories = Directory.GetDirectories(path);

                    foreach (string subDirPath in directories)
                    {
                        // A failed child aborts the whole walk; with ignoreErrors true a child
                        // always reports Completed, so the walk goes on.
                        InstallResult result = DeleteEmptyFolders(subDirPath, ignoreErrors);

                        if (result != InstallResult.Completed) return result;
                    }
                }
            }
            catch (Exception exception)
            {
                LoggerInternal.WriteLine("ErrId:98e8216a4f2f475391eaa15da2f4be77\nUnexpected error occurred\nError deleting file - " + path, exception, 1);
                if (!ignoreErrors)
                {
                    ErrorMessage = string.Format("Error deleting file - {0} . Error message - {1}", path, exception.Message);
                    return InstallResult.Failed;
                }
            }
            try
            {
                // This is checked after the recursion because the child deletions may have just
                // emptied this folder.
                if (Directory.Exists(path) && (Directory.GetFiles(path).Length == 0) && (Directory.GetDirectories(path).Length == 0))
                {
                    // The delete is non-recursive, so it throws rather than removing anything that
                    // appeared in the folder meanwhile.
                    Directory.Delete(path, false);
                    CommonMemLog.WriteLine(".DeleteEmptyFolders() deleted folder '" + path + "'.");
                }
            }
            catch (Exception exception)
            {
                LoggerInternal.WriteLine("ErrId:39ff9f7eeeb340c0b81d8546f2463f13\nUnexpected error occurred\n.DeleteEmptyFolders() failed to delete folder " + path, exception, 1);
                CommonMemLog.WriteLine(".DeleteEmptyFolders() failed to delete folder '" + path + "'.");
                CommonMemLog.WriteLine(".DeleteEmptyFolders() exception " + exception.ToString() + ".");
                if (!ignoreErrors)
                {
                    ErrorMessage = string.Format("Error deleting file - {0} . Error message - {1}", path, exception.Message);
                    return InstallResult.Failed;
                }
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// Deletes the named keys under RegistyConstants.PathToKeys, then prunes the chain of root
        /// keys wherever a level has no subkeys left. With ignoreErrors false, the first failure
        /// sets ErrorMessage and returns Failed, so all later keys are skipped.
        /// </summary>
        public InstallResult DeleteRegistryInformation(bool ignoreErrors, bool localMachineMode, List<string> deleteKeys, List<string> usedRootRegistryKeys)
        {
            CommonMemLog.WriteLine(".DeleteRegistryInformation('" + ignoreErrors.ToString() + "').");

            using var hkey = RegistryUtils.GetBaseRegisterKey(localMachineMode ? Microsoft.Win32.RegistryHive.LocalMachine : Microsoft.Win32.RegistryHive.CurrentUser);

            if (deleteKeys != null && deleteKeys.Count > 0)
            {
                foreach (string usedRegistryKeys in deleteKeys)
                {
                    // Each entry is relative to RegistyConstants.PathToKeys and is joined to it
                    // with a backslash.
                    string keyPath = RegistyConstants.PathToKeys + "\\" + usedRegistryKeys;
                    try
                    {
                        using var subKey = hkey.OpenSubKey(keyPath);
                        if (subKey != null)
                        {
                            // DeleteSubKeyTree removes the key together with all its subkeys and
                            // values; keys that do not exist are skipped.
                            hkey.DeleteSubKeyTree(keyPath);
                            CommonMemLog.WriteLine(".DeleteRegistryInformation() deleted key '" + keyPath + "'.");
                        }
                    }
                    catch (Exception exception)
                    {
                        LoggerInternal.WriteLine("ErrId:98d9008805f244d2ae1b47a7b1f6576a\nUnexpected error occurred\nDeleteRegistryInformation() failed to delete registry key " + keyPath, exception, 1);
                        if (!ignoreErrors)
                        {
                            CommonMemLog.WriteLine(".DeleteRegistryInformation() failed to delete registry key '" + keyPath + "'.");
                            CommonMemLog.WriteLine(".DeleteRegistryInformation() exception " + exception.ToString() + ".");
                            ErrorMessage = string.Format("Error deleting registry key - {0} . Error message - {1}", keyPath, exception.Message);
                            return InstallResult.Failed;

                        }
                    }
                }
            }

            // Each entry is one level of a single key path, so the list is read as a chain from
            // outer to inner.
            if (usedRootRegistryKeys != null && usedRootRegistryKeys.Count > 0)
            {
                string path = "";
                // Walks the chain from the top, extending path one level at a time. It deletes the
                // first level found with no subkeys, then resets path and starts over. Example
                // with entries A, B and C, where C is the only leaf: pass one deletes A\B\C, pass
                // two deletes A\B and pass three deletes A. Pass four opens nothing, ends with
                // path A\B\C and leaves the loop.
                while (string.IsNullOrEmpty(path))
                {
                    foreach (string usedRegistryKeys in usedRootRegistryKeys)
                    {
                        path = Path.Combine(path, usedRegistryKeys);
                        using var rKey = hkey.OpenSubKey(path, Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree);
                        // Only subkeys are counted, so a key holding values but no subkeys is
                        // still deleted.
                        if (rKey != null && rKey.SubKeyCount == 0)
                        {
                            try
                            {
                                hkey.DeleteSubKeyTree(path);
                                CommonMemLog.WriteLine(".DeleteRegistryInformation() deleted key '" + path + "'.");
                                // Emptying path restarts the outer loop, so the parent is
                                // rechecked now that its child is gone.
                                path = "";
                                break;
                            }
                            catch (Exception exception)
                            {
                                LoggerInternal.WriteLine("ErrId:d2829936e7d448fb86d63ff5d999700c\nUnexpected error occurred\nDeleteRegistryInformation() failed to delete registry key " + path, exception, 1);
                                if (!ignoreErrors)
                                {
                                    CommonMemLog.WriteLine(".DeleteRegistryInformation() failed to delete registry key '" + path + "'.");
                                    CommonMemLog.WriteLine(".DeleteRegistryInformation() exception " + exception.ToString() + ".");
                                    ErrorMessage = string.Format("Error deleting registry key - {0} . Error message - {1}", path, exception.Message);
                                    return InstallResult.Failed;

                                }
                            }
                        }
                    }
                }
            }
            return InstallResult.Completed;
        }

        /// <summary>
        /// Keeps only the productVersion folder under rootFolder\toolsFolder\revitVersion\appName,
        /// and removes the tool's folder under toolFolderAlternative. Every exception is caught and
        /// dropped, so the caller gets no sign of a partial cleanup.
        /// </summary>
        public static void GetOlderVersionFoldersAndRemove(string rootFolder, string toolsFolder, string revitVersion, string appName, string productVersion, string toolFolderAlternative)
        {
            try
            {
                string toolFolder = Path.Combine(rootFolder, toolsFolder, revitVersion, appName);

                if (Directory.Exists(toolFolder))
                {
                    string[] directories = Directory.GetDirectories(toolFolder);

                    // This runs only with two or more version folders, so a lone folder stays even
                    // when its name differs from productVersion. Example: with 1.0, 1.1 and 1.2
                    // and productVersion 1.2, it deletes 1.0 and 1.1 with their contents.
                    if (directories != null && directories.Length > 1)
                    {
                        foreach (string subFolder in directories)
                        {
                            try
                            {
                                var rDirectory = new DirectoryInfo(subFolder);
                                if (rDirectory != null && rDirectory.Name != productVersion && Directory.Exists(subFolder))
                                {
                                    Directory.Delete(subFolder, true);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    // This is only reached when the main tool folder exists.
                    if (!string.IsNullOrWhiteSpace(toolFolderAlternative))
                    {
                        try
                        {
                            string rFolder = Path.Combine(rootFolder, toolFolderAlternative);
                            if (Directory.Exists(rFolder))
                            {
                                string[] rFolders = Directory.GetDirectories(rFolder);

                                // With subfolders present, only this version's appName folder is
                                // removed; otherwise the alternative root itself is deleted, which
                                // only succeeds if it holds no files either.
                                if (rFolders.Length > 0)
                                {
                                    string rToolFolder = Path.Combine(rFolder, revitVersion, appName);
                                    if (Directory.Exists(rToolFolder))
                                    {
                                        Directory.Delete(rToolFolder, true);
                                    }
                                }
                                else
                                {
                                    Directory.Delete(rFolder);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
