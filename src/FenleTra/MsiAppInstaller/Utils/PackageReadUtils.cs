/*
 * Builds an AppDescription for installer code from the deployment files beside an app's assembly.
 * A private event aggregator routes read errors from ReadAppFromDtx into the MSI session log, and
 * an app without a GUID yields null. Only the identity, location, version and commerce fields are
 * copied.
 */
using FenleTra.Dock.Api.Model.Apps;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Services;
using Microsoft.Deployment.WindowsInstaller;
using Prism.Events;

namespace FenleTra.MsiAppInstaller.Utils
{
    public static class PackageReadUtils
    {
        /// <summary>
        /// Reads an app's description from the Package.dtx and AppId.txt beside its assembly; null when they do not describe it.
        /// </summary>
        public static AppDescription ReadAppForDeployment(string assemblyPath, Session session)
        {
            // A fresh aggregator for each call keeps the error subscription tied to this one read.
            var eventAggregator = new EventAggregator();
            // When session is null, read errors are dropped instead of logged.
            eventAggregator.GetEvent<ErrorOccuredEvent>().Subscribe(e => session?.Log("ERROR TOOlS4BIM DOCK : " + e.Message));
            var app = new ReadAppFromDtx(eventAggregator).ReadApp(new AppModel(), assemblyPath);
            // A missing or blank GUID counts as no app described.
            if (string.IsNullOrWhiteSpace(app.Guid))
                return null;

            // AppName takes the short name, and RevitRibbon comes from the toolbar tab name.
            return new AppDescription
            {
                AppGUID = app.Guid,
                AppName = app.AppShortName,
                AppShortName = app.AppShortName,
                AppLocation = app.AppConfigLocation,
                AssemblyName = app.AssemblyName,
                Status = app.Status,
                Version = app.Version,
                RevitVersion = app.RevitVersion,
                RevitRibbon = app.RevitToolbarTabName,
                AppCommerceType = app.AppCommerceType
            };
        }
    }
}
