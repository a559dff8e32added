/*
 * Holds the product names and active licences that the help and support view binds to; both lists
 * are the caller's own instances, so the caller's later changes to them show here.
 */
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.BaseClasses;
using System.Collections.Generic;

namespace FenleTra.T4RDock.UI.ViewModels
{
    public class HelpAndSupportViewModel : ViewModelBase
    {
        public HelpAndSupportViewModel(List<string> productNameList, List<LicenseItemModel> activeLicenses)
        {
            ProductNameList = productNameList;
            ActiveLicenses = activeLicenses;
        }

        public List<string> ProductNameList { get; }

        public List<LicenseItemModel> ActiveLicenses { get; }
    }
}
