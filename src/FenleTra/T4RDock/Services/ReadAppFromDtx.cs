/*
 * Fills an AppModel from the add-in's package descriptor, which sits beside its main DLL or one
 * folder up. The package is deserialized from XML, and the component is chosen by the GUID stored
 * in the add-in's AppId.txt. That component's parameters supply the app GUID, short name, status,
 * ribbon tab, version, menu class and icon. When no descriptor is found, ReadApp asks AppInstaller
 * once to generate the missing installation files and loads again. ReadApp and ReadAppInternal log
 * errors and also publish them as ErrorOccuredEvent. The other readers only log and return empty
 * results.
 */
using Ac.Logging;
using Ac.Products;
using FenleTra.T4RDock.Services.Installation;
using FenleTra.T4RDock.Services.Logger;
using FenleTra.T4RDock.Services.Utils;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Mui;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace FenleTra.T4RDock.Services
{
    public class ReadAppFromDtx
    {

        /// <summary>
        /// Used to publish ErrorOccuredEvent and handed to AppInstaller when missing files are
        /// generated.
        /// </summary>
        private Prism.Events.IEventAggregator _eventAggregator;

        public ReadAppFromDtx(Prism.Events.IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Returns the same app instance it was given, filled in when a package matches. A missing
        /// DLL, a missing package or a mismatched GUID leave it as it was. Exceptions are logged
        /// and published rather than thrown.
        /// </summary>
        public AppModel ReadApp(AppModel app, string fullPathToMainDll)
        {
            try
            {
                if (File.Exists(fullPathToMainDll))
                {
                    Package package; //Load Package.dtx
                    string fileNameRead = string.Empty;
                    bool recreatintFilesWasTried = false;

                    // Runs at most twice. The first pass breaks if the loaded path exists,
                    // otherwise it generates files and reloads. The second pass breaks because the
                    // flag is set, after a third Load.
                    while (true)
                    {
                        package = Load(fullPathToMainDll, out fileNameRead);

                        // fileNameRead is the last path Load tried, which is the parent-folder
                        // path when the DLL folder had no usable package. So this tests that the
                        // file exists on disk, not that deserialization succeeded; an existing but
                        // unreadable file also ends the loop with a null package.
                        if (File.Exists(fileNameRead) || recreatintFilesWasTried)
                        {
                            break;
                        }

                        LoggerInternal.WriteLine($"LogId:51fea82b-5843-4362-9240-5f744d113abb\n" + $"Application  " + app.AppShortName + $"  dtx file was not found.\n" + $"trying to build missed instalation files.");

                        AppInstaller appInstaller = new AppInstaller(_eventAggregator, null);
                        string generationResult;
                        // generationResult is not inspected; success is judged only by whether the
                        // following Load finds the file.
                        appInstaller.GenerateMissingFilesForUnsupportedTool(app, out generationResult);

                        package = Load(fullPathToMainDll, out fileNameRead);

                        recreatintFilesWasTried = true;
                    }

                    if (package != null)
                    {
                        if (recreatintFilesWasTried)
                        {
                            LoggerInternal.WriteLine($"LogId:c0bf4a35-5cca-4c84-bb10-576533c3b99a\n" + $"Application  " + app.AppShortName + $"  dtx file was created successfuly.");
                        }

                        ReadAppInternal(ref app, package, fullPathToMainDll);
                    }
                    else if (!(string.IsNullOrWhiteSpace(fileNameRead)) && !File.Exists(fileNameRead))
                    {
                        // Reached only when no package was loaded and the last path tried does not
                        // exist. If that file exists but failed to deserialize, nothing is
                        // reported here and app comes back unchanged.
                        var appName = app.Name;

                        // Falls back to the assembly name so the message still identifies the app
                        // when Name is blank.
                        if (string.IsNullOrWhiteSpace(appName))
                        {
                            appName = app.AssemblyName;
                        }

                        LoggerInternal.WriteLine($"ErrId:7c37e038769342ec99d057e7a7a47654\n" + $"Application's  {appName}  install error.\nData file {fileNameRead}  was not found.");

                        // The text goes through MuiHelper.TranslateText with a key and an English
                        // template, then is formatted with the app name and the missing path.
                        _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs
                        {
                            Message = string.Format(MuiHelper.TranslateText(@"messageDataFileNotFound", "Application's \"{0}\" install error.\nData file \"{1}\" was not found."), appName, fileNameRead)
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:622b2e481e044efcbff32fd9c0fa3751\nUnexpected error occurred", ex);
                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs
                {
                    Message = string.Format(MuiHelper.TranslateText(@"messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message)
                });
            }

            return app;

        }

        /// <summary>
        /// Copies parameters onto app from the component whose key matches the GUID in the
        /// AppId.txt beside the DLL.
        /// </summary>
        private void ReadAppInternal(ref AppModel app, Package package, string fullPathToAddinDll)
        {
            try
            {
                if (package != null)
                {
                    string addInDirectory = Path.GetDirectoryName(fullPathToAddinDll);

                    // AppId.txt must exist beside the DLL; otherwise ReadAllText throws and the
                    // catch below logs and publishes the error.
                    string appGuid = File.ReadAllText(Path.Combine(addInDirectory, @"AppId.txt"));

                    // Line breaks and the //PS_RL marker in either case are stripped so only the
                    // GUID remains; e.g. "{guid}//PS_RL" plus a newline becomes "{guid}".
                    appGuid = appGuid.Replace(System.Environment.NewLine, "");
                    appGuid = appGuid.Replace(@"//PS_RL", "");
                    appGuid = appGuid.Replace(@"//ps_rl", "");

                    Component component = package.Components.GetComponent(appGuid); //using AppId.txt 

                    if (component != null)
                    {
                        // AppGuid, AppShortName and Status overwrite the model only when the
                        // package gives a non-empty value, so existing values survive absent
                        // parameters.
                        if (DtxPackageUtils.GetParameterFromComponent(component, @"AppGuid") != string.Empty)
                        {
                            app.Guid = DtxPackageUtils.GetParameterFromComponent(component, @"AppGuid");
                        }

                        app.AppConfigLocation = addInDirectory;

                        if (DtxPackageUtils.GetParameterFromComponent(component, @"AppShortName") != string.Empty)
                        {
                            app.AppShortName = DtxPackageUtils.GetParameterFromComponent(component, @"AppShortName");
                        }

                        if (DtxPackageUtils.GetParameterFromComponent(component, @"Status") != string.Empty)
                        {
                            app.Status = DtxPackageUtils.GetParameterFromComponent(component, @"Status");
                        }

                        // The package's tab name is used only when none is set yet, and the panel
                        // name defaults to the app name.
                        if (string.IsNullOrWhiteSpace(app.RevitToolbarTabName))
                        {
                            app.RevitToolbarTabName = DtxPackageUtils.GetParameterFromComponent(component, @"RibbonTabName");
                        }

                        if (string.IsNullOrWhiteSpace(app.RevitToolbarPanelName))
                        {
                            app.RevitToolbarPanelName = app.Name;
                        }

                        app.Version = component.Definition.VersionMajor.ToString() + "." + component.VersionMinor.ToString() + "." + component.VersionBuild.ToString() + ".0"; //1.0.5.0 new format
                        app.RevitVersion = "20" + component.Definition.VersionMajor.ToString();

                        app.AssemblyLocation = fullPathToAddinDll;
                        // DockableMenuLoader.LoadMenus instantiates this class to build the
                        // dockable menu; an empty value makes it return an empty menu.
                        app.ClassName = DtxPackageUtils.GetParameterFromComponent(component, @"DocableMenuClass");
                        // Path.Combine with an empty DocableIcon value yields just the add-in
                        // directory.
                        app.IconLocation = Path.Combine(addInDirectory, DtxPackageUtils.GetParameterFromComponent(component, @"DocableIcon"));
                        app.AssemblyName = Path.GetFileName(fullPathToAddinDll);

                        string revitCommercialType = DtxPackageUtils.GetParameterFromComponent(component, @"AppCommercialType");

                        if (!string.IsNullOrWhiteSpace(revitCommercialType))
                        {
                            // Only a name that Enum.TryParse accepts changes AppCommerceType; any
                            // other value leaves the model's current value.
                            AppCommercialType appCommercialType = AppCommercialType.Commercial;

                            if (Enum.TryParse<AppCommercialType>(revitCommercialType, out appCommercialType))
                            {
                                app.AppCommerceType = appCommercialType;
                            }
                        }
                    }
                    else
                    {
                        // Logs the AppId.txt content next to guidance on the Definition Id line,
                        // so a GUID mismatch between the two files can be traced. Nothing is
                        // published to the UI in this case.
                        LoggerInternal.WriteLine($"ErrId:e024ae30-3547-496f-80f4-21aefd13e3e7\n" + $"Guid's not match AppId.txt<=>Package.dtx\n" + $"App Name: {app.Name}\n" + $"App Short Name: {app.AppShortName}\n" + $"AppId.txt content: {File.ReadAllText(Path.Combine(addInDirectory, @"AppId.txt")).Replace(System.Environment.NewLine, "")}\n" + $"Package.dtx\nLine <Definition Id=\"[guid]\" Name=\"[Tool Name]\" VersionMajor=\"xx\" />\r\nIncorrect Id Guid\nit must be identical as in lib=>AppId.txt file");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:04c43151317f4acfb0a3c1312059c4b9\nUnexpected error occurred", ex);
                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs
                {
                    Message = string.Format(MuiHelper.TranslateText(@"messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message)
                });
            }
        }


        /// <summary>
        /// Tries the package file in the DLL's own folder, then in its parent folder. fileName
        /// reports the last path tried; e.g. a DLL in Tools\App\bin is looked up in Tools\App\bin,
        /// then in Tools\App.
        /// </summary>
        private static Package Load(string assemblyLocation, out string fileName)
        {

            string addInDirectory = Path.GetDirectoryName(assemblyLocation);

            //as now we expect full package folder
            fileName = Path.Combine(addInDirectory, Package.FileName);
            Package package;

            package = LoadFromFile(fileName);

            if (package == null)
            {
                //package could be in the parent folder
                string mainFolderName = Path.GetDirectoryName(addInDirectory);
                fileName = Path.Combine(mainFolderName, Package.FileName);

                package = LoadFromFile(fileName);
            }

            return package;
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be opened or deserialized, logging
        /// rather than throwing. If Deserialize yields something other than a Package, setting
        /// LoadedFromFile throws and the inner catch leaves package null.
        /// </summary>
        private static Package LoadFromFile(string filename)
        {
            CommonMemLog.WriteLine(typeof(Package).ToString() + ".Load('" + filename + "').");

            Package package = null;
            try
            {
                XmlSerializer listSerializer = new XmlSerializer(typeof(Package));

                if (File.Exists(filename))
                {
                    FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    try
                    {
                        package = listSerializer.Deserialize(fileStream) as Package;
                        package.LoadedFromFile = filename;

                        CommonMemLog.WriteLine(typeof(Package).ToString() + ".Load() loaded '" + package + "'");
                    }
                    catch (Exception x)
                    {
                        LoggerInternal.WriteLine($"ErrId:78cfe32c18414becab558417c96c7192\nUnexpected error occurred\nLoad() error deserializing file.", x);
                        CommonMemLog.WriteLine(typeof(Package).ToString() + ".Load() error deserializing file.");
                        CommonMemLog.WriteLine(x.ToString());
                    }
                    finally
                    {
                        // Closed in finally so the file handle is released even when
                        // deserialization fails.
                        fileStream.Close();
                    }
                }
            }
            catch (Exception x)
            {
                LoggerInternal.WriteLine($"ErrId:1e4e88e77adf4a89ae5973566f4cee8e\nUnexpected error occurred\nLoad() error opening file.", x);
                CommonMemLog.WriteLine(typeof(Package).ToString() + ".Load() error opening file.");
                CommonMemLog.WriteLine(x.ToString());
            }

            return package;
        }

        /// <summary>
        /// Returns an empty list when anything is missing or fails. Otherwise it returns three
        /// entries in order: the component definition Id, the package-level RibbonTabName and the
        /// component-level RibbonTabName. Unlike ReadApp, it never regenerates missing files.
        /// </summary>
        public List<string> ReadAppsMenuSettings(string fullPathToMainDll)
        {
            List<string> lines = new List<string>(); ;
            try
            {
                if (File.Exists(fullPathToMainDll))
                {
                    Package package;
                    string fileNameRead = "";
                    package = Load(fullPathToMainDll, out fileNameRead);

                    if (package != null)
                    {
                        //we load GUID package name read it from AppId.txt file
                        string appGuid = File.ReadAllText(Path.Combine(Path.GetDirectoryName(fullPathToMainDll), @"AppId.txt"));

                        appGuid = appGuid.Replace(System.Environment.NewLine, "");
                        appGuid = appGuid.Replace(@"//PS_RL", "");
                        appGuid = appGuid.Replace(@"//ps_rl", "");

                        Component component = package.Components.GetComponent(appGuid);

                        if (component != null)
                        {
                            lines.Add(component.Definition.Id);
                            lines.Add(DtxPackageUtils.GetParameterFromPackage(package, @"RibbonTabName"));
                            lines.Add(DtxPackageUtils.GetParameterFromComponent(component, @"RibbonTabName"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:01ae4f75-fea1-4514-9fc0-a5021e7daa78\nUnexpected error occurred\nReadAppsMenuSettings() error reading file.", ex);
            }
            return lines;
        }

        /// <summary>
        /// Returns the component-level RibbonTabName. Returns an empty string when the DLL,
        /// package, AppId.txt or matching component is missing or reading fails.
        /// </summary>
        public string ReadRibbonTabName(string fullPathToMainDll)
        {
            try
            {
                if (File.Exists(fullPathToMainDll))
                {
                    Package package;
                    string fileNameRead = "";
                    package = Load(fullPathToMainDll, out fileNameRead);

                    if (package != null)
                    {
                        //we load GUID package name read it from AppId.txt file
                        string appGuid = File.ReadAllText(Path.Combine(Path.GetDirectoryName(fullPathToMainDll), @"AppId.txt"));

                        appGuid = appGuid.Replace(System.Environment.NewLine, "");
                        appGuid = appGuid.Replace(@"//PS_RL", "");
                        appGuid = appGuid.Replace(@"//ps_rl", "");
                        Component component = package.Components.GetComponent(appGuid);

                        if (component != null)
                        {
                            return DtxPackageUtils.GetParameterFromComponent(component, @"RibbonTabName");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:df0269bc-e3b7-4ac0-a326-a69d9b48b6c5\nUnexpected error occurred\nLoad() error opening file.", ex);
            }

            return string.Empty;
        }
    }
}
