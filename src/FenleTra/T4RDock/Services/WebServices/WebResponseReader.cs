/*
 * Extracts a readable message from a JSON web response, preferring the error field over message.
 * Returns an empty string when neither is present or parsing fails.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net;

namespace FenleTra.T4RDock.Services.WebServices
{
    public class WebResponseReader
    {
        public string ReadResponseMessage(WebResponse webResponse)
        {
            try
            {
                string text = new System.IO.StreamReader(webResponse.GetResponseStream()).ReadToEnd();
                // Any failure reading the stream, including a null response, is swallowed and
                // yields an empty string.
                return ReadResponseMessage(text);
            }
            catch
            {
            }

            return string.Empty;
        }

        public string ReadResponseMessage(string webResponseMessage)
        {
            string messageResult = string.Empty;
            try
            {
                var root = JsonConvert.DeserializeObject<Rootobject>(webResponseMessage);
                // E.g. {"error":"x","message":"y"} gives "x" and {"success":1,"message":"ok"}
                // gives "ok". Whitespace-only values count as absent.
                if (root != null && !string.IsNullOrWhiteSpace(root.error))
                {
                    messageResult = root.error;
                }
                else if (root != null && !string.IsNullOrWhiteSpace(root.message))
                {
                    messageResult = root.message;
                }
            }
            catch
            {
                messageResult = string.Empty;
            }

            return messageResult;
        }

    }

    /// <summary>
    /// JSON shape of a response; success is parsed but not examined by the reader.
    /// </summary>
    public class Rootobject
    {
        public int success { get; set; }
        public string error { get; set; }
        public string message { get; set; }
    }

}
