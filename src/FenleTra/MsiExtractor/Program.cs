/*
 * Command-line extractor that unpacks Windows Installer packages. Arguments come in pairs of
 * package path and target folder; one failed pair does not stop the rest.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller.Package;
using System;

namespace FenleTra.MsiExtractor
{
    public static class Program
    {
        /// <summary>
        /// Takes pairs of arguments, "package.msi" "target folder", and extracts each package's files into its folder.
        /// </summary>
        public static int Main(string[] args)
        {
            // Exit code stays 0 unless at least one package fails.
            var result = 0;
            // An odd trailing argument is ignored: with five arguments, pairs 0–1 and 2–3 run and
            // argument 4 is skipped.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                try
                {
                    // The package is opened read-only, and files are extracted into the working
                    // directory set to the target folder.
                    using (var package = new InstallPackage(args[i], DatabaseOpenMode.ReadOnly) { WorkingDirectory = args[i + 1] })
                        package.ExtractFiles();
                }
                catch (Exception ex)
                {
                    // The failure is reported on stderr, prefixed with the package path, and the
                    // loop continues.
                    Console.Error.WriteLine($"{args[i]}: {ex.Message}");
                    result = 1;
                }
            }
            return result;
        }
    }
}
