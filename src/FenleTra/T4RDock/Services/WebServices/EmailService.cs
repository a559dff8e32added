/*
 * Posts form data to a given URL with Revit and dock version headers and the vendor value, and
 * returns the raw HTTP response.
 */
using FenleTra.T4RDock.Models.Constants;
using FenleTra.T4RDock.Themes;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using FenleTra.T4RDock.Services.Logger;

namespace FenleTra.T4RDock.Services.WebServices
{
    public class EmailService : IEmailService
    {
        public async Task<HttpResponseMessage> SendEmail(string url, object data)
        {
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("RevitVersion", DockConstant.CurrentRevitVersion);
            client.DefaultRequestHeaders.Add("DockVersion", DockConstant.DockVersion);
            // data is inserted through its string form without encoding, so it must already be
            // URL-encoded key=value pairs; e.g. "a=1&b=2" with vendor V gives "Vendor=V&a=1&b=2".
            string postData = $"Vendor={ThemeManager.GetVendorValue()}&{data}";
            using var httpContent = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");
            HttpResponseMessage response = null;
            try
            {
                // Only exceptions such as network failures are caught, and they return null; error
                // status codes reach the caller unchanged.
                response = await client.PostAsync(url, httpContent);
            }
            catch(Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:251b7b9ee5a4460fb225b14471bd442d\nUnexpected error occurred\nSend mail error: {ex}");
                LoggerInternal.WriteLine("Send mail error:");
                LoggerInternal.WriteLine(ex.ToString());
            }

            return response;
        }
    }
}
