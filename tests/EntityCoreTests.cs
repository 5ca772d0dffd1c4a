/*
 * Checks entity and string helpers without the running site. It covers Checksum values, XContent's
 * encrypted files under /uploads and the XString helpers: list tails, display-width cuts,
 * emotions, Chinese filtering and the DES round trip.
 */
using System;
using System.IO;
using System.Text;
using Elvitra.Base;
using Xunit;
using ZenroTia.Entity;

namespace ZenroTia.Tests
{
    public class EntityCoreTests
    {
        [Fact]
        public void ChecksumIsTheSameInEveryRunAndTellsTextsApart()
        {
            // The CRC-32 check value: a stored ICHECKSUM must match in a later process.
            Assert.Equal(0xCBF43926u, Checksum.UintValue("123456789"));
            // Value gives the same 32 bits read as a signed int.
            Assert.Equal(unchecked((int)0xCBF43926u), Checksum.Value("123456789"));
            Assert.Equal(Checksum.Value("100000001:项目管理"), Checksum.Value("100000001:项目管理"));
            Assert.NotEqual(Checksum.Value("100000001:项目管理"), Checksum.Value("100000002:项目管理"));
        }

        [Fact]
        public void XContentKeepsTextsAndFilesEncryptedUnderUploads()
        {
            // A fixed date is used because XContent ties both the file name and the reading of the
            // file to it.
            DateTime date = new DateTime(2013, 5, 6, 7, 8, 9);
            // 50,000 wide characters plus a tail make a long text.
            string text = new string('长', 50000) + " end";
            string name = XContent.Filename(Checksum.Value("long"), date);
            Assert.StartsWith("/uploads/", name);
            Assert.EndsWith(".dkf", name);

            XContent.Save(name, text, date);
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name.TrimStart('/'));
            // The bytes on disk are not the plain UTF-8 of the text.
            Assert.NotEqual(Encoding.UTF8.GetBytes(text), File.ReadAllBytes(path));
            Assert.Equal(text, XContent.Load(name, date));
            Assert.Equal(Encoding.UTF8.GetBytes(text), XContent.LoadBinary(name, date));
            // Read with a date one second later, the same file no longer gives the text.
            Assert.NotEqual(text, XContent.Load(name, date.AddSeconds(1)));
            File.Delete(path);
            // Once the file is deleted, LoadBinary returns null.
            Assert.Null(XContent.LoadBinary(name, date));

            // Upload names by DateTime.Now and "txt", Download by the second and ".txt".
            Assert.Equal(XContent.Filename(100000001, date.AddMilliseconds(300), "txt"), XContent.Filename(100000001, date, ".txt"));
        }

        [Fact]
        public void UnTailTruncationsAndEmotionsOnChineseText()
        {
            // UnTail drops one trailing comma and leaves a string without one, including the empty
            // string, unchanged.
            Assert.Equal("7,9", XString.UnTail("7,9,"));
            Assert.Equal("CNAME='张三',IDGENDER=1", XString.UnTail("CNAME='张三',IDGENDER=1,"));
            Assert.Equal("CAVATAR='/a.png'", XString.UnTail("CAVATAR='/a.png'"));
            Assert.Equal("", XString.UnTail(""));

            // A Chinese character counts 2 and an ASCII letter 1: 4 × 2 + 2 = 10.
            Assert.Equal(10, XString.StringLength("企业ab微博"));
            // A text whose width is exactly 8 is kept whole, while a longer one is cut and gets
            // "...".
            Assert.Equal("企业微博", XString.TruncTail("企业微博", 8));
            Assert.Equal("企业微博系...", XString.TruncTail("企业微博系统", 8));
            Assert.Equal("今天下午<br>三点开会", XString.TruncWidth("今天下午三点开会", 100, 8));
            Assert.Equal("meeting at 9", XString.TruncWidth("meeting at 9", 100, 8));
            Assert.Equal("今天下午三...", XString.TruncWidth("今天下午三点开会", 8, 0));

            // [EM]12[/EM] becomes the image of emotion 12.
            Assert.Equal("好<img src=\"/Images/Emotion/12.gif\">!", XString.Emotion2Html("好[EM]12[/EM]!"));
            // PureChinese2 keeps the runs of Chinese characters, separated by spaces; splitting
            // with RemoveEmptyEntries makes the number of spaces irrelevant.
            Assert.Equal(new[] { "今天", "开会" }, XString.PureChinese2("今天ok开会!").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void DesRoundTrip()
        {
            string cipher = XString.DESEncrypt("regist2013");
            Assert.NotEqual("regist2013", cipher);
            // DESDecrypt turns the cipher back into the plain text.
            Assert.Equal("regist2013", XString.DESDecrypt(cipher));
        }
    }
}
