using FenleTra.MsiAppInstaller.Controllers;
using FenleTra.MsiAppInstaller.Models;
using FenleTra.MsiAppInstaller.Services;
using Microsoft.Deployment.WindowsInstaller;
using System.IO;
using System.Linq;

namespace FenleTra.MsiAppInstaller
{
    public class CustomActions
    {
        /// <summary>
        /// Applies the dock settings and the network licence server chosen in the installer.
        /// </summary>
        [CustomAction]
        public static ActionResult ApplyDockSettings(Session session)
        {
            // CustomActionData is only filled for deferred actions, so installer properties must
            // reach this action through it. Appearance settings are applied before the licence
            // path.
            var config = DockConfig.CreateFromWixCustomActionData(session.CustomActionData, session);
            config.SetDockAppearanceAndBehaviourSettings(session);
            config.SetNetworkLicensePathAndRegister(session);
            return ActionResult.Success;
        }

        /// <summary>
        /// Installs the tools that an install-options XML beside the installer lists.
        /// </summary>
        [CustomAction]
        public static ActionResult InstallToolsFromOptions(Session session)
        {
            // Loads registry options first so the install step sees the stored settings.
            OptionsController.RetrieveOptionsFromRegister(session);
            AppInstallerFromConfig.InstallAppsFromMsiFilesInFolder(session, session.CustomActionData["SOURCEDIR"], DockConfig.GetBoolValueFromCustomActionDataByPropertyId(session, "INSTALLAPPSFORLOCALMACHINE"));
            return ActionResult.Success;
        }

        /// <summary>
        /// Installs every tool .msi beside the installer.
        /// </summary>
        [CustomAction]
        public static ActionResult InstallToolsFromFolder(Session session)
        {
            OptionsController.RetrieveOptionsFromRegister(session);
            var data = session.CustomActionData;
            // Leaves out the running installer's own package, comparing full paths so relative and
            // absolute forms match.
            var msiFiles = Directory.GetFiles(data["SOURCEDIR"], "*.msi").Where(f => Path.GetFullPath(f) != Path.GetFullPath(data["ORIGINALDATABASE"])).ToArray();
            AppInstallerFromConfig.InstallAppsFromFolder(session, msiFiles);
            // Every action here reports success, so failures inside do not fail the installation.
            return ActionResult.Success;
        }

        /// <summary>
        /// Downloads from the store and installs the products that the installer's file name lists.
        /// </summary>
        [CustomAction]
        public static ActionResult InstallToolsFromInstallerName(Session session)
        {
            OptionsController.RetrieveOptionsFromRegister(session);
            AppInstallerFromConfig.InstallAppsFromMsiFileName(session, session.CustomActionData["ORIGINALDATABASE"]);
            return ActionResult.Success;
        }
    }
}
