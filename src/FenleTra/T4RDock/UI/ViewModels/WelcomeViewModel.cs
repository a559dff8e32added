/*
 * The first constructor clears the stored DockOpenFirstTime flag. It loads the settings, changes
 * only that value and saves them back, so the other settings are kept. The second constructor
 * leaves the settings untouched.
 */
using FenleTra.T4RDock.Data.DataProviders;
using FenleTra.T4RDock.Data.Repositories;
using FenleTra.T4RDock.Models.BaseClasses;
using FenleTra.T4RDock.Repositories;
using FenleTra.T4RDock.UI.Controllers;
using Prism.Events;

namespace FenleTra.T4RDock.UI.ViewModels
{
    public class WelcomeViewModel : ViewModelBase
    {
        public WelcomeViewModel(WelcomeDataRepository welcomeDataRepository, IEventAggregator eventAggregator, IRepository<DockLoadingSettings> dockLoadingSettingsProvider)
        {
            var settings = dockLoadingSettingsProvider.Load();
            settings.DockOpenFirstTime = false;
            dockLoadingSettingsProvider.Save(settings);
        }

        public WelcomeViewModel(DockUpdateController dockUpdateController, IEventAggregator eventAggregator)
        {
        }
    }
}
