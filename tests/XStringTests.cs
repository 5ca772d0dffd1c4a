/*
 * xUnit tests of the XString helpers: AES keyed by a date string, hex URL ciphering, apostrophe
 * encoding and HTML stripping, and truncation by display width.
 */
using System;
using Elvitra.Base;
using Xunit;

namespace ZenroTia.Tests
{
    public class XStringTests
    {
        [Fact]
        public void AesRoundTripIsKeyedByTheCreateDate()
        {
            // S and W are not date specifiers, so they stay literal, giving the 16-character key
            // "SW20130506070809". The failing key "SW2013" has 6.
            string key = new DateTime(2013, 5, 6, 7, 8, 9).ToString("SWyyyyMMddHHmmss");
            string cipher = XString.AESEncrypt("今天开会 meeting at 9", key);
            Assert.NotEqual("今天开会 meeting at 9", cipher);
            Assert.Equal("今天开会 meeting at 9", XString.AESDecrypt(cipher, key));
            // A key one second later must not give the plain text back.
            Assert.NotEqual("今天开会 meeting at 9", XString.AESDecrypt(cipher, "SW20130506070810"));
            // a key of a size AES does not take fails, instead of giving the plain text back as the cipher
            Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => XString.AESEncrypt("今天开会 meeting at 9", "SW2013"));
        }

        [Fact]
        public void UrlCipherRoundTripIsHex()
        {
            string cipher = XString.UrlEncrypt("id=12&user=3");
            // Only uppercase hex digits are accepted.
            Assert.Matches("^[0-9A-F]+$", cipher);
            Assert.Equal("id=12&user=3", XString.UrlDecrypt(cipher));
        }

        [Fact]
        public void SqlSafeAndStripHtml()
        {
            Assert.Equal("O&#39;Brien", XString.SqlSafe("O'Brien"));
            Assert.Equal("", XString.SqlSafe(null));
            // Tags, the [em01] token and &nbsp; are all removed.
            Assert.Equal("hello 世界", XString.StripHTML("<b>hello</b> [em01]世界&nbsp;"));
        }

        [Fact]
        public void TruncCountsChineseAsTwo()
        {
            // The result runs one character past the width reached: 中 and 文 reach 4, and a is
            // still kept; likewise "abc" reaches 3 and d is kept.
            Assert.Equal("中文a", XString.Trunc("中文abc", 4));
            Assert.Equal("abcd", XString.Trunc("abcdef", 3));
            // The CR and LF are dropped.
            Assert.Equal("ab", XString.Trunc("a\r\nb", 10));
        }
    }
}
