/*
 * Removes one installed app by GUID. It searches the features of every product in the
 * installed-app repository, then runs UninstallService with that app's install-info file and
 * config folder. Any exception is published as ErrorOccuredEvent instead of propagating.
 */
using Ac.Dock.AppRemover.Model.Install;
using FenleTra.MsiAppInstaller.Models;
using FenleTra.T4RDock.Data.Repositories.Interfaces;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Services.Installation;
using Prism.Events;
using System;
using System.IO;
using System.Linq;

namespace FenleTra.T4RDock.UI.Controllers
{
    public class UninstallAppController
    {
        private readonly IInstalledAppRepository _installedAppRepository;
        private readonly IEventAggregator _eventAggregator;

        public UninstallAppController(IInstalledAppRepository installedAppRepository, IEventAggregator eventAggregator)
        {
            _installedAppRepository = installedAppRepository;
            _eventAggregator = eventAggregator;
        }

        public void UninstallApp(string appGuid)
        {
            // Takes the first feature with that Guid across all products. When none matches, app
            // is null, and reading its config folder throws inside the try, so that case also
            // becomes an error event.
            var app = _installedAppRepository.GetAllProducts().SelectMany(p => p.Features).FirstOrDefault(a => a.Guid == appGuid);
            try
            {
                // The install-info file is expected inside the app's config folder; the null
                // argument and the program-data setting go straight to UninstallService.
                new UninstallService(Path.Combine(app.AppConfigLocation, InstallInfo.FileName), app.AppConfigLocation).UninstallApp(null, SettingsModel.InstallAppsInProgramData);
            }
            catch (Exception ex)
            {
                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = ex.Message });
            }
        }
    }
}
