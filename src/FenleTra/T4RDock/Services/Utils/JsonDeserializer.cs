/*
 * Turns JSON into T, or into a list of T, with Json.NET, reading it from a URL, a file or a
 * string.
 */
using FenleTra.T4RDock.Models.Constants;
using FenleTra.T4RDock.Services.Logger;
using Newtonsoft.Json;
using System.IO;
using System.Net;

namespace FenleTra.T4RDock.Services.Utils
{
    public class JsonDeserializer<T>
    {
        public static T DeserializeJsonFromUrl(string url)
        {
            // Download errors are not caught here and reach the caller. Only parse failures are
            // logged and become default(T).
            using (WebClient client = new WebClient())
            {
                // Every request carries the Revit and dock versions as custom headers.
                client.Headers.Add("RevitVersion", DockConstant.CurrentRevitVersion);
                client.Headers.Add("DockVersion", DockConstant.DockVersion);

                byte[] downloadedData = client.DownloadData(url);
                // The bytes are always decoded as UTF-8, whatever charset the response declares.
                string jsonString = System.Text.Encoding.UTF8.GetString(downloadedData);
                try
                {
                    return JsonConvert.DeserializeObject<T>(jsonString);
                }
                catch (Exception ex)
                {
                    LoggerInternal.WriteLine("ErrId:71380ca9a04c4b95922bc9fa32495e0a\nUnexpected error occurred", ex);
                    return default(T);
                }
            }
        }

        /// <summary>
        /// Read and parse errors reach the caller, unlike DeserializeJson.
        /// </summary>
        public static List<T> DeserializeJsonFromPathList(string path)
        {
            string json = File.ReadAllText(path);
            return JsonConvert.DeserializeObject<List<T>>(json);
        }
        public static T DeserializeJsonFromPath(string path)
        {
            string json = File.ReadAllText(path);


            return JsonConvert.DeserializeObject<T>(json);
        }
        public static T DeserializeJson(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch
            {
                return default(T);
            }
        }
    }
}
