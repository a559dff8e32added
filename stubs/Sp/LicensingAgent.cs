// Stand-in for Software Potential's licensing agent (Sp.Agent, not served) and its licence server: the server refuses
// every activation, trial and free-tool registration and lends no network licence, so the agent holds no licence.
using System;
using System.Collections.Generic;

namespace Sp.Agent.Licensing
{
    public class License
    {
        public string ActivationKey { get; set; }
        public List<string> Features { get; set; } = new List<string>();
        public DateTime ValidUntil { get; set; }
        public bool IsTrial { get; set; }
    }

    public class LicenseRefusedException : Exception
    {
        public LicenseRefusedException(string message) : base(message) { }
    }

    public class LicensingAgent
    {
        public LicensingAgent(string vendor, string product, string version, string shortCode)
        {
            Product = $"{vendor} {product} {version} ({shortCode})";
        }

        public string Product { get; }

        /// <summary>The licences stored on this machine.</summary>
        public List<License> StoredLicenses { get; } = new List<License>();

        public License OnlineActivate(string activationKey) => throw Refused($"activation of {Product} with key {activationKey}");

        public License ActivateTrial(string productId) => throw Refused($"a trial of {productId}");

        public License RegisterFreeTool(string productId) => throw Refused($"the registration of the free tool {productId}");

        public List<License> GetNetworkLicenses(string distributorUrl) => throw Refused($"network licences from {distributorUrl}");

        /// <summary>Gives a stored licence back to the server and removes it from this machine.</summary>
        public void Deactivate(License license) => StoredLicenses.Remove(license);

        private static LicenseRefusedException Refused(string what) => new LicenseRefusedException($"The licence server refused {what}.");
    }
}
