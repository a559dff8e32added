/*
 * Contract for posting data to a URL and getting back the HTTP response.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace FenleTra.T4RDock.Services.WebServices
{
    public interface IEmailService
    {
        Task<HttpResponseMessage> SendEmail(string url, object data);
    }
}
