// Stand-in for msiexec, the Windows Installer's host program:
//   msiexec /i package.msi [TARGETDIR=folder]   installs by extracting the package's files into TARGETDIR (default: ProgramData)
//   msiexec /ca assembly.dll Class.Method [PROPERTY=VALUE ...]
//                                               runs a custom action in a session built from the properties (handed to
//                                               deferred actions as CustomActionData too) and prints its log and messages
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller.Package;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2 || (args[0] != "/i" && args[0] != "/ca"))
        {
            Console.Error.WriteLine("usage: msiexec /i package.msi [TARGETDIR=folder] | msiexec /ca assembly.dll Class.Method [PROPERTY=VALUE ...]");
            return 1639;
        }
        var install = args[0] == "/i";
        var properties = args.Skip(install ? 2 : 3).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
        if (install)
        {
            var target = properties.TryGetValue("TARGETDIR", out var dir) ? dir : Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            using (var package = new InstallPackage(args[1], DatabaseOpenMode.ReadOnly) { WorkingDirectory = target })
                package.ExtractFiles();
            Console.WriteLine($"installed {args[1]} into {target}");
            return 0;
        }

        properties["CustomActionData"] = string.Join(";", properties.Select(p => p.Key + "=" + p.Value.Replace(";", ";;")));
        var at = args[2].LastIndexOf('.');
        var action = Assembly.LoadFrom(args[1]).GetType(args[2].Substring(0, at), true).GetMethod(args[2].Substring(at + 1));
        var result = (ActionResult)action.Invoke(null, new object[] { new Session(properties, Console.Out) });
        Console.WriteLine("custom action result: " + result);
        return result == ActionResult.Success ? 0 : 1603;
    }
}
