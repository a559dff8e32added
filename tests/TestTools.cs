/*
 * Helpers for the tests: each test gets its own temporary folder, WriteTool lays out a tool's
 * files there, and BuildToolMsi packs those files into an .msi by running wixl through Run. Run
 * fails the calling test when a program exits non-zero, ReloadRegistry drops cached registry
 * handles so another process's writes become visible, and the assembly attribute makes all tests
 * run one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenleTra.T4RDock.Tests
{
    /// <summary>Folders and tool packages the tests make.</summary>
    public static class TestTools
    {
        /// <summary>An app's registry key, as the Dock registers it for the current user.</summary>
        public static Microsoft.Win32.RegistryKey AppKey(string guid) =>
            FenleTra.T4RDock.Services.Utils.RegistryUtils.GetAppRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, FenleTra.T4RDock.Models.Constants.DockConstant.CurrentRevitVersion, guid, false);

        public static string NewFolder()
        {
            // Creates a folder named by a new GUID in "N" form (32 hex digits, no hyphens) under
            // the temp path's t4rdock-tests folder, creating missing parents too.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "t4rdock-tests", Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>Writes a tool as its installer holds it: add-in manifest, assembly, Package.dtx and AppId.txt; the package's
        /// version is 21 (Revit 2021) with the minor and build numbers of the tool's version.</summary>
        public static void WriteTool(string folder, string shortName, string appGuid, string componentGuid, string commercialType = "Free", string version = "1.2.3")
        {
            // The version needs at least three dot-separated parts, or numbers[2] throws; "1.2.3"
            // gives minor 2 and build 3, and its major part is not used.
            var numbers = version.Split('.');
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Tool.addin"), "<RevitAddIns><AddIn Type=\"Application\"><Assembly>Tool.dll</Assembly></AddIn></RevitAddIns>");
            File.WriteAllText(Path.Combine(folder, "Tool.dll"), "dll");
            // The component GUID goes into AppId.txt and also into the component's Definition Id
            // below, so the two files agree.
            File.WriteAllText(Path.Combine(folder, "AppId.txt"), componentGuid + Environment.NewLine);
            // The package's Definition Id is a new random GUID on each call; only the component's
            // Id comes from the caller.
            File.WriteAllText(Path.Combine(folder, "Package.dtx"), $@"<?xml version=""1.0""?>
<Package Title=""{shortName}"" VersionMinor=""{numbers[1]}"" VersionBuild=""{numbers[2]}"">
  <Definition Id=""{Guid.NewGuid()}"" Name=""{shortName}"" VersionMajor=""21"" />
  <Parameters><Parameter Key=""RibbonTabName"" Value=""TOOLS 4 BIM"" /></Parameters>
  <Components>
    <Component Title=""{shortName}"" VersionMinor=""{numbers[1]}"" VersionBuild=""{numbers[2]}"">
      <Definition Id=""{componentGuid}"" Name=""{shortName}"" VersionMajor=""21"" />
      <Parameters>
        <Parameter Key=""AppGuid"" Value=""{appGuid}"" />
        <Parameter Key=""AppShortName"" Value=""{shortName}"" />
        <Parameter Key=""Status"" Value=""Release2021"" />
        <Parameter Key=""RibbonTabName"" Value=""TOOLS 4 BIM"" />
        <Parameter Key=""AppCommercialType"" Value=""{commercialType}"" />
      </Parameters>
    </Component>
  </Components>
</Package>");
        }

        /// <summary>Builds a tool's .msi with wixl from tests/data/tool.wxs.</summary>
        public static string BuildToolMsi(string msiPath, string productName, string version, string shortName, string appGuid)
        {
            var source = NewFolder();
            // The component GUID is new for every build, so two packages built with the same
            // appGuid still differ in component Id.
            WriteTool(source, shortName, appGuid, Guid.NewGuid().ToString(), version: version);
            var wxs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "tool.wxs");
            // wixl runs inside the source folder, so relative paths such as Src="." refer to the
            // files just written there.
            Run("wixl", $"-D \"Name={productName}\" -D Version={version} -D Src=. -o \"{msiPath}\" \"{wxs}\"", source);
            return msiPath;
        }

        /// <summary>Mono keeps the registry keys a process opened cached in it: drop them to see what another process wrote.</summary>
        public static void ReloadRegistry()
        {
            // Type.GetType returns null when the KeyHandler type is absent, so this line throws
            // outside Mono.
            foreach (var name in new[] { "key_to_handler", "dir_to_handler" })
                ((System.Collections.Hashtable)Type.GetType("Microsoft.Win32.KeyHandler").GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        }

        public static string Run(string program, string arguments, string workingDirectory = null)
        {
            // Output can only be redirected with UseShellExecute false, and an empty working
            // directory keeps the current one.
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = workingDirectory ?? "" };
            using (var process = Process.Start(info))
            {
                // The returned text is the full standard output followed by the full standard
                // error.
                var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                // On a non-zero exit code the assertion message shows the command line and
                // everything it printed.
                Assert.True(process.ExitCode == 0, $"{program} {arguments}\n{output}");
                return output;
            }
        }
    }
}
