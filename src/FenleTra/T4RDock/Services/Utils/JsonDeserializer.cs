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
            using (WebClient client = new WebClient())
            {
                client.Headers.Add("RevitVersion", DockConstant.CurrentRevitVersion);
                client.Headers.Add("DockVersion", DockConstant.DockVersion);

                byte[] downloadedData = client.DownloadData(url);
                string jsonString = System.Text.Encoding.UTF8.GetString(downloadedData);
                try
                {
                    T obj = JsonConvert.DeserializeObject<T>(jsonString);
                    return obj;
                }
                catch (Exception ex)
                {
                    LoggerInternal.WriteLine("ErrId:71380ca9a04c4b95922bc9fa32495e0a\nUnexpected error occurred", ex);
                    return default(T);
                }
            }
        }

        public static List<T> DeserializeJsonFromPathList(string path)
        {
            string json = File.ReadAllText(path);
            var obj = JsonConvert.DeserializeObject<List<T>>(json);
            return obj;
        }
        public static T DeserializeJsonFromPath(string path)
        {
            string json = File.ReadAllText(path);


            var obj = JsonConvert.DeserializeObject<T>(json);
            return obj;
        }
        public static T DeserializeJson(string json)
        {
            try
            {
                var obj = JsonConvert.DeserializeObject<T>(json);
                return obj;
            }
            catch
            {
                return default(T);
            }
        }
    }
}
