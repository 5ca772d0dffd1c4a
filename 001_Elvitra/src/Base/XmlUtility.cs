using System;
using System.IO;
using System.Xml.Serialization;

namespace Elvitra.Base
{
    public static class XmlUtility
    {
        /// <summary>
        /// The XML declaration names utf-16, the StringWriter's encoding, whatever encoding the
        /// caller later saves the text with.
        /// </summary>
        public static string XmlSerialize<T>(T o)
        {
            using (StringWriter sw = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(sw, o);
                return sw.ToString();
            }
        }

        public static T XmlDeserialize<T>(string xml)
        {
            using (StringReader sr = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(sr);
            }
        }
    }
}
