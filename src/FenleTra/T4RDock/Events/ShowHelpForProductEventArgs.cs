/*
 * Payload of ShowHelpForProductEvent: a list of product names and a list of license models, both
 * null until assigned.
 */
using FenleTra.T4RDock.Models;
using System.Collections.Generic;

namespace FenleTra.T4RDock.Events
{
    public class ShowHelpForProductEventArgs
    {
        public List<string> ProductNameList { get; set; }
        public List<LicenseItemModel> ActiveLicenses { get; set; }
    }
}
