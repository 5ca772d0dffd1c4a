using System;
using System.IO;
using System.Text;
using Elvitra.Base;

namespace Elvitra.Diss
{
    public static class XBase
    {
        public static ConfigInfo Info = new ConfigInfo();
        /// <summary>
        /// Resolved against the application base directory, not the current working directory.
        /// </summary>
        public static string filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.xml");

        public static void Initialize()
        {
            // A missing file is written with the defaults.
            if (File.Exists(filename))
            {
                // If the file does not parse, Deserialize throws and Info keeps its earlier value.
                Info = XmlUtility.XmlDeserialize<ConfigInfo>(File.ReadAllText(filename, Encoding.UTF8));
            }
            else
            {
                File.WriteAllText(filename, XmlUtility.XmlSerialize<ConfigInfo>(Info), Encoding.UTF8);
            }
        }
    }
}
