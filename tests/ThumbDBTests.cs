/*
 * Builds a small Thumbs.db compound file with OpenMcdf and checks that ThumbDB reads it back: the
 * names in the Catalog stream in order, each name's JPEG bytes from its own stream, and null for a
 * name not in the catalog.
 */
using System.IO;
using System.Text;
using OpenMcdf;
using ThumbDBLib;
using Xunit;

namespace ZenroTia.Tests
{
    public class ThumbDBTests
    {
        // Writes a Thumbs.db: a Catalog of two entries (ids 1 and 12) and their streams "1" and "21".
        internal static void Write(string path, byte[] jpeg1, byte[] jpeg12)
        {
            MemoryStream catalog = new MemoryStream();
            BinaryWriter w = new BinaryWriter(catalog);
            w.Write((short)16); w.Write((short)7); w.Write(2); w.Write(96); w.Write(96);
            foreach (string name in new string[] { "a.jpg", "b c.JPG" })
            {
                byte[] uname = Encoding.Unicode.GetBytes(name + "\0");
                // The entry size counts every byte written for the entry: 16 for the int, int and
                // long, the name with its terminator, and 2 for the closing short; "a.jpg\0" is 12
                // bytes, so 30.
                w.Write(16 + uname.Length + 2); w.Write(name == "a.jpg" ? 1 : 12); w.Write(0L);
                w.Write(uname); w.Write((short)0);
            }
            using (RootStorage root = RootStorage.Create(path))
            {
                using (CfbStream c = root.CreateStream("Catalog"))
                    c.Write(catalog.ToArray(), 0, (int)catalog.Length);
                // Entry id 1 is stored in stream "1" and id 12 in stream "21", the id's digits
                // reversed.
                foreach (string id in new string[] { "1", "21" })
                {
                    byte[] jpeg = id == "1" ? jpeg1 : jpeg12;
                    MemoryStream s = new MemoryStream();
                    BinaryWriter sw = new BinaryWriter(s);
                    // Three ints come ahead of the JPEG bytes, the third being their length.
                    sw.Write(12); sw.Write(1); sw.Write(jpeg.Length); sw.Write(jpeg);
                    using (CfbStream c = root.CreateStream(id))
                        c.Write(s.ToArray(), 0, (int)s.Length);
                }
            }
        }

        [Fact]
        public void ListsCatalogNamesAndServesEachThumbnail()
        {
            string path = Path.GetTempFileName();
            // Each fake thumbnail only starts with the JPEG FF D8 marker and ends with FF D9.
            byte[] jpeg1 = { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };
            byte[] jpeg12 = { 0xFF, 0xD8, 9, 8, 0xFF, 0xD9 };
            Write(path, jpeg1, jpeg12);

            ThumbDB db = new ThumbDB(path);
            Assert.Equal(new string[] { "a.jpg", "b c.JPG" }, db.GetThumbfiles());
            Assert.Equal(jpeg1, db.GetThumbData("a.jpg"));
            Assert.Equal(jpeg12, db.GetThumbData("b c.JPG"));
            // A name missing from the catalog gives null, not an exception.
            Assert.Null(db.GetThumbData("missing.jpg"));
            File.Delete(path);
        }
    }
}
