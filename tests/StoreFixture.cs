/*
 * Prepares one shared server environment for the Store collection. It copies the catalogue files
 * from data/store into a new folder, then builds an MSI for each entry of Apps, a Dock MSI and an
 * icon file under files/. It puts the test directory at the front of PATH and starts a StoreServer
 * on the port of the T4RDOCK_SERVER_URL environment variable. Tests reach the server through
 * Server and may rebuild an installer with BuildInstaller; Dispose stops the server once the
 * collection is done.
 */
using System;
using System.IO;
using Xunit;

namespace FenleTra.T4RDock.Tests
{
    /// <summary>The store stand-in, started on the address that test.runsettings hands the Dock, over a catalogue with its installers built by wixl.</summary>
    public class StoreFixture : IDisposable
    {
        /// <summary>
        /// Each entry is "file:name:guid", split on ':' into the MSI file name, the display name
        /// and the product guid.
        /// </summary>
        public static readonly string[] Apps = { "select:Smart Select:a3000000-0000-4000-8000-000000000001", "browser:Smart Browser:a3000000-0000-4000-8000-000000000002",
            "sheets:Sheet Manager:a3000000-0000-4000-8000-000000000003", "views:View Manager:a3000000-0000-4000-8000-000000000004", "walls:Curtain Walls:a2000000-0000-4000-8000-000000000003" };

        public StoreFixture()
        {
            Folder = TestTools.NewFolder();
            foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "store")))
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            Directory.CreateDirectory(Path.Combine(Folder, "files"));
            foreach (var app in Apps)
            {
                var parts = app.Split(':');
                // Every installer starts at version 21.1.0; tests rebuild one with a higher
                // version to stage an update.
                BuildInstaller(parts[0], parts[1], parts[2], "21.1.0");
            }
            TestTools.BuildToolMsi(Path.Combine(Folder, "files", "dock.msi"), "TOOLS 4 BIM Dock", "1.1.0", "Dock", Guid.NewGuid().ToString());
            File.WriteAllBytes(Path.Combine(Folder, "files", "select.png"), new byte[] { 137, 80, 78, 71 });
            // Joins with ':', the Unix PATH separator, so programs in the test directory are found
            // first.
            Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + ":" + Environment.GetEnvironmentVariable("PATH"));
            // T4RDOCK_SERVER_URL must be set, since a null value makes the Uri constructor throw;
            // only its port is taken, so the server listens where the Dock is pointed.
            Server = new StoreServer(Folder, new Uri(Environment.GetEnvironmentVariable("T4RDOCK_SERVER_URL")).Port).Start();
        }

        public string Folder { get; }

        public StoreServer Server { get; }

        public void BuildInstaller(string file, string name, string guid, string version)
        {
            TestTools.BuildToolMsi(Path.Combine(Folder, "files", file + ".msi"), name + " 2021", version, name, guid);
        }

        public void Dispose() => Server.Dispose();
    }

    [CollectionDefinition("Store")]
    public class StoreCollection : ICollectionFixture<StoreFixture> { }
}
