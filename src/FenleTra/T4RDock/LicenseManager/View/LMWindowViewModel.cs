/*
 * View model for the license manager window. It exposes the shared activation view model and
 * drives a modal overlay through three notifying properties: type, message and visibility.
 * ModalContentTemplateSelector watches the type to swap templates. The constructor announces the
 * window load, subscribes to activation, error and deactivation events on the shared aggregator,
 * and asks the activation view model to manage licenses. Activation shows a waiting overlay, then
 * a success message. Deactivation checks connectivity, asks the user to confirm, deactivates,
 * updates each affected product's status and refreshes the license view.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using FenleTra.T4RDock.Activation;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.ExtensionMethods;
using FenleTra.T4RDock.Services;
using Prism.Events;


namespace FenleTra.T4RDock.LicenseManager.View
{
    public class LMWindowViewModel : Models.BaseClasses.ModelBase
    {
        private IActivationViewModel _activationViewModel;
        private IEventAggregator _eventAggregator;
        private bool _modalContentVisible;
        private ModalContentWindowType _modalWindowType;
        private string _modalMessage;

        public IActivationViewModel ActivationVm => _activationViewModel;

        //ModalContentWindow
        public bool ModalContentVisible
        {
            get => _modalContentVisible;
            set
            {
                _modalContentVisible = value;
                OnPropertyChanged(nameof(ModalContentVisible));
            }
        }

        public ModalContentWindowType ModalWindowType
        {
            get => _modalWindowType;
            set
            {
                _modalWindowType = value;
                OnPropertyChanged(nameof(ModalWindowType));
            }
        }
     
        public string ModalMessage
        {
            get => _modalMessage;
            set
            {
                _modalMessage = value;
                OnPropertyChanged(nameof(ModalMessage));
            }
        }

        public Models.BaseClasses.RelayCommand CloseModalWindowCommand { get; private set; }

        public LMWindowViewModel(IActivationViewModel activationVM, IEventAggregator eventAggregator)
        {
            _activationViewModel = activationVM;
            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<StartupWindowLoadedEvent>().Publish();

            CloseModalWindowCommand = new Models.BaseClasses.RelayCommand(CloseModalWindow);

            // The async lambdas become fire-and-forget actions, so the publisher's call returns at
            // the first await inside each handler.
            _eventAggregator.GetEvent<StartActivationEvent>().Subscribe(async () => { await ActivateAppsAsync(); });
            _eventAggregator.GetEvent<ErrorOccuredEvent>().Subscribe(ShowErrorMessage);
            _eventAggregator.GetEvent<DeactivateEvent>().Subscribe(async () => { await DeactivateLicensesAsync(); });

            // Called after the subscriptions are in place. It is called again after a successful
            // deactivation to refresh the view.
            _activationViewModel.ManageLicenses();
        }

        private void CloseModalWindow(object obj)
        {
            ModalContentVisible = false;
        }

        private void ShowErrorMessage(ErrorOccuredEventArgs obj)
        {
            // The type is set before visibility, so the template selector has already switched
            // templates when the overlay appears.
            ModalWindowType = ModalContentWindowType.MessageBox;
            ModalMessage = obj.Message;
            ModalContentVisible = true;
        }
        
        private void ShowMessage(string msg)
        {
       
            ModalWindowType = ModalContentWindowType.MessageBox;
            ModalMessage = msg;
            ModalContentVisible = true;
        }

        private void ShowAwaitingProgress()
        {
            ModalWindowType = ModalContentWindowType.AwaitForServer;
            ModalMessage = "Activating...";
            ModalContentVisible = true;
        }

        private async Task ActivateAppsAsync()
        {
            ShowAwaitingProgress();
            var activatingResult = await _activationViewModel.ActivateAppsAsync();
            // A success message replaces the waiting overlay only when at least one app was
            // activated.
            if (activatingResult.Count > 0) ShowMessage("Activaton successfull!");
        }

        private async Task DeactivateLicensesAsync()
        {
            // Checked before the confirmation prompt, so the user is never asked to confirm a
            // deactivation that cannot reach the server.
            if (!InternetConnectionService.ServerConnectionAvailable())
            {
                ShowMessage("Internet connection is required for license deactivation.");

                return;
            }

            // Any answer other than Yes leaves every license unchanged.
            if (MessageBox.Show("Are you sure you want to remove this license?", "Deactivation", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                // Deactivate returns app short names, which are mapped to products below. An empty
                // result leaves the statuses and the view untouched.
                var deactivatedResult = _activationViewModel.Deactivate();
                if (deactivatedResult.Count > 0)
                {
                    var deactivatedProducts = DataLoader.AllAppsRepository.AllProducts.GetProductsByAppShortNames(deactivatedResult, false);

                    deactivatedProducts.RemoveDuplicateProducts();

                    // An entry counts as a group when its type is Product and its name appears
                    // among the ProductGroups of any deactivated entry. For example, with entries
                    // A (groups: "Suite") and Suite, Suite matches, is removed below, and only A
                    // gets its status updated.
                    var deactivatedProductGroups = deactivatedProducts.Where(p => p.Type == ProductType.Product && deactivatedProducts.Any(a => a.ProductGroups.Any(g => g.Name == p.Name)));

                    deactivatedProducts?.RemoveAll(a => deactivatedProductGroups.Any(g => g.Name == a.Name));

                    foreach (var product in deactivatedProducts)
                    {
                        _activationViewModel.SetAppActivationStatus(product);
                    }
                    ShowMessage("Deactivation complete");
               
                    // Reloads the license view so it shows the new statuses.
                    _activationViewModel.ManageLicenses();
                }
            }
            catch (Exception e)
            {
            }
        }
        
    }
}
