/*
 * Reads XML: either a whole object from a file through XmlSerializer, or the text of one element
 * from a reader.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace FenleTra.Utilities
{
    public static class XmlSerializerUtils
    {
        public static object DeserializeXmlFromPath(Type type, string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }

        /// <summary>
        /// The text of the first element of that name, or null.
        /// </summary>
        public static string RetrieveXmlElementValue(XmlReader reader, string elementName)
        {
            // The reader is disposed here, so the caller can't use it afterwards. ReadToFollowing
            // only moves forward, so an element before the reader's position is not found.
            using (reader)
            {
                return reader.ReadToFollowing(elementName) ? reader.ReadElementContentAsString() : null;
            }
        }
    }
}
