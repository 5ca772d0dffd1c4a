using System;
using System.IO;
using System.Text;
using System.Web;

namespace ZenroTia.Entity
{
    /// <summary>
    /// Texts longer than MAXLENGTH and uploaded files are kept as files under /uploads/yyyyMM/
    /// of the site, AES-encrypted with the date key (Common.F16) as the database columns are.
    /// Names are site paths ("/uploads/..."); the site folder is the application's base folder.
    /// </summary>
    public static class XContent
    {
        public const int MAXLENGTH = 500;

        /// <summary>
        /// A message text kept out of its column: ends with ".dkf".
        /// </summary>
        public static string Filename(int checkcode, DateTime date)
        {
            return Filename(checkcode, date, "dkf");
        }

        /// <summary>
        /// The same id, second and extension (with or without its dot) give the same name.
        /// </summary>
        public static string Filename(int id, DateTime date, string extention)
        {
            return Folder(date) + id + "_" + date.ToString("yyyyMMddHHmmss") + "." + extention.TrimStart('.');
        }

        /// <summary>
        /// A new name for an uploaded file of that name.
        /// </summary>
        public static string Filename(int id, string name, string extention)
        {
            DateTime now = DateTime.Now;
            return Folder(now) + id + "_" + now.ToString("yyyyMMddHHmmssfff") + "_" + XString.MD5(name).Substring(0, 8) + "." + extention;
        }

        public static void Save(string filename, string content, DateTime date)
        {
            Save(filename, Encoding.UTF8.GetBytes(content), date);
        }

        public static void Save(string filename, HttpPostedFile file, DateTime date)
        {
            Save(filename, new BinaryReader(file.InputStream).ReadBytes(file.ContentLength), date);
        }

        public static string Load(string filename, DateTime date)
        {
            byte[] data = LoadBinary(filename, date);
            return data == null ? "" : Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Null when there is no such file.
        /// </summary>
        public static byte[] LoadBinary(string filename, DateTime date)
        {
            string path = MapPath(filename);
            if (!File.Exists(path))
            {
                return null;
            }
            return XString.AESDecrypt(File.ReadAllBytes(path), date.ToString(Common.F16));
        }

        private static void Save(string filename, byte[] data, DateTime date)
        {
            File.WriteAllBytes(MapPath(filename), XString.AESEncrypt(data, date.ToString(Common.F16)));
        }

        private static string Folder(DateTime date)
        {
            string folder = "/uploads/" + date.ToString("yyyyMM") + "/";
            Directory.CreateDirectory(MapPath(folder));
            return folder;
        }

        private static string MapPath(string filename)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filename.TrimStart('/'));
        }
    }
}
