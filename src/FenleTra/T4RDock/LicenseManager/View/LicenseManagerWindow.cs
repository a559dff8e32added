/*
 * Code-behind of the license manager window: the constructor loads the XAML-defined content and
 * binds the whole window to the supplied LMWindowViewModel.
 */
using FenleTra.T4RDock.Data.Interfaces;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.ExtensionMethods;
using System.Windows;
using System.Windows.Controls;
using FenleTra.T4RDock.Mui;
using FenleTra.T4RDock.Services;

namespace FenleTra.T4RDock.LicenseManager.View
{
    /// <summary>
    /// Interaction logic for LicenseManagerWindow.xaml
    /// </summary>
    public partial class LicenseManagerWindow : Window
    {
        public LicenseManagerWindow(LMWindowViewModel lMWindowViewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent so that every binding resolves against this view
            // model.
            this.DataContext = lMWindowViewModel;
        }
    }
}
