/*
 * Fetches license-related data from the store web API and stores it in RepositoryOptionProvider's
 * static caches. CreateGuidMapModelsAsync downloads the product GUID map. GetMaintenanceDates
 * sends activation codes with the machine name and returns their maintenance records, blocking
 * until the request ends. Failures are logged, and activation codes are masked before they reach
 * the log.
 */
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.Constants;
using FenleTra.T4RDock.Themes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;
using FenleTra.T4RDock.Services.Logger;

namespace FenleTra.T4RDock.Services.WebServices
{
    public class LicenseMaintenanceDatesWebRequestService
    {
        /// <summary>
        /// Always assigns ProductGuidMapList. It gets the parsed list on success, an empty list on
        /// an error status or exception, and null if the body is the JSON literal null.
        /// </summary>
        public async Task CreateGuidMapModelsAsync()
        {
            List<ProductGuidMapModel> productGuidMapList = new List<ProductGuidMapModel>();
            LoggerInternal.WriteLine("MessageId:35ce08bd-7efa-4f7b-b7e4-c2ae4a46ef22\nReading  Guid Map Data from WEB API");

            try
            {
                string url = AppStoreSourceConstants.GetProductGuidMapUrl();
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Add("RevitVersion", DockConstant.CurrentRevitVersion);
                    httpClient.DefaultRequestHeaders.Add("DockVersion", DockConstant.DockVersion);
                    httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new System.Net.Http.Headers.StringWithQualityHeaderValue("gzip"));
                    HttpResponseMessage response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        using (System.IO.Stream responseStream = await response.Content.ReadAsStreamAsync())
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(responseStream))
                        {
                            productGuidMapList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ProductGuidMapModel>>(await reader.ReadToEndAsync());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggerInternal.WriteLine($"ErrId:2cd9e2f2-641f-4f49-b600-7398906d0b91\nUnexpected error occurred\nRead Guid Map Data from WEB API failed", e);
            }

            RepositoryOptionProvider.ProductGuidMapList = productGuidMapList;

        }

        /// <summary>
        /// data must be a List&lt;string&gt; of codes; anything else makes codes null, the loop
        /// throws, and the method returns null. On success the result is also stored in
        /// RepositoryOptionProvider.MaintenanceDates.
        /// </summary>
        public List<MaintenanceLicenseModel> GetMaintenanceDates(object data)
        {
            try
            {
                List<string> codes = data as List<string>;
                var url = AppStoreSourceConstants.GetMaintenanceDatesUrl();

                foreach (var code in codes)
                {
                    // Each code is appended as it is to the base URL; e.g. codes A and B on a
                    // machine named PC1 give base + "codes[]=A&codes[]=B&cid=PC1".
                    url += "codes[]=" + code + "&";
                }

                try
                {
                    url += "cid=" + Environment.MachineName;
                }
                catch (Exception e)
                {
                    LoggerInternal.WriteLine($"$\"MessageId:cf4d0cf3-defd-4ecf-9412-c127ac080ce0\\nCan not read Machine Name", e);
                }

                try
                {
                    LoggerInternal.WriteLine($"MessageId:70812bfde54c4d43964dbaf9154cd2dc\nSend Maintenance dates Web request {codes?.Count ?? 0} activation key(s)");
                }
                catch
                {
                    LoggerInternal.WriteLine($"MessageId:74d06a58-6803-4ec8-9223-64d6403afd4d\nSend Maintenance dates Web request");
                }

                HttpClient httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("RevitVersion", DockConstant.CurrentRevitVersion);
                httpClient.DefaultRequestHeaders.Add("DockVersion", DockConstant.DockVersion);
                List<MaintenanceLicenseModel> maintenanceLicenses = new List<MaintenanceLicenseModel>();
                // Blocks on a thread-pool task. An exception from the request reaches the outer
                // catch as an AggregateException, so null is returned and MaintenanceDates is left
                // unchanged.
                Task.Run(async () =>
                {
                    HttpResponseMessage response = await httpClient.GetAsync(url);
                    // A non-success status leaves the empty list, which is still stored and
                    // returned.
                    if (response.IsSuccessStatusCode)
                    {
                        maintenanceLicenses = JsonConvert.DeserializeObject<List<MaintenanceLicenseModel>>(await response.Content.ReadAsStringAsync());
                    }
                }).Wait();
                // A JSON null body makes the list null, which is then stored and returned as null.
                if(maintenanceLicenses != null)
                {
                    LoggerInternal.WriteLine("MessageId:e41a2816c2454da8aa6d120f449059ff\nDeserialize Json from WEB API: maintenanceLicenses:\n" + string.Join("\n", maintenanceLicenses.Select(x => " | Code:" + MaskCode(x.Code) + " | need to be refreshed:" + x.Refresh + " | valid to:" + x.ValidUntil)));
                }
                else
                {
                    LoggerInternal.WriteLine("MessageId:6bc333860368476aaeeb4cebdb0cd99c\nDeserialize Json from WEB API:\nNo maintenanceLicenses found");
                }
              
                RepositoryOptionProvider.MaintenanceDates = maintenanceLicenses;
                return maintenanceLicenses;
            }
            catch (Exception e)
            {
                LoggerInternal.WriteLine($"ErrId:627d5d7e7d93433c93b572433174c8df\nUnexpected error occurred\nRead Maintenance dates Data from WEB API failed", e);
            }

            return null;
        }

        /// <summary>
        /// Keeps only the last four characters for logging; e.g. "ABCD1234" becomes "****1234".
        /// Null, empty, or codes of four or fewer characters all become "****".
        /// </summary>
        private static string MaskCode(string code)
        {
            if (string.IsNullOrEmpty(code) || code.Length <= 4)
                return "****";
            return "****" + code.Substring(code.Length - 4);
        }
    }
}
