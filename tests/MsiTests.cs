/*
 * Builds a small MSI and checks that AppInstallerFromConfig reads its product name and version,
 * and that a path with no file gives "." as the version instead of failing.
 */
using FenleTra.MsiAppInstaller.Services;
using System.IO;
using Xunit;

namespace FenleTra.T4RDock.Tests
{
    public class MsiTests
    {
        [Fact]
        public void ProductNameAndVersion_AreReadFromTheMsi()
        {
            var msi = TestTools.BuildToolMsi(Path.Combine(TestTools.NewFolder(), "tool.msi"), "Smart Select 2021", "1.2.3", "Smart Select", "0d6f1b2c-aaaa-4c55-9a3e-6c1f0a1e2b7d");

            Assert.Equal("Smart Select 2021", AppInstallerFromConfig.GetAppName(msi));
            Assert.Equal("1.2.3", AppInstallerFromConfig.GetProductVersion(msi));
            Assert.Equal(".", AppInstallerFromConfig.GetProductVersion(msi + ".missing"));
        }
    }
}
