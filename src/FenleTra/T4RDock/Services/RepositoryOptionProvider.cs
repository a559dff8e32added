/*
 * Holds process-wide static caches of store data. The product GUID map is loaded on first request
 * by blocking on the web service, which writes its result back into ProductGuidMapList.
 */
using FenleTra.T4RDock.Services.WebServices;
using FenleTra.T4RDock.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace FenleTra.T4RDock.Services
{
    public static class RepositoryOptionProvider
    {
        public static IEnumerable<ProductModel> AppsStore;
        public static List<MaintenanceLicenseModel> MaintenanceDates;
        public static List<ProductGuidMapModel> ProductGuidMapList;

        public static List<ProductGuidMapModel> GetProductGuidMapList()
        {
            if(ProductGuidMapList!=null)
            {
                return ProductGuidMapList;
            }

            // Task.Run moves the async request to the thread pool before Wait, so its
            // continuations don't need the caller's context. A failed request still stores an
            // empty list, which later calls return without retrying.
            Task.Run(async () =>
            {
                LicenseMaintenanceDatesWebRequestService service = new LicenseMaintenanceDatesWebRequestService();
                await service.CreateGuidMapModelsAsync();
            }).Wait();



            return ProductGuidMapList ?? new List<ProductGuidMapModel>();
        }
    }
}
