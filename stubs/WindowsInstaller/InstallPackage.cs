// Stand-in for Microsoft.Deployment.WindowsInstaller.Package (DTF's InstallPackage): extracts a real .msi's files through msitools' msiextract.
using System;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller.Package
{
    public class InstallPackage : Database
    {
        public InstallPackage(string packagePath, DatabaseOpenMode openMode) : base(packagePath, openMode) { }

        public string WorkingDirectory { get; set; }

        /// <summary>Extracts the package's files, in their folders, into the working directory.</summary>
        public void ExtractFiles()
        {
            Directory.CreateDirectory(WorkingDirectory);
            var info = new ProcessStartInfo("msiextract", $"-C \"{WorkingDirectory}\" \"{FilePath}\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) throw new InvalidOperationException($"msiextract could not extract {FilePath}");
            }
        }
    }
}
