/*
 * Handles licences for the dock. It activates a typed key, deactivates a stored licence, lists
 * local and network licences, registers free tools and sends trial requests. One licensing agent
 * in _agent supplies the stored licences, and SetAppActivationStatus turns them into activation
 * flags on each app of the merged product list. Keys deactivated here are also recorded by
 * DeactivationUtils so GetAllActiveLicenses hides them, and reactivating a key removes it from
 * that record. Activation, network listing and free-tool registration catch exceptions, log them
 * and publish ErrorOccuredEvent instead of throwing.
 */
using FenleTra.MsiAppInstaller.Controllers;
using FenleTra.MsiAppInstaller.Models;
using FenleTra.MsiAppInstaller.Services;
using FenleTra.T4RDock.Data.Interfaces;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.BaseClasses;
using FenleTra.T4RDock.Models.ExtensionMethods;
using FenleTra.T4RDock.Models.Constants;
using FenleTra.T4RDock.Mui;
using FenleTra.T4RDock.Services;
using FenleTra.T4RDock.Services.Logger;
using FenleTra.T4RDock.Services.Utils;
using FenleTra.T4RDock.Services.WebServices;
using Prism.Events;
using Sp.Agent.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace FenleTra.T4RDock.Activation
{
    public class ActivationViewModel : ViewModelBase, IActivationViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IAllAppsRepository _allAppsRepository;
        /// <summary>
        /// Created once per view model; activation, deactivation, free registration and licence
        /// reads all go through this instance.
        /// </summary>
        private readonly LicensingAgent _agent = new LicensingAgent(Sp.Agent.SpProduct.Vendor, Sp.Agent.SpProduct.Name, Sp.Agent.SpProduct.Version, Sp.Agent.Permutation205Cf.Identifiers.ShortCode);
        /// <summary>
        /// Starts empty, so Licenses is never null before ManageLicenses fills it.
        /// </summary>
        private List<LicenseItemModel> _licenses = new List<LicenseItemModel>();
        /// <summary>
        /// These three fields are set by StartTrial and read by SendTrialRequest. If StartTrial has
        /// not run, the request carries an empty name, an empty GUID and the default trial type.
        /// </summary>
        private string _trialProductName;
        private string _trialProductGuid;
        private TrialType _trialType;

        public ActivationViewModel(IEventAggregator eventAggregator, IAllAppsRepository allAppsRepository)
        {
            _eventAggregator = eventAggregator;
            _allAppsRepository = allAppsRepository;
            // The commands do no work themselves; they only publish events for subscribers.
            ActivateCommand = new RelayCommand(o => _eventAggregator.GetEvent<StartActivationEvent>().Publish());
            DeactivateCommand = new RelayCommand(o => _eventAggregator.GetEvent<DeactivateEvent>().Publish());
        }

        public string ActivationKey { get; set; }

        /// <summary>
        /// ManageLicenses sets this to true; nothing in this class sets it back to false.
        /// </summary>
        public bool ForLicenseManagementOnly { get; set; }

        public ICommand ActivateCommand { get; }

        public ICommand DeactivateCommand { get; }

        public List<LicenseItemModel> Licenses
        {
            get { return _licenses; }
            private set { SetProperty(ref _licenses, value, nameof(Licenses)); }
        }

        /// <summary>
        /// Deactivate finds the stored licence whose key equals this item's LicenseKey.
        /// </summary>
        public LicenseItemModel SelectedLicense { get; set; }

        public void Load()
        {
            // Maintenance dates are requested only when at least one licence is stored and the
            // server can be reached. Afterwards, every product in the merged list gets its apps'
            // flags refreshed.
            var codes = _agent.StoredLicenses.Select(l => l.ActivationKey).ToList();
            if (codes.Count > 0 && InternetConnectionService.ServerConnectionAvailable())
                new LicenseMaintenanceDatesWebRequestService().GetMaintenanceDates(codes);
            RepositoryOptionProvider.GetProductGuidMapList();
            _allAppsRepository.AllProducts.ForEach(SetAppActivationStatus);
        }

        public void Refresh(object obj)
        {
            // The merged list is reloaded first so that Load marks the new product objects, not
            // the ones it replaced.
            _allAppsRepository.Reload();
            Load();
        }

        public void ManageLicenses()
        {
            ForLicenseManagementOnly = true;
            Licenses = GetAllActiveLicenses();
        }

        public List<LicenseItemModel> GetAllActiveLicenses()
        {
            // Keys in the deactivation record are skipped even if the agent still holds them.
            // Features ["a","b"] show as the product name "a, b".
            var deactivated = DeactivationUtils.GetDeactivatedLicensesKeys();
            return _agent.StoredLicenses.Where(l => !deactivated.Contains(l.ActivationKey))
                .Select(l => new LicenseItemModel { LicenseKey = l.ActivationKey, ProductName = string.Join(", ", l.Features) }).ToList();
        }

        public List<LicenseListItemModel> GetNetworkLicenses()
        {
            // Reads the DistributorUrl value that DistributorRepository.SaveWithoutCheck writes.
            var distributor = RegistryUtils.RetrieveRegisterValue(OptionsController.GetDockSettingsKey(false, SettingsModel.GetRegistryHive()), DistributorRepository.DistributorUrlValue);
            // No request is made when network licences are off or no distributor URL is stored.
            if (!SettingsModel.UseNetworkLicences || string.IsNullOrWhiteSpace(distributor))
                return new List<LicenseListItemModel>();
            try
            {
                return _agent.GetNetworkLicenses(distributor).Select(l => new LicenseListItemModel { LicenseKey = l.ActivationKey, Name = string.Join(", ", l.Features) }).ToList();
            }
            catch (Exception ex)
            {
                // A failed request is logged and shown, and the caller gets an empty list.
                ShowError(ex);
                return new List<LicenseListItemModel>();
            }
        }

        public void SetAppActivationStatus(ProductModel product)
        {
            // Feature names are lower-cased into the set, while AppShortNameInternal is looked up
            // as it stands. A feature "ToolA" therefore matches the short name "toola" but not
            // "ToolA".
            var licensed = new HashSet<string>(_agent.StoredLicenses.SelectMany(l => l.Features).Select(f => f.ToLower()));
            foreach (var app in product.GetSingleApps(false))
            {
                app.LicenseType = licensed.Contains(app.AppShortNameInternal ?? "") ? LicenseType.StandaloneLicense : LicenseType.NoLicense;
                // Free apps always count as activated. A commercial app counts only with a
                // licence, so a commercial app with NoLicense gets false.
                app.IsAppActivated = app.AppCommerceType == AppCommercialType.Free || app.LicenseType != LicenseType.NoLicense;
            }
        }

        /// <summary>
        /// Activates the key typed in; returns the short names of the apps it licenses.
        /// </summary>
        public async Task<List<string>> ActivateAppsAsync()
        {
            // Trimming lets surrounding spaces through, and a null key takes the empty-key path.
            var key = ActivationKey?.Trim();
            if (string.IsNullOrEmpty(key))
                return Fail(MuiHelper.TranslateText("messageActivationKeyEmpty", "Activation key is empty"));
            // Five groups of five letters or digits joined by hyphens are required, such as
            // "ABCDE-12345-FGHIJ-67890-KLMNO".
            if (!Regex.IsMatch(key, "^[A-Za-z0-9]{5}(-[A-Za-z0-9]{5}){4}$"))
                return Fail(MuiHelper.TranslateText("messageActivationKeyWrongFormat", "Activation key is in wrong format"));
            try
            {
                // Task.Run keeps the online call off the caller's thread.
                var license = await Task.Run(() => _agent.OnlineActivate(key));
                _agent.StoredLicenses.Add(license);
                // Removing the key from the deactivation record lets GetAllActiveLicenses list it
                // again.
                DeactivationUtils.RemoveLicenseKeyFromFile(key);
                // The returned feature names are what GetProductsBeingActivated turns into
                // products.
                return license.Features;
            }
            catch (Exception ex)
            {
                // Any failure is logged and shown, and the caller gets an empty list, as with a
                // rejected key.
                ShowError(ex);
                return new List<string>();
            }
        }

        /// <summary>
        /// Deactivates the licence selected in the list; returns the short names of the apps it licensed.
        /// </summary>
        public List<string> Deactivate()
        {
            // An empty list is returned when no stored licence has the selected key.
            var license = _agent.StoredLicenses.FirstOrDefault(l => l.ActivationKey == SelectedLicense?.LicenseKey);
            if (license == null)
            {
                return new List<string>();
            }
            RemoveLicense(license.ActivationKey);
            // Features come from the licence object found before RemoveLicense ran.
            return license.Features;
        }

        public bool RemoveLicense(string licenseKey)
        {
            var license = _agent.StoredLicenses.FirstOrDefault(l => l.ActivationKey == licenseKey);
            if (license == null)
                return false;
            // If the agent's Deactivate throws, the key is not recorded and the exception reaches
            // the caller.
            _agent.Deactivate(license);
            DeactivationUtils.AddLicenseKeyToFile(licenseKey);
            return true;
        }

        public void StartFreeToolRegistration(StartFreeToolActivationEventArgs freePackId)
        {
            try
            {
                // The completion event is published only after registration succeeds; on failure
                // only the error is shown.
                _agent.StoredLicenses.Add(_agent.RegisterFreeTool(freePackId.FreePackGuid));
                // GetProductByName first tries GUID and name together, then falls back to the name
                // alone.
                _eventAggregator.GetEvent<FreeToolActivationCompleteEvent>().Publish(new FreeToolActivationCompleteEventArgs { ActivatedFreeTool = _allAppsRepository.GetProductByName(freePackId.FreePackGuid, freePackId.FreePackName) });
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        public void StartTrial(string packForTrialName, string packForTrialGuid, TrialType trialType)
        {
            _trialProductName = packForTrialName;
            _trialProductGuid = packForTrialGuid;
            _trialType = trialType;
        }

        /// <summary>
        /// Sends the vendor the trial request for the product chosen by StartTrial; true when the vendor took it.
        /// </summary>
        public async Task<bool> SendTrialRequest()
        {
            // The product and machine names are URI-escaped, so "My Pack" is sent as
            // "Product=My%20Pack".
            var response = await new EmailService().SendEmail(AppStoreSourceConstants.GetTrialRequestUrl(),
                $"Product={Uri.EscapeDataString(_trialProductName ?? "")}&ProductGuid={_trialProductGuid}&TrialType={_trialType}&Machine={Uri.EscapeDataString(Environment.MachineName)}");
            // The body is read only when a response exists; with no response the message stays
            // null.
            var message = response == null ? null : new WebResponseReader().ReadResponseMessage(await response.Content.ReadAsStringAsync());
            // The server's own message is preferred, and the translated text is used when the
            // message is empty or there was no response.
            if (response?.IsSuccessStatusCode != true)
                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = string.IsNullOrEmpty(message) ? MuiHelper.TranslateText("messageLicenseServerContactIssue", "Unable to connect to License Server, please try again later.") : message });
            return response?.IsSuccessStatusCode == true;
        }

        public List<ProductModel> GetProductsBeingActivated(string activationKey, List<string> features)
        {
            // Feature names are passed as app short names to find the products that contain those
            // apps.
            return _allAppsRepository.AllProducts.GetProductsByAppShortNames(features, false);
        }

        private List<string> Fail(string message)
        {
            // Unlike ShowError, this reports the message without logging anything.
            _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = message });
            return new List<string>();
        }

        private void ShowError(Exception ex)
        {
            // The full exception is logged, while the user sees only its Message.
            LoggerInternal.WriteLine("ErrId:5d0b0f6e-7c4b-4a34-9d61-2f3c1d0e9a41\nLicensing failure", ex);
            _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = ex.Message });
        }
    }
}
