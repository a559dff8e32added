// Stand-in for Revit, the host program of the add-ins (a CAD system, not rebuilt). It reads .addin manifests, starts
// their external applications, prints the ribbon they built, runs a ribbon command by its text with an open document,
// and shuts the applications down, printing what happens (a dockable pane's WPF page is not built; showing it is printed):
//   mono RevitHost.exe manifest.addin [manifest.addin ...] [--document Title] [--run "Button text" ...]
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

public static class Program
{
    public static int Main(string[] args)
    {
        var application = new UIControlledApplication();
        var started = new List<IExternalApplication>();
        var document = new Document(Option(args, "--document") ?? "Project1");
        foreach (var manifest in args.TakeWhile(a => !a.StartsWith("--")))
        {
            // Only manifest entries of Type Application are started; Command entries, which Revit
            // adds under External Tools, are skipped by this host.
            foreach (var addin in XDocument.Load(manifest).Root.Elements("AddIn").Where(a => (string)a.Attribute("Type") == "Application"))
            {
                var type = Load(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifest)), (string)addin.Element("Assembly")), (string)addin.Element("FullClassName"));
                var app = (IExternalApplication)Activator.CreateInstance(type);
                Console.WriteLine($"OnStartup {type.FullName}: {app.OnStartup(application)}");
                started.Add(app);
            }
        }
        PrintRibbon(application);
        foreach (var pane in application.DockablePanes)
            Console.WriteLine($"dockable pane '{pane.Key}' registered by {pane.Value.GetType().FullName}");

        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] != "--run") continue;
            var button = application.Tabs.Values.SelectMany(p => p).SelectMany(p => p.Items)
                .SelectMany(item => item is PulldownButton pulldown ? pulldown.Items : new List<PushButton> { item as PushButton })
                .FirstOrDefault(b => b?.ItemText == args[i + 1]);
            if (button == null)
            {
                Console.WriteLine($"no command '{args[i + 1]}' on the ribbon");
                continue;
            }
            var command = (IExternalCommand)Activator.CreateInstance(Load(button.AssemblyName, button.ClassName));
            var data = new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = new UIDocument(document) } };
            string message = "";
            Console.WriteLine($"command '{button.ItemText}' ({button.ClassName}): {command.Execute(data, ref message, new ElementSet())} {message}");
        }

        started.ForEach(app => Console.WriteLine($"OnShutdown {app.GetType().FullName}: {app.OnShutdown(application)}"));
        return 0;
    }

    private static string Option(string[] args, string name)
    {
        var at = Array.IndexOf(args, name);
        return at >= 0 && at + 1 < args.Length ? args[at + 1] : null;
    }

    private static Type Load(string assemblyPath, string className) => Assembly.LoadFrom(assemblyPath).GetType(className, true);

    private static void PrintRibbon(UIControlledApplication application)
    {
        foreach (var tab in application.Tabs)
        {
            Console.WriteLine($"ribbon tab '{tab.Key}'");
            foreach (var panel in tab.Value)
            {
                Console.WriteLine($"  panel '{panel.Name}'");
                foreach (var item in panel.Items)
                {
                    Console.WriteLine($"    button '{item.ItemText}'");
                    if (item is PulldownButton pulldown)
                        pulldown.Items.ForEach(b => Console.WriteLine($"      button '{b.ItemText}' -> {b.ClassName}"));
                }
            }
        }
    }
}
