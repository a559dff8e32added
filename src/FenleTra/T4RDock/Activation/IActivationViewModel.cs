/*
 * Declares what a view model must offer for product activation: entering a key, activating and
 * deactivating apps, starting trials and free-tool registration, and listing or removing licenses.
 * It also raises property change notifications so bound views can update.
 */
using FenleTra.T4RDock.Models.BaseClasses;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Events;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace FenleTra.T4RDock.Activation
{
    public interface IActivationViewModel : IViewModel, INotifyPropertyChanged
    {
        string ActivationKey { get; set; }

        void SetAppActivationStatus(ProductModel product);

        Task<List<string>> ActivateAppsAsync();

        List<string> Deactivate();

        void StartFreeToolRegistration(StartFreeToolActivationEventArgs freePackId);

        void StartTrial(string packForTrialName, string packForTrialGuid, TrialType trialType);

        Task<bool> SendTrialRequest();

        bool RemoveLicense(string licenseKey);

        void ManageLicenses();

        List<LicenseItemModel> GetAllActiveLicenses();

        /// <summary>
        /// Takes an untyped object, so callers can pass any value, including null.
        /// </summary>
        void Refresh(object obj);

        List<LicenseListItemModel> GetNetworkLicenses();

        bool ForLicenseManagementOnly { get; set; }

        void Load();

        List<ProductModel> GetProductsBeingActivated(string activationKey, List<string> features);
    }
}
