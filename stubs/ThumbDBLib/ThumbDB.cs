// A small replacement, on OpenMcdf, for the outside ThumbDBLib library that no registry serves: it reads a
// Windows Thumbs.db (an OLE compound file). Its "Catalog" stream is a header (its own length first, the
// entry count at byte 4) then one entry per file: length, id, timestamp, UTF-16 file name. The thumbnail of
// an entry is the stream named by the id's decimal digits reversed: a header (its own length first), then
// the JPEG bytes.
using System;
using System.Collections;
using System.IO;
using System.Text;
using OpenMcdf;

namespace ThumbDBLib
{
    public class ThumbDB
    {
        private string cPath;
        private string[] cFiles;
        private Hashtable htIds = new Hashtable(StringComparer.OrdinalIgnoreCase);

        public ThumbDB(string path)
        {
            cPath = path;
            byte[] catalog;
            using (RootStorage root = RootStorage.OpenRead(path))
                catalog = ReadStream(root.OpenStream("Catalog"));
            cFiles = new string[BitConverter.ToInt32(catalog, 4)];
            int pos = BitConverter.ToUInt16(catalog, 0);
            for (int i = 0; i < cFiles.Length; i++)
            {
                int iLength = BitConverter.ToInt32(catalog, pos);
                cFiles[i] = Encoding.Unicode.GetString(catalog, pos + 16, iLength - 16).Split('\0')[0];
                htIds[cFiles[i]] = BitConverter.ToInt32(catalog, pos + 4);
                pos += iLength;
            }
        }

        public string[] GetThumbfiles()
        {
            return cFiles;
        }

        // The JPEG bytes of the file's thumbnail, or null when the catalog has none for it.
        public byte[] GetThumbData(string filename)
        {
            if (!htIds.Contains(filename))
                return null;
            char[] digits = htIds[filename].ToString().ToCharArray();
            Array.Reverse(digits);
            byte[] data;
            using (RootStorage root = RootStorage.OpenRead(cPath))
            {
                CfbStream stream;
                if (!root.TryOpenStream(new string(digits), out stream))
                    return null;
                data = ReadStream(stream);
            }
            int iHeader = BitConverter.ToInt32(data, 0);
            byte[] jpeg = new byte[data.Length - iHeader];
            Array.Copy(data, iHeader, jpeg, 0, jpeg.Length);
            return jpeg;
        }

        private static byte[] ReadStream(Stream stream)
        {
            using (stream)
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
